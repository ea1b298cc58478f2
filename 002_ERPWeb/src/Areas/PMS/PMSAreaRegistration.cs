/*
 * Registers the "PMS" MVC area with one route, "PMS/{controller}/{action}/{id}". The action
 * defaults to Index and id may be omitted, so "PMS/Evaluation" maps to Evaluation's Index.
 */
using System.Web.Mvc;


namespace ERPWeb.Areas.PMS
{
    public class PMSAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "PMS";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            context.MapRoute(
                "PMS",
                "PMS/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
