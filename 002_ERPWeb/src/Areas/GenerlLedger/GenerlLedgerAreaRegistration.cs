/*
 * Registers the GenerlLedger MVC area with one default route, so URLs under GenerlLedger/ go to
 * this area's controllers with Index as the default action and an optional id.
 */
using System.Web.Mvc;

namespace ERPWeb.Areas.GenerlLedger
{
    public class GenerlLedgerAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "GenerlLedger";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "GenerlLedger_default",
                "GenerlLedger/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
