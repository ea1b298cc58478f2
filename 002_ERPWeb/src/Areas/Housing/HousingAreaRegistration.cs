/*
 * Registers the Housing area with one route, Housing/{controller}/{action}/{id}, where a missing
 * action falls back to Index and id may be left out.
 */
using System.Web.Mvc;

namespace ERPWeb.Areas.Housing
{
    public class HousingAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Housing";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "Housing_default",
                "Housing/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
