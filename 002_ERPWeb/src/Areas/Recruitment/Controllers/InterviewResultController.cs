/*
 * An MVC controller that records and shows interview results in the recruitment area. Every call
 * for data goes through the injected recruitment API service. Index decrypts optional URL codes
 * into ViewBag values, and InterviewResult_Read pages the candidate grid for the signed-in user.
 * The GET InvitationResult builds a detail model with defaults for a partial form. The POST
 * version loads attached temp files into that model, adds evaluation entries from the posted
 * fields and saves it. Temp file names are resolved through GetTempArchiveFilePath, which keeps
 * them inside the current user's temp archive folder.
 */
using BLL.Base;
using ERPWeb.Areas.Recruitment.IServices;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc;
using Kendo.Mvc.UI;
using Models.Recruitment;
using Models.Recruitment.Resources;
using Models.Base;
using Models.Base.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Linq.Expressions;
using System.IO;
using SST.Integration.Dto;
using Models.Common;
using ERPWeb.Helper;
namespace ERPWeb.Areas.Recruitment.Controllers
{
    public class InterviewResultController : BaseController
    {

        /// <summary>
        /// Service used by every action except InterviewResultReport.
        /// </summary>
        private readonly IApiRecruitmentService _apiRecruitmentService;

        public InterviewResultController(IApiRecruitmentService recruitmentService)
        {
            _apiRecruitmentService = recruitmentService;
        }
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(string SrchApplyForJobCode, string SrchInterviewStageCode)
        {
            // Both values are set to empty first, so the view finds them even when no job code is
            // passed. InterviewStageCode is left unset when it is absent.
            ViewBag.RecruitJobCode = string.Empty;
            ViewBag.ForeignerUserCode = string.Empty;
            if (!string.IsNullOrEmpty(SrchApplyForJobCode))
            {
                // The code comes encrypted in the URL, and the decrypted text must be numeric or
                // Convert.ToInt32 throws.
                var applyForJobCodeStr = EncryptionManager.DecryptUrl(SrchApplyForJobCode);
                var applyForJobCode = Convert.ToInt32(applyForJobCodeStr);
                var applyForJobResponse =await _apiRecruitmentService.GetApplyForJobById(applyForJobCode);
                ViewBag.RecruitJobCode = applyForJobResponse.Response.RecruitJobCode.ToString();
                ViewBag.ForeignerUserCode = applyForJobResponse.Response.ForeignerUserCode.ToString();
            }
            if (!string.IsNullOrEmpty(SrchInterviewStageCode))
            {
                var interviewStageCodeStr = EncryptionManager.DecryptUrl(SrchInterviewStageCode);
                var interviewStageCode = Convert.ToInt32(interviewStageCodeStr);
                ViewBag.InterviewStageCode = interviewStageCode.ToString();
            }
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> InterviewResult_Read([DataSourceRequest] DataSourceRequest request, CandidateApplyingStagesSearch search)
        {
            // The user code always comes from the current user and overrides any value posted with
            // the search.
            search.StrUserCode = CurrentUser.UserCode.ToString();

            // Kendo paging, sorting and filter settings are turned into the API's paging request.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<SSTArchitectureBase.Paging.PagingResult<CandidateApplyingStagesModel>> response = await _apiRecruitmentService.GetCandidatesForInterviewResult(search);

            return GetJsonResultFromResponsePagingResult(response);;

        }

        [HttpGet]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> InvitationResult(int jobApplyingStageCode, int userCode, int personalInterviewStageCode, int recruitJobCode)
        {
            // Client time is worked out once, so the modification date and its Hijri form below
            // describe the same moment.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            WebApiResponse<InvitationResultDataDtoModel> invitationResultResponse =await _apiRecruitmentService.GetInvitationResult(jobApplyingStageCode, userCode, personalInterviewStageCode,  recruitJobCode);
            var invitationResultDataApi = invitationResultResponse.Response;

            // When the call fails, a blank model is used so the form still renders. The field
            // copies below only run on success.
            JobApplyingStageDetailModel model = invitationResultResponse.IsSucceded
                ? invitationResultDataApi.JobApplyingStageDetailDto
                : new JobApplyingStageDetailModel();
            if (invitationResultResponse.IsSucceded)
            {
                model.JobPositionName = invitationResultDataApi.JobName;
                model.PersonalInterviewStageName = invitationResultDataApi.PersonalInterviewStageName;
                model.Rec_JobApplyingStageFiles = invitationResultDataApi.JobApplyingStageFilesList;
                model.CandidateName = invitationResultDataApi.CandidateName;
                model.JobApplyingStageEvaluationLst = invitationResultDataApi.JobApplyingStageEvaluationLst;

            }

            // These assignments run in both cases. A null AttendInterview becomes Yes and a null
            // HasAnotherInterview becomes No, while stored values are kept.
            model.ForeignerUserCode = userCode;
            model.AttendInterview = model.AttendInterview ?? CommonStatus.Yes;
            model.HasAnotherInterview = model.HasAnotherInterview ?? CommonStatus.No;
            model.ModifiedBy = CurrentUser.UserCode;
            model.ModificationDate = clientDateTime;
            model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
            // The stage code from the query string replaces whatever the API returned.
            model.PersonalInterviewStageCode = personalInterviewStageCode;
            return PartialView(model);
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> InvitationResult(JobApplyingStageDetailModel model,Dictionary<string, string> evaluationParams )
        {
            // Model-state errors are only returned when an invitation date is present. With no
            // date, a ResultStatus of 0 returns ResultStatusRequired instead.
            if (!ModelState.IsValid && model.InvitationDate != null)
                return Json(new { Success = false, Errors = GetModelError() });

            if (model.InvitationDate == null && model.ResultStatus == 0)
                return Json(new { Success = false, Errors = CandidateApplyingStagesRes.ResultStatusRequired });
            // Each file with a name is read from the temp archive into Content, so its bytes
            // travel with the model to the API. Entries with empty names are skipped. This runs
            // outside the try, so a read error here is not caught below.
            model.Rec_JobApplyingStageFiles.ForEach(stageFile =>
            {
                if (!string.IsNullOrEmpty(stageFile.FileName))
                {
                    var filePath = GetTempArchiveFilePath(stageFile.FileName);
                    stageFile.Content= System.IO.File.ReadAllBytes(filePath);

                
                }
            });

            try
            {
                // When the bound dictionary has a "controller" key, none of its entries are added.
                // Otherwise each non-empty entry becomes an evaluation keyed by its parsed name,
                // for example "12"="Good" adds stage code 12 with the value Good. A non-numeric
                // key throws and ends in the catch.
                if (!evaluationParams.Keys.Contains("controller") )

                {
                    foreach (var evaluationParam in evaluationParams)
                        if (!string.IsNullOrEmpty(evaluationParam.Value))
                        model.JobApplyingStageEvaluationLst.Add(new JobApplyingStageEvaluationModel()
                        {
                            EvaluationInterviewStageCode = Convert.ToInt32(evaluationParam.Key),
                            ParameterValue = evaluationParam.Value,
                            JobApplyingStageDetailCode = model.JobApplyingStageDetailCode
                        });

                }
                // The notification link points back to this controller's Index page in the
                // Recruitment area.
                model.NotificationUrl = Url.Action("Index", "InterviewResult", new { area = "Recruitment" });

                WebApiResponse<JobApplyingStageDetailModel> response = await _apiRecruitmentService.SaveInterviewResult(model);
                JobApplyingStageDetailModel invitationResultDataApi = response.Response;


                // The client gets the success flag, a localized message, whether the result email
                // was sent and the posted HasAnotherInterview value.
                return Json(new { Success = response.IsSucceded, Message = response.IsSucceded ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed, SentEmailInterviewResult = invitationResultDataApi.SentEmailInterviewResult, model.HasAnotherInterview }); ;


            }
            catch (Exception ex)
            {
             // Errors are logged and control falls through to the generic failure response.
             LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Interview Result Error");
            }

            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError, SentEmailInterviewResult = false});
        }

        private string GetTempArchiveFilePath(string fileName)
        {
            // The base folder is the selected branch's temp archive plus the current user's folder
            // name.
            var baseFolder = Path.GetFullPath(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName));
            var basePrefix = baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFolder : baseFolder + Path.DirectorySeparatorChar;
            var filePath = Path.GetFullPath(Path.Combine(baseFolder, fileName));
            // A name such as "..\x" resolves outside the base and is rejected with an
            // ArgumentException.
            if (!filePath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("The file name must refer to a file inside the temporary archive folder.", nameof(fileName));
            return filePath;
        }

        private void SaveAttachementFile(JobApplyingStageDetailModel model)
        {
            // Each stage gets its own folder named by its code padded to seven digits, so 42 gives
            // "0000042".
            string folderName = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.RecruitmentFolder + "InterviewResult"), model.JobApplyingStageCode.ToString("0000000"));
            foreach (var jobApplyingStageFilesModel in model.Rec_JobApplyingStageFiles)
            {
                if (!string.IsNullOrEmpty(jobApplyingStageFilesModel.FileName))
                {
                    var filePath = GetTempArchiveFilePath(jobApplyingStageFilesModel.FileName);


                    // Copies each named temp file into the stage folder without compression.
                    AttachmentHelper.SaveRequestFile(folderName, filePath, jobApplyingStageFilesModel.FileName, isCompress: false, isHttpPostedFileBase: false);
                }

            }
            // Any file in the folder whose name is not in the model's list is deleted, so the
            // folder ends up matching the list. The name match is case-sensitive.
            var files = new DirectoryInfo(folderName).GetFiles();
            foreach (FileInfo file in files)
            {
                var isDeleted = model.Rec_JobApplyingStageFiles.Where(p => p.FileName == file.Name).Any();
                if (!isDeleted)
                {
                    file.Delete();
                }
            }
        }

      [HttpGet]
      [SSTAuthorizationActionFilterBefore]
     public async Task<ActionResult> InterviewDetails(int jobApplyingStageCode, int foreignerUserCode, int personalInterviewStageCode, int recruitJobCode)
        {

            var response =await _apiRecruitmentService.GetInterviewDetails(jobApplyingStageCode, foreignerUserCode,personalInterviewStageCode, recruitJobCode);

            // Names and files go to the ViewBag, and the stage detail list is the view model.
            if (response.IsSucceded)
            {
                ViewBag.CandidateName = response.Response.CandidateName;
                ViewBag.RecruitJobName = response.Response.JobName;
                ViewBag.JobApplyingStageFile = response.Response.JobApplyingStageFiles;
                return PartialView(response.Response.JobApplyingStageDetails);
               
            }
            // On failure the partial gets an empty list, so it renders with no rows.
            return PartialView(new List<JobApplyingStageDetailModel>());

        }


        [SSTAuthorizationActionFilterBefore]
        public ActionResult InterviewResultReport(int userCode, int recruitJobCode)
        {
            // The filter text is built from the two integer codes and handed to the report view.
            ViewBag.Filter = "where [ForeignerUser].ForeignerUserCode =" + userCode+ " and [Rec_JobApplyingStages].[RecruitJobCode] = "+ recruitJobCode; 
           
            ViewBag.RecruitJobCode = recruitJobCode;
            ViewBag.ForeignerUserCode = userCode;
            // Ajax calls get the bare partial for embedding, and other requests get the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView("InterviewResultReport");
            }
            else
            {
                return View("InterviewResultReport");
            }
        }
    }

}
