/*
 * Registers the Appraisal area's routes: a Web API route under "Appraisal/api" and an MVC route
 * whose action defaults to Index.
 */
using System.Web.Http;
using System.Web.Mvc;

namespace ERPWeb.Areas.Appraisal
{
    public class AppraisalAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Appraisal";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // Mapped first, so "Appraisal/api/..." URLs match here before the MVC pattern could
            // read "api" as a controller name.
            context.Routes.MapHttpRoute("Appraisal_DefaultApi", "Appraisal/api/{controller}/{id}", new { id = System.Web.Http.RouteParameter.Optional });

            context.MapRoute("Appraisal_default", "Appraisal/{controller}/{action}/{id}", new { action = "Index", id = UrlParameter.Optional}  );
        }
    }
}
