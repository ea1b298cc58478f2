/*
 * Registers the Training area's two routes: a Web API route under "Training/api" and an MVC
 * controller/action route under "Training".
 */
using System;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;

namespace ERPWeb.Areas.Training
{
    public class TrainingAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get { return "Training"; }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // The API route is added first, so "Training/api/..." URLs match it before the MVC
            // pattern could read "api" as a controller name.
            context.Routes.MapHttpRoute(
                "Training_DefaultApi",
                "Training/api/{controller}/{id}",
                new { id = RouteParameter.Optional }
            );

            context.MapRoute(
                "Training_default",
                "Training/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
