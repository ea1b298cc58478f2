/*
 * Dashboard drill-down listing hired candidates for a field, optionally narrowed to one job. Each
 * action first checks the CandidatesHired permission. Index passes the filter codes to the view,
 * with a partial view for AJAX requests. The read action loads the full list from the dashboard
 * service and lets Kendo shape it for the grid.
 */
using BLL.Recruitment.Services;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Recruitment;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    public class DashboardCandidatesHiredController : BaseController
    {
        private readonly IRecDashboardService _recDashboardService;

        public DashboardCandidatesHiredController(IRecDashboardService recDashboardService)
        {
            _recDashboardService = recDashboardService;
        }

        public ActionResult Index(int fieldCode, int? recruitJobCode)
        {
            bool isAuthorize = CheckAuthorization((int)Menu.CandidatesHired);
            if (!isAuthorize)
            {
                return View(UnAuthorized);
            }
            ViewBag.FieldCode = fieldCode;
            // Defaults a missing job code to 0 so the view always gets an int value.
            ViewBag.RecruitJobCode = recruitJobCode ?? 0;
            if (Request.IsAjaxRequest())
            {
                return PartialView();
            }
            return View();
        }

        public ActionResult CandidatesHired_Read([DataSourceRequest] DataSourceRequest request, int? srchRecruitJobCode, int srchFieldCode)
        {
            // Repeats the permission check because grid reads can hit this URL directly.
            bool isAuthorize = CheckAuthorization((int)Menu.CandidatesHired);
            if (!isAuthorize)
            {
                return View(UnAuthorized);
            }
            // The full list comes back from the service; paging, sorting and filtering are then
            // applied in memory by ToDataSourceResult.
            List<RecruitJobCandidatesModel> lstRecruitJobCandidates = _recDashboardService.GetCandidatesHired(CurrentLanguage, srchFieldCode, srchRecruitJobCode);
            return Json(lstRecruitJobCandidates.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
    }
}
