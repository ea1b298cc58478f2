/*
 * Registers the ConsolidatedDashboard area's routes: a Web API route under
 * ConsolidatedDashboard/api and a conventional MVC route whose action defaults to Index.
 */
using System.Web.Http;
using System.Web.Mvc;

namespace ERPWeb.Areas.ConsolidatedDashboard
{
    public class ConsolidatedDashboardAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "ConsolidatedDashboard";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // Mapped before the MVC route so api URLs reach API controllers instead of matching
            // the MVC pattern with "api" as the controller.
            context.Routes.MapHttpRoute("ConsolidatedDashboard_DefaultApi", "ConsolidatedDashboard/api/{controller}/{id}", new { id = System.Web.Http.RouteParameter.Optional });

            context.MapRoute(
                "ConsolidatedDashboard_default",
                "ConsolidatedDashboard/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
