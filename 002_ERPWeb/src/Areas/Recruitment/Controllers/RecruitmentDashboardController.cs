/*
 * Drives the recruitment dashboard: one gated page and four POST endpoints that return chart data.
 * Each endpoint repeats the dashboard privilege check and calls the dashboard service
 * synchronously with the current language and the chosen filters. An unauthorized request, a
 * thrown exception and, for the stage chart, a missing filter all produce an empty ChartModel
 * list. The client therefore always receives an array it can bind to a chart.
 */
namespace ERPWeb.Areas.Recruitment.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Web.Mvc;
    using BLL.Base;
    using BLL.Recruitment.Services;
    using ERPWeb.Controllers;
    using global::Models.Base;
    using global::Models.Dashboard;
    using global::Models.Recruitment;

    public class RecruitmentDashboardController : BaseController
    {
        /// <summary>
        /// Set once through the constructor; every chart endpoint reads its statistics from it.
        /// </summary>
        private readonly IRecDashboardService _recDashboardService;
        public RecruitmentDashboardController(IRecDashboardService recDashboardService)
        {
            _recDashboardService = recDashboardService;
        }

        [Audit()]
        public ActionResult Index()
        {
            // The dashboard privilege gates the page here and is checked again in every data
            // endpoint, since those can be posted to directly.
            if (!CheckAuthorization((int)RecruitmentPrivileges.RecruitmentDashboard))
            {
                return View(UnAuthorized);
            }

            return View();
        }

        #region Load Charts

        [HttpPost()]
        public ActionResult GetAcceptedAndRejectedInJobs(int? srchRecruitJobCode)
        {
            // Unauthorized callers get an empty list instead of a view, which keeps the chart
            // response in the same shape.
            if (!CheckAuthorization((int)RecruitmentPrivileges.RecruitmentDashboard))
            {
                return Json(new List<ChartModel>());
            }

            try
            {
                // The current language is passed so that labels come back localized. A null job
                // code is passed through unchanged.
                var model = _recDashboardService.GetAcceptedAndRejectedStatistics(this.CurrentLanguage, srchRecruitJobCode);

                return Json(model);
            }
            catch (Exception)
            {

                // The exception is neither logged nor rethrown; the chart simply shows no data.
                return Json(new List<ChartModel>());
            }
        }

        [HttpPost()]
        public ActionResult GetAcceptedAndRejectedInStage(int? srchRecruitJobCode, int? srchPersonalInterviewStagesCode)
        {
            if (!CheckAuthorization((int)RecruitmentPrivileges.RecruitmentDashboard))
            {
                return Json(new List<ChartModel>());
            }

            try
            {
                // This chart needs both a job and an interview stage. If either is missing, the
                // service is never called and an empty list is returned.
                if (!srchRecruitJobCode.HasValue || !srchPersonalInterviewStagesCode.HasValue)
                {
                    return Json(new List<ChartModel>());
                }

                var model = _recDashboardService.GetAcceptedAndRejectedInStageStatistics(this.CurrentLanguage, srchRecruitJobCode, srchPersonalInterviewStagesCode);

                return Json(model);
            }
            catch (Exception)
            {

                return Json(new List<ChartModel>());
            }
        }

        [HttpPost()]
        public ActionResult GetCandidatesHaveOffer(int? srchRecruitJobCode)
        {
            if (!CheckAuthorization((int)RecruitmentPrivileges.RecruitmentDashboard))
            {
                return Json(new List<ChartModel>());
            }

            try
            {
                // Follows the same pattern as the accepted/rejected chart, only for candidates
                // with an offer.
                var model = _recDashboardService.GetHaveOfferStatistics(this.CurrentLanguage, srchRecruitJobCode);

                return Json(model);
            }
            catch (Exception)
            {

                return Json(new List<ChartModel>());
            }
        }

        [HttpPost()]
        public ActionResult GetCandidatesHired(int? srchRecruitJobCode)
        {
            if (!CheckAuthorization((int)RecruitmentPrivileges.RecruitmentDashboard))
            {
                return Json(new List<ChartModel>());
            }

            try
            {
                // Follows the same pattern for hired candidates; any exception yields an empty
                // list.
                var model = _recDashboardService.GetHiredStatistics(this.CurrentLanguage, srchRecruitJobCode);

                return Json(model);
            }
            catch (Exception)
            {

                return Json(new List<ChartModel>());
            }
        }


        #endregion
    }
}
