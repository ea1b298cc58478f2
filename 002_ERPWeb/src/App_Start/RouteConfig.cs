using System.Web.Mvc;
using System.Web.Routing;

namespace ERPWeb
{
    public class RouteConfig
    {
        /// <summary>Where a signed-in foreigner (online recruitment candidate) lands: the candidate's own record.</summary>
        public static string DefaultForeignerRedirectPage => "~/Recruitment/RecruitEmployee/Index";

        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            routes.IgnoreRoute("{resource}.ashx/{*pathInfo}");

            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional },
                namespaces: new[] { "ERPWeb.Controllers" }
            );
        }
    }
}
