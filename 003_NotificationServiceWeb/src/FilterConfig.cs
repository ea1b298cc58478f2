/*
 * Adds MVC's HandleErrorAttribute to the global filter collection, so it applies to every
 * controller action.
 */
using NotificationServiceModels;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

namespace NotificationServiceWeb
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
