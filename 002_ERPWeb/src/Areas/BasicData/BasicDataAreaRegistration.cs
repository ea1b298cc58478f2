/*
 * Registers the BasicData MVC area and its default route, so URLs under BasicData reach this
 * area's controllers.
 */
using System.Web.Mvc;


namespace ERPWeb.Areas.BasicData
{
    public class BasicDataAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "BasicData";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // Action defaults to Index and id is optional, so BasicData/Guest reaches
            // GuestController.Index.
            context.MapRoute(
                "BasicData_default",
                "BasicData/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
