namespace ASP
{
    // In place of the class ASP.NET makes from a Global.asax.
    public class global_asax : System.Web.HttpApplication { }
}
