/*
 * Serves the recruitment candidate-invitation screens: the index page, a Kendo grid fed by a paged
 * invitation search, and a form for sending an interview invitation through the recruitment API
 * service. EncryptUrl builds a link to the GET SendInvitation whose three encrypted codes that
 * action decrypts to load the invitation model. The POST SendInvitation then submits the edited
 * model with a notification link and reports the outcome as JSON.
 */
using BLL.Base;
using ERPWeb.Areas.Recruitment.IServices;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Recruitment;
using Models.Recruitment.Resources;
using SST.Integration.Dto;
using System;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using BLL.Recruitment.Services;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    using Models = global::Models;
    public class CandidateInvitationController : BaseController
    {

        #region Fields

        private readonly IApiRecruitmentService _apiRecruitmentService;
        private readonly ICandidateApplyingStagesService _jobApplyingStages;
        private readonly IPersonalInterviewStagesService _personalInterviewStages;
        private readonly IRecruitJobService _recruitJob;
        private readonly IApplyForJobService _applyForJobService;
        #endregion

        public CandidateInvitationController(IApiRecruitmentService apiRecruitmentService, ICandidateApplyingStagesService jobApplyingStages, IPersonalInterviewStagesService personalInterviewStages, IRecruitJobService recruitJob, IApplyForJobService applyForJobService)
        {
            this._apiRecruitmentService = apiRecruitmentService;
            _jobApplyingStages = jobApplyingStages;
            _personalInterviewStages = personalInterviewStages;
            _recruitJob = recruitJob;
            this._applyForJobService = applyForJobService;
        }

        #region Actions

        [Audit, SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CandidateInvitation_Read([DataSourceRequest] DataSourceRequest request, CandidateApplyingStagesSearch search)
        {
            // The user code is set on the server from CurrentUser, replacing any value bound from
            // the request. The Kendo grid request is then converted into the paging request the
            // API expects.
            search.StrUserCode = CurrentUser.UserCode.ToString();
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiRecruitmentService.GetCandidateInvitationSearch(search);
            return GetJsonResultFromResponsePagingResult(response);
        }

        [HttpGet, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SendInvitation(string strJobApplyingStageCode, string strPersonalInterviewStageCode,string strForeignerUserCode)
        {
            // Each code arrives in the encrypted form produced by EncryptUrl and is turned back
            // into an int. EncryptUrl puts its userCode argument under strForeignerUserCode, so
            // that value becomes foreignerUserCode here.
            int jobApplyingStageCode = GetDecryptedParam(strJobApplyingStageCode);
            int personalInterviewStageCode = GetDecryptedParam(strPersonalInterviewStageCode);
            int foreignerUserCode = GetDecryptedParam(strForeignerUserCode);
            var response = await _apiRecruitmentService.GetSendInvitation(jobApplyingStageCode, personalInterviewStageCode, foreignerUserCode);
            JobApplyingStageDetailModel model = response.Response;
            return View(model);
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SendInvitation(JobApplyingStageDetailModel model)
        {
            // An invalid model returns JSON with success false and the model error text, and the
            // API is not called.
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });

            try
            {
                // Gives the API the path of the Recruitment area's InterviewResult index page to
                // use as the notification link.
                model.NotificationUrl = Url.Action("Index", "InterviewResult", new { area = "Recruitment" });
                var response = await _apiRecruitmentService.PostSendInvitation(model);
                // A failed API response goes through ResponseFailedMessage with the API's own
                // message and status code rather than the generic error below.
                return response.IsSucceded ? Json(new { success = true, message = Models.Base.Resources.ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<CandidateApplyingStagesRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // An exception is only logged as an Error here, and control falls through to the
                // generic error JSON after the catch.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Get Send Invitation Error", false);
            }
            return Json(new { success = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError, fullRefresh = false });
        }
        
        public ActionResult EncryptUrl(int jobApplyingStageCode, int personalInterviewStageCode, int userCode)
        {
            // Each code is converted to a string, encrypted, then URL-encoded so the encrypted
            // text can travel safely as a query-string value.
            string strJobApplyingStageCode = HttpUtility.UrlEncode(EncryptionManager.EncryptUrl(jobApplyingStageCode.ToString()));
            string strPersonalInterviewStageCode = HttpUtility.UrlEncode(EncryptionManager.EncryptUrl(personalInterviewStageCode.ToString()));
            string strForeignerUserCode = HttpUtility.UrlEncode(EncryptionManager.EncryptUrl(userCode.ToString()));
            string url = Url.Action("SendInvitation", "CandidateInvitation", new { area = "Recruitment" })
                + "?strJobApplyingStageCode=" + strJobApplyingStageCode + "&strForeignerUserCode=" + strForeignerUserCode + "&strPersonalInterviewStageCode=" + strPersonalInterviewStageCode;
            // AllowGet is required because MVC refuses to return JSON to a GET request unless it
            // is set.
            return Json(new { url = url }, JsonRequestBehavior.AllowGet);
        }

        [HttpGet, ValidateInput(false), SSTAuthorizationActionFilterBefore]
        public ActionResult EmailInvitation(int personalInterviewStageCode)
        {
            // The partial view always starts from an empty subject and body.
            PersonalInterviewStagesModel personalInterviewStages = new PersonalInterviewStagesModel { Subject = "", Body = "" };
            return PartialView(personalInterviewStages);
        }
    }
    #endregion
}
