/*
 * Holds a store number, and the name that mainfunc.GetPOS_NM_STORE fills in for it.
 */
namespace dblib
{
    public class cPOS_NM_STORE
    {
        public string MsgId { get; set; }
        public string NO_STORE { get; set; }
        public string NM_STORE { get; set; }
        public string KEY_TEXT { get; set; }
    }
}
