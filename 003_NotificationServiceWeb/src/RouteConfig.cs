/*
 * Registers the MVC routes and supplies the configured landing page used after login.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Configuration;

namespace NotificationServiceWeb
{
    public class RouteConfig
    {
        public static string DefaultRedirectPage
        {
            get
            {
                var homePage = ConfigurationManager.AppSettings["DefaultRedirectPage"];
                // The setting is read again on each access; a missing or empty value gives
                // "~/Home".
                return string.IsNullOrEmpty(homePage) ? "~/Home" : homePage;
            }
        }
        public static void RegisterRoutes(RouteCollection routes)
        {
            // Requests for .axd handler resources bypass MVC routing.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
         
            // For example, "/Notifications/Edit/5" maps to NotificationsController.Edit with id 5,
            // and "/" maps to Home/Index.
            routes.MapRoute(
               name: "Default",
               url: "{controller}/{action}/{id}",
            defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
