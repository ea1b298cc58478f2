/*
 * Serves the WorkFlow area's Index page by returning the view matching the action name, with no
 * model.
 */
using System;
using System.Web.Mvc;
using ERPWeb.Controllers;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ChangeEmployeeTracksController : BaseController
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
