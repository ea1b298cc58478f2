/*
 * Registers the Budget area's routes: a Web API route under Budget/api, and an MVC route under
 * Budget whose action defaults to Index and whose id is optional.
 */
using System.Web.Http;
using System.Web.Mvc;

namespace ERPWeb.Areas.Budget
{
    public class BudgetAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "Budget";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // Mapped first because a URL such as Budget/api/X/5 would also fit the MVC pattern,
            // with controller api and action X.
            context.Routes.MapHttpRoute("Budget_DefaultApi", "Budget/api/{controller}/{id}", new { id = RouteParameter.Optional });

            context.MapRoute(
                "Budget_default",
                "Budget/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
