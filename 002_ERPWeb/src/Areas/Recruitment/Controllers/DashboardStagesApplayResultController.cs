/*
 * Serves the dashboard of staged applicant results. Index checks the privilege, puts the field,
 * job and interview stage codes in ViewBag and returns a partial view for Ajax requests. The view
 * then calls StagesApplayResult_Read, which passes those three filters plus the current language
 * to IRecDashboardService. The resulting rows are returned as a Kendo DataSourceResult serialized
 * to JSON.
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
    public class DashboardStagesApplayResultController : BaseController
    {
        private readonly IRecDashboardService _recDashboardService;

        public DashboardStagesApplayResultController(IRecDashboardService recDashboardService)
        {
            _recDashboardService = recDashboardService;
        }


        /// <summary>
        /// Unlike the evaluation dashboard, recruitJobCode is not nullable here. A request that
        /// omits it cannot be bound, and MVC throws before the action body runs.
        /// </summary>
        public ActionResult Index(int fieldCode, int recruitJobCode, int personalInterviewStagesCode)
        {
            if (!CheckAuthorization((int)RecruitmentPrivileges.ViewStagedApplicantsStatisticsinGraphs))
                return View(UnAuthorized);

            ViewBag.FieldCode = fieldCode;
            ViewBag.RecruitJobCode = recruitJobCode;
            ViewBag.PersonalInterviewStagesCode = personalInterviewStagesCode;

            if (Request.IsAjaxRequest())
                return PartialView();
            return View();
        }

        public ActionResult StagesApplayResult_Read([DataSourceRequest] DataSourceRequest request, int? srchRecruitJobCode,
             int srchFieldCode, int srchPersonalInterviewStagesCode)
        {
            if (!CheckAuthorization((int)RecruitmentPrivileges.ViewStagedApplicantsStatisticsinGraphs))
                return View(UnAuthorized);

            List<CandidateApplyingStagesModel> candidateApplyingStagesModels = _recDashboardService
                .GetCandidateAcceptedAndRejectedInStage(CurrentLanguage, srchFieldCode,
                srchRecruitJobCode, srchPersonalInterviewStagesCode);
            // Kendo pages, sorts and filters the returned list in memory before serialization.
            return Json(candidateApplyingStagesModels.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

    }

}
