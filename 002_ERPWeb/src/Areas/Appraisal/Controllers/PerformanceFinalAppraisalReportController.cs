/*
 * Serves the page for the performance final appraisal report, and renders it only for users who
 * pass the authorization check.
 */
using ERPWeb.Controllers;
using System.Web.Mvc;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class PerformanceFinalAppraisalReportController : BaseController
    {
        #region ---------- Reports -----------------
        /// <summary>
        /// Index Action For Displaying Performance Final Appraisal Report
        /// </summary>
        /// <returns>returns Performance Final Appraisal Report View</returns>
        [Audit]
        public ActionResult Index()
        {
            // When CheckAuthorization returns false, the UnAuthorized view is returned and the
            // report page is never shown.
            if (!CheckAuthorization(10076))
            {
                return View(UnAuthorized);
            }
            return View();
        }
        #endregion
    }
}
