/*
 * Registers the AdminComm MVC area with a single route.
 */
using System.Web.Mvc;

namespace ERPWeb.Areas.AdminComm
{
    public class AdminCommAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "AdminComm";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // Action defaults to Index and id is optional, so AdminComm/Users reaches Users.Index.
            context.MapRoute(
                "AdminComm_default",
                "AdminComm/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
