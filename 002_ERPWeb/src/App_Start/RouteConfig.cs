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

            // CommonHelper.LoginUrl is "~/login/": the controller's name is given as written, as view folders are looked up case-sensitively here.
            routes.MapRoute(
                name: "Login",
                url: "login/{action}/{id}",
                defaults: new { controller = "Login", action = "Index", id = UrlParameter.Optional },
                namespaces: new[] { "ERPWeb.Controllers" }
            );

            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional },
                namespaces: new[] { "ERPWeb.Controllers" }
            );
        }
    }
}
