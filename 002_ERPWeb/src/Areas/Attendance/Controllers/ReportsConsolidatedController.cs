/*
 * Shows the consolidated reports page only when the current user passes authorization check 13133,
 * and the unauthorized view otherwise.
 */
using ERPWeb.Controllers;
using System.Web.Mvc;

namespace ERPWeb.Areas.Attendance.Controllers
{
    public class ReportsConsolidatedController : BaseController
    {
        #region Reports Consolidated
        public ActionResult Index()
        {
            if (!CheckAuthorization(13133))
                return View(UnAuthorized);
            return View();

        }
        #endregion Reports Consolidated 
    }
}
