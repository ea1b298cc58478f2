/*
 * Registers the Payroll MVC area under the name "Payroll" with one route,
 * Payroll/{controller}/{action}/{id}, where the action defaults to Index and id may be omitted.
 */
using System.Web.Mvc;

namespace ERPWeb.Areas.Payroll
{
    public class PayrollAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "Payroll";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            context.MapRoute(
                "Payroll_default",
                "Payroll/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
