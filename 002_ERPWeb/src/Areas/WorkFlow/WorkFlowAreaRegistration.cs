using System.Web.Http;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow
{
    public class WorkFlowAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "WorkFlow";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            context.Routes.MapHttpRoute("WorkFlow_DefaultApi", "WorkFlow/api/{controller}/{id}", new { id = System.Web.Http.RouteParameter.Optional });

            context.MapRoute(
                "WorkFlow_default",
                "WorkFlow/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
