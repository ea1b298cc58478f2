/*
 * Registers the WFAcademic area's routes: a Web API route under WFAcademic/api and an MVC route
 * whose action defaults to Index. For example, WFAcademic/AuthorOrder reaches
 * AuthorOrderController.Index.
 */
using System;
using System.Web.Http;
using System.Web.Mvc;
using BLL.Base;
using BLL.Common;
using ERPWeb.Helper;
using Models.Common;

namespace ERPWeb.Areas.WFAcademic
{
    public class WFAcademicAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "WFAcademic";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // This route is mapped first because the MVC pattern below would also match
            // WFAcademic/api/X/5, treating api as the controller name.
            context.Routes.MapHttpRoute(
              name: "WFAcademic_DefaultApi",
              routeTemplate: "WFAcademic/api/{controller}/{id}",
              defaults: new { id = System.Web.Http.RouteParameter.Optional }
              );

            context.MapRoute(
                "WFAcademic_default",
                "WFAcademic/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
