/*
 * Serves the error pages: Error passes the given message to its view through ViewBag.ErrorMessage,
 * while NotFound and Index render their views without data.
 */
using BLL.Common;
using Models.Common.Resources;
using System;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    public class ErrorController : BaseController
    {
        public ActionResult Error(string message)
        {
            ViewBag.ErrorMessage = message;
            return View();
        }

        public ActionResult NotFound()
        {
            return View();
        }

        
        public ActionResult Index()
        {
            return View();
        }
    }//EndClass
}//End Namespace
