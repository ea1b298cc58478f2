/*
 * Serves the recruitment dashboard of accepted and rejected candidates per job within a field.
 * Index checks the privilege, stores the filters in ViewBag for the view and returns a partial
 * view for Ajax loads. The view's data source then calls DashEvaluationResult_Read, which passes
 * the same filters and the current language to IRecDashboardService and returns the rows as a
 * Kendo DataSourceResult.
 */
using BLL.Recruitment.Services;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Recruitment;
using System.Collections.Generic;
using System.Web.Mvc;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    public class DashboardEvaluationResultController : BaseController
    {
        private readonly IRecDashboardService _recDashboardService;
                
        public DashboardEvaluationResultController(IRecDashboardService recDashboardService)
        {
            _recDashboardService = recDashboardService;
        }

        public ActionResult Index(int fieldCode, int? recruitJobCode)
        {
            if (!CheckAuthorization((int)RecruitmentPrivileges.ViewApplicantsEvaluationStatisticsinGraphs))
                return View(UnAuthorized);

            ViewBag.FieldCode = fieldCode;
            // A missing job code becomes 0, so the view always gets a number, while the Read
            // action still accepts null.
            ViewBag.RecruitJobCode = recruitJobCode ?? 0;
            if (Request.IsAjaxRequest())
                return PartialView();
            return View();
        }
 
        public ActionResult DashEvaluationResult_Read([DataSourceRequest] DataSourceRequest request, int? srchRecruitJobCode, int srchFieldCode)
        {
            if (!CheckAuthorization((int)RecruitmentPrivileges.ViewApplicantsEvaluationStatisticsinGraphs))
                return View(UnAuthorized);

            List<RecruitJobCandidatesModel> recruitJobCandidatesModels = _recDashboardService.
                GetCandidateAcceptedAndRejectedInJobs(CurrentLanguage, srchFieldCode, srchRecruitJobCode);
            // ToDataSourceResult applies the grid's paging, sorting and filtering to the in-memory
            // list. AllowGet lets the data source read with GET.
            return Json(recruitJobCandidatesModels.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

    }

}
