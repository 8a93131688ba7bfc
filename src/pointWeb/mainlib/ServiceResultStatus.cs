/*
 * Result of mainfunc.NEWPOS_POSKEY: status 0 on success, 1 with the error message on failure.
 */
namespace mainlib
{
    public class ServiceResultStatus
    {
        public int ServiceStatus { get; set; }
        public string ServiceMessage { get; set; }
    }
}
