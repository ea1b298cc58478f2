/*
 * Registers the Archive MVC area with one route, Archive/{controller}/{action}/{id}, where action
 * defaults to Index and id is optional, so Archive/Request maps to RequestController's Index.
 */
using System.Web.Mvc;

namespace ERPWeb.Areas.Archive
{
    public class ArchiveAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "Archive";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            context.MapRoute(
                "Archive_default",
                "Archive/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
