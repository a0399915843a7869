namespace ASP
{
    /// <summary>
    /// The application class that ASP.NET makes from Global.asax in a web site; the site has no Global.asax,
    /// so Report.aspx.cs's ApplicationInstance gets it here.
    /// </summary>
    public class global_asax : System.Web.HttpApplication
    {
    }
}
