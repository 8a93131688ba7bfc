// Stand-in for the program's sign-in (not part of this project): SignIn.axd?id=USER signs in as USER, checking nothing.
using System.Web;
using System.Web.SessionState;

namespace PointWeb.Stubs
{
    public class SignIn : IHttpHandler, IRequiresSessionState
    {
        public bool IsReusable => true;

        public void ProcessRequest(HttpContext context)
        {
            context.Session["LoginUserId"] = context.Request.QueryString["id"];
            context.Response.Redirect("MenuSetup/ECR_PosKeySetup.aspx?Sel=ECR_PosKeySetup");
        }
    }
}
