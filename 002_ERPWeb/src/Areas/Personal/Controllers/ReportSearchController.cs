/*
 * Renders the Personal area's report search view with no model.
 */
using ERPWeb.Controllers;
using System.Web.Mvc;

namespace ERPWeb.Areas.Personal.Controllers
{
    public class ReportSearchController : BaseController
    {
        // GET: Personal/ReportSearch
        public ActionResult Index()
        {
            return View();
        }
    }
}
