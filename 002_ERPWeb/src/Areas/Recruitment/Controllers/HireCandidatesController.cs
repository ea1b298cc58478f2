/*
 * Drives the hiring step of recruitment: listing candidates ready to hire, showing and filling job
 * offer details, and recording or clearing a hire decision, all through the injected recruitment
 * API. The candidate grid turns the Kendo request into a paging request and passes it to the API
 * with the search filters. OfferDetails puts the job and candidate codes and the latest offer code
 * into the ViewBag. GetOfferDetails then builds the offer form by merging the job's defined offer
 * parameters with any values already saved on that offer. The hire actions first resolve a job and
 * candidate pair to its ApplyForJobCode through GetByAppliedJob. They then read, create or update
 * the hiring record keyed by that code.
 */
using System;
using System.Collections.Generic;
using Kendo.Mvc.Extensions;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.AdminComm;
using SSTArchitectureBase.Paging;
using BLL.Recruitment;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using BLL.Common;
using BLL.Base;
using SST.Integration.Dto;
using Models.Recruitment;
using ERPWeb.Helper;
using ERPWeb.Areas.Recruitment.IServices;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    public class HireCandidatesController : BaseController
    {

        #region Constructor

        private readonly IApiRecruitmentService _apiRecruitmentService;
        public HireCandidatesController(IApiRecruitmentService apiRecruitmentService)
        {
            _apiRecruitmentService = apiRecruitmentService;
        }
        #endregion

        #region Index

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }
        #endregion

        #region Candidates Read
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> HireCandidates_Read([DataSourceRequest] DataSourceRequest request, RecruitJobCandidatesSearch search)
        {
            // A request with no search fields still gets a search object, so the paging request
            // can be attached.
            if (search == null) search = new RecruitJobCandidatesSearch();
            // Grid page, size and sort are carried to the API as a paging request; the result is
            // returned in paged form.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<PagingResult<RecruitJobCandidatesModel>> responseCandidatesForJobOffer = await _apiRecruitmentService.GetCandidatesForHire(search);
            return GetJsonResultFromResponsePagingResult(responseCandidatesForJobOffer);
        }
        #endregion

        #region Offer Details

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> OfferDetails(int recruitJobCode, int foreignerUserCode)
        {
            ViewBag.RecruitJobCode = recruitJobCode;
            ViewBag.ForeignerUserCode = foreignerUserCode;
            var maxJobOfferCodeResponse = await _apiRecruitmentService.GetMaxJobOfferCode(recruitJobCode, foreignerUserCode);
            // If the lookup fails, the view receives 0 as the latest offer code.
            ViewBag.MaxJobOffercode = maxJobOfferCodeResponse.IsSucceded ? maxJobOfferCodeResponse.Response : 0;
            return PartialView();
        }

        // GET OFFER DETAILS

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> GetOfferDetails(int recruitJobCode, int foreignerUserCode, int? jobOfferCode)
        {
            // With no offer code, offer 0 is requested.
            WebApiResponse<JobOfferModel> responseJobOffer = await _apiRecruitmentService.GetOfferDetailsById(jobOfferCode.GetValueOrDefault());
            JobOfferModel model = responseJobOffer.Response;

            WebApiResponse<List<RecruitJobOfferParameterModel>> responseJobOfferParameters = await _apiRecruitmentService.GetJobOfferParametersByRecruitJobCode(recruitJobCode);
            List<RecruitJobOfferParameterModel> jobOfferParameters = responseJobOfferParameters.Response;

            // Rebuilds the detail list so that it holds exactly one row per parameter the job
            // defines, in that list's order. The lambda still reads the offer's previously saved
            // details, because the assignment happens only after ToList finishes. Each saved value
            // is matched by JobOfferParameterCode, and the first match wins. For example, if the
            // job defines parameters 5 and 7 and the offer has a saved value only for 5, the
            // result has two rows, and row 7 has default values.
            model.JobOfferDetails = jobOfferParameters.Select(jobOfferParameterModel => new JobOfferDetailModel
            {
                JobOfferParameterCode = jobOfferParameterModel.JobOfferParameterCode,
                OrderNo = jobOfferParameterModel.StepNumber,
                ParameterType = jobOfferParameterModel.ParameterType,
                ParameterName = CurrentLanguage==global::Models.Base.Languages.Arabic
                    ? jobOfferParameterModel.Arabic_Name
                    : jobOfferParameterModel.Name,
                ParameterValue = model.JobOfferDetails
                    .Where(p=>p.JobOfferParameterCode == jobOfferParameterModel.JobOfferParameterCode)
                    .Select(s => s.ParameterValue).FirstOrDefault(),
                ParameterValue2 = model.JobOfferDetails
                                    .Where(p => p.JobOfferParameterCode == jobOfferParameterModel.JobOfferParameterCode)
                                    .Select(s => s.ParameterValue2).FirstOrDefault(),
            }).ToList();

            // Candidate and job names come from a separate call and are copied onto the offer
            // model for display.
            WebApiResponse<CandidateJobOfferDataDto> responseCandidateJobOfferData = await _apiRecruitmentService.GetCandidateJobOfferData(recruitJobCode, foreignerUserCode);
            var candidateJobOfferData = responseCandidateJobOfferData.Response;
            model.CandidateName = candidateJobOfferData.CandidateName;
            model.RecruitJobName = candidateJobOfferData.RecruitJobName;
            LookupRepository oLookupRepository = new LookupRepository(ConnectionString, CurrentLanguage);
            // The lookup list placed in ViewBag.Curriences is used by the _ViewOfferDetails
            // partial.
            ViewBag.Curriences = oLookupRepository.GetCurriences();
            return PartialView("_ViewOfferDetails", model);
        }
        #endregion

        #region Hire

        // HIRE DETAILS

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> HireDetails(int recruitJobCode, int foreignerUserCode)
        {
            // Turns the job and candidate pair into the application record whose ApplyForJobCode
            // identifies the hiring details.
            WebApiResponse<ApplyForJobApiModel> responseApplyForJob = await _apiRecruitmentService.GetByAppliedJob(recruitJobCode, foreignerUserCode);
            ApplyForJobApiModel applyForJob = responseApplyForJob.Response;

            // A null ApplyForJobCode is sent as 0.
            WebApiResponse<HirinigDetailsModel> responseHirinigDetails = await _apiRecruitmentService.GetHiringDetails(applyForJob.ApplyForJobCode.GetValueOrDefault());
            HirinigDetailsModel model = responseHirinigDetails.Response;

            WebApiResponse<CandidateJobOfferDataDto> responseCandidateJobOfferData = await _apiRecruitmentService.GetCandidateJobOfferData(recruitJobCode, foreignerUserCode);
            var candidateJobOfferData = responseCandidateJobOfferData.Response;
            // Names go to the ViewBag here, not onto the model as in GetOfferDetails.
            ViewBag.CandidateName = candidateJobOfferData.CandidateName;
            ViewBag.RecruitJobName = candidateJobOfferData.RecruitJobName;
            return PartialView(model);
        }

        // Hire 

        [HttpGet]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> HireResult(int recruitJobCode, int foreignerUserCode)
        {
            // Same lookup as HireDetails; the new record is linked to the application through its
            // ApplyForJobCode.
            WebApiResponse<ApplyForJobApiModel> responseApplyForJob = await _apiRecruitmentService.GetByAppliedJob(recruitJobCode, foreignerUserCode);
            ApplyForJobApiModel applyForJob = responseApplyForJob.Response;

            // The hiring date defaults to the client's local time, derived from the current UTC
            // time, not the server's clock.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            HirinigDetailsModel model = new HirinigDetailsModel()
            {
                ApplyForJobCode = applyForJob.ApplyForJobCode.GetValueOrDefault(),
                CreatedBy = CurrentUser.UserCode,
                ForeignerUserCode = foreignerUserCode,
                HirinigDate = clientDateTime,
                HirinigDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime, 0)
            };
            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> HireResult(HirinigDetailsModel model)
        {
            try
            {
                WebApiResponse<HirinigDetailsModel> responseHiringDetails = await _apiRecruitmentService.SaveHiringDetails(model);
                // On success the response also reports whether a hire email was sent, taken from
                // the saved record.
                if(responseHiringDetails.IsSucceded)
                    return Json(new { success = responseHiringDetails.IsSucceded, message = ValidationMessageRes.SaveSuccess, sentEmailIsHired = responseHiringDetails.Response.SentEmailIsHired });
                // An unsuccessful save still returns sentEmailIsHired, set to false.
                return Json(new { success = false, message = ValidationMessageRes.SaveFailed, sentEmailIsHired=false });

            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Save Hire Candidate Error");
            }
            // Reached only after an exception has been logged; this payload has only success and
            // message.
            return Json(new { success = false, message = global::Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> PendingHireResult(int applyForJobCode)
        {
            try
            {
                // Sends only the apply code, with IsHired set to null, which clears any recorded
                // hire decision for that application.
                WebApiResponse<int> responseUpdateCandidateIsHired = await _apiRecruitmentService.UpdateCandidateIsHired(new ApplyForJobApiModel { ApplyForJobCode = applyForJobCode,IsHired=null });
                // The success flag mirrors the API result and picks the save success or failure
                // message.
                return Json(new { success = responseUpdateCandidateIsHired.IsSucceded, message = responseUpdateCandidateIsHired.IsSucceded ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed });

            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Save Hire Candidate Error");
            }
            // Reached only when the update call throws.
            return Json(new { success = false, message = global::Models.Base.Resources.ValidationMessageRes.GeneralError });
        }
        #endregion
    }
}
