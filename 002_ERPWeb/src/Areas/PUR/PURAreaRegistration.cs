/*
 * Registers the PUR area so that URLs beginning with "PUR/" reach its controllers.
 */
using System.Web.Mvc;

namespace ERPWeb.Areas.PUR
{
    public class PURAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get { return "PUR"; }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // "PUR/PaymentTerm" runs Index with no id; the controller has no default and must be
            // given.
            context.MapRoute(
                "PUR_default",
                "PUR/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
