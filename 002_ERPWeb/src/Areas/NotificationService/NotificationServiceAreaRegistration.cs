/*
 * Registers the NotificationService MVC area, routing URLs of the form
 * NotificationService/{controller}/{action}/{id} to its controllers, with the action defaulting to
 * Index and the id optional.
 */
using System.Web.Mvc;

namespace ERPWeb.Areas.NotificationService
{
    public class NotificationServiceAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "NotificationService";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "NotificationService_default",
                "NotificationService/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
