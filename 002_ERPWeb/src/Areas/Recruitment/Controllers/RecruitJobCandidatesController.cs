/*
 * MVC controller for the recruitment candidate screen. It renders the index page with a config
 * flag, feeds a Kendo grid with paged candidate rows, shows one candidate's answers or details,
 * and saves evaluation statuses or sends evaluation emails. Every action forwards to the injected
 * recruitment API service and unwraps its Response, with IsSucceded deciding the success path. The
 * answer view receives its candidate and job codes encrypted in the URL and decrypts them before
 * any service call.
 */
using BLL.Base;
using ERPWeb.Areas.Recruitment.IServices;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Recruitment;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    public class RecruitJobCandidatesController : ERPWeb.Controllers.BaseController
    {
        private readonly IApiRecruitmentService _apiRecruitmentService;

        public RecruitJobCandidatesController(IApiRecruitmentService apiRecruitmentService)
        {
            _apiRecruitmentService = apiRecruitmentService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index(string SrchApplyForJobCode)
        {
            #region GetConfigParamter

            // Convert.ToBoolean accepts only "True" or "False" in any letter case, so any other
            // config text throws before the view renders.
            ViewBag.IsRecIgnoreTheKillerQuestionInTheEvaluationStage =
                Convert.ToBoolean(CommonHelper.GetConfigParameter("RecIgnoreTheKillerQuestionInTheEvaluationStage").ConfigValue);
           
            #endregion

            // Both codes start empty, so the index view gets no job or candidate preselected.
            ViewBag.RecruitJobCode = string.Empty;
            ViewBag.ForeignerUserCode = string.Empty;

            return View();
        }
        public async Task<ActionResult> Candidates_Read([DataSourceRequest]
            DataSourceRequest request, RecruitJobCandidatesSearch search)
        {
            // The user code is always overwritten from the signed-in user, so any value posted by
            // the grid is ignored.
            search.StrUserCode = CurrentUser.UserCode.ToString();
            // Kendo's page, size, sort and filter settings are translated into the service's own
            // paging request.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiRecruitmentService.Candidates_Read(search);
            var result = response.Response;
            // On failure the raw Response is returned instead of a DataSourceResult, so the grid
            // receives a different JSON shape.
            return response.IsSucceded ? Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet) : Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        public async Task<JsonResult> GetMaxTotalGrade(int recruitJobCode)
        {
            // The service result is returned whether or not the call succeeded; IsSucceded is not
            // checked here.
            var maxTotalGrade = await _apiRecruitmentService.GetMaxTotalGrade(recruitJobCode);
            var result = maxTotalGrade.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CandidateQuestionAnswer(string strforeignerUserCode,string strrecruitJobCode)
        {
            // Each code is URL-decoded, then decrypted, then parsed, and a non-numeric decrypted
            // value makes Convert.ToInt32 throw.
            int foreignerUserCode =Convert.ToInt32(EncryptionManager.DecryptUrl(HttpUtility.UrlDecode(strforeignerUserCode)));
            int recruitJobCode = Convert.ToInt32(EncryptionManager.DecryptUrl(HttpUtility.UrlDecode(strrecruitJobCode)));

            var lstRecruitJobQuestion = await _apiRecruitmentService.GetLstRecruitJobQuestion(recruitJobCode);
            var responseCandidateJobOfferData = await _apiRecruitmentService.GetCandidateJobOfferData(recruitJobCode, foreignerUserCode);
            ViewBag.LstRecruitJobQuestion = lstRecruitJobQuestion.Response;
            ViewBag.PositionName = responseCandidateJobOfferData.Response.RecruitJobName;
            ViewBag.CandidateName = responseCandidateJobOfferData.Response.CandidateName;
            // Questions and offer data go through ViewBag, while the answers become the view
            // model.
            var response = await _apiRecruitmentService.GetLstRecruitJobAnswer(foreignerUserCode, recruitJobCode);
            var result = response.Response;
            return View(result);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> GetCandidateDetails(int foreignerUserCode)
        {
            var response = await _apiRecruitmentService.GetCandidateDetails(foreignerUserCode);
            var result = response.Response;
            return View(result);
        }

        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRecruitJobCandidates", JsonDataType = typeof(List<ApplyForJobApiModel>))]
        public async Task<ActionResult> SaveEvaluationStatus(List<ApplyForJobApiModel> lstRecruitJobCandidates)
        {
            try
            {
                // Every candidate gets the same notification link to the Recruitment area's
                // InterviewResult index before the list is sent.
                lstRecruitJobCandidates.ForEach(model => model.NotificationUrl = Url.Action("Index", "InterviewResult", new { area = "Recruitment" }));
                var response = await _apiRecruitmentService.SaveEvaluationstatus(lstRecruitJobCandidates);
                return GetJsonResultFromResponse(response);
            }
            catch (Exception e)
            {
                // Any exception is logged and turned into a generic error JSON, so the client
                // never sees the exception text.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save Evaluation Status Error", false);
                return Json(new { status = false, message = ValidationMessageRes.GeneralError });
            }
        }

        [HttpPost]
        public async Task<ActionResult> SentEmailRecruitEvaluation(int foreignerUserCode, int applyForJobCode, byte? generalTypeCode, int evaluationStatus)
        {
            var response = await _apiRecruitmentService.SentEmailRecruitEvaluation(foreignerUserCode, applyForJobCode, generalTypeCode, evaluationStatus);
            // Only a status and a fixed message are returned, so the service's own error details
            // never reach the client.
            return Json(new
            {
                status = response.IsSucceded,
                message = response.IsSucceded ? ValidationMessageRes
                .SaveSuccess : ValidationMessageRes.GeneralError
            });
        }

    }
}
