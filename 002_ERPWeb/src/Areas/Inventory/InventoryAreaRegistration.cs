/*
 * Registers the Inventory MVC area so that URLs of the form Inventory/{controller}/{action}/{id}
 * reach its controllers, with action defaulting to Index and id optional.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Inventory
{
    public class InventoryAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "Inventory";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            context.MapRoute(
                "Inventory_default",
                "Inventory/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
