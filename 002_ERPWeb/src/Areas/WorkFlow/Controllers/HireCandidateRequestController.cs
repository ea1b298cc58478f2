/*
 * Drives the hire-candidate workflow request screens: a paged grid, a new or edit form, saving,
 * details, deletion and cancellation. Almost every action goes through the workflow API service.
 * The constructor stamps that service's integration header with this request type, so every later
 * call carries it. The edit form also reads the foreign candidate from the recruitment API, and
 * the new form reads the position name from a local repository. After a successful add, and after
 * every delete or cancel attempt, StartWorkFlowHub is called with the same request type.
 */
#region using...

using ERPWeb.Areas.Recruitment.IServices;
using BLL.Personal;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.AdminComm;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;

#endregion





namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class HireCandidateRequestController :  WorkFlowBaseController
    {
        #region =============== All Variables ===================


        private const RequestType RequestTypeEnum = RequestType.HireCandidateRequest;

        /// <summary>
        /// Integer request type used throughout: it goes into the API header, search filters and
        /// saved models, and is cast to RequestType for StartWorkFlowHub.
        /// </summary>
        private const int RequestTypeInt = 53;

        private readonly IApiWorkFlowService _apiWFService;
        private readonly IApiRecruitmentService _apiRECService;


        #endregion

        #region constructor
        public HireCandidateRequestController(IApiWorkFlowService apiWFService, IApiRecruitmentService apiRecService)
        {
            _apiWFService = apiWFService;
            _apiRECService = apiRecService;
            // Runs once per controller instance, before any action, so every API call made through
            // this service's integration manager carries header data built from request type 53.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }
        #endregion

        #region =================== Actions ===================

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> HireCandidateRequest_Read([DataSourceRequest] DataSourceRequest request, 
                                                                        RequestSearch searchModel)
        {
            // The user and request type the client sent are overwritten, so the grid only ever
            // searches the current user's hire-candidate requests.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;

            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWFService.GetSearchHireCandidateRequest(searchModel);
            var result = response.Response;
            // A null payload is swapped for an empty paging result, so the grid gets an empty data
            // set instead of a null reference.
            if (result == null)
            {
                result = new SSTArchitectureBase.Paging.PagingResult<HireCandidateRequestOutPutGridModel>();
            }
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id, int? foreignerUserCode, int? newEmployeesRequestCode, string positionCode,  int? applyForJobCode)
        {
            // One client-local timestamp feeds both the Gregorian and the Hijri dates given to the
            // model factories below.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            string sectionCode = null;
            ApiMasterRequestsModel model;

            // With an id the stored request is loaded and edited; without one a new request is
            // built from the query-string codes.
            if (id.HasValue)
            {
                #region ======Edit=====
                var responseDetails = await _apiWFService.GetHireCandidateRequestDetails((int)id);
                model = responseDetails.Response;

                // Stamps the loaded request with the current user, the client time and its Hijri
                // form, and the current language before it is shown for editing.
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);

                // The candidate is looked up by the code stored on the request, not by the
                // foreignerUserCode argument, which the edit path ignores.
                var response = await _apiRECService.GetForeignerUserById(model.WF_HireCandidateRequest.ForeignerUserCode);
                var foreignerUser = response.Response;

                // The section field is editable only when the caller passed a new-employees
                // request code; the same rule applies in the new path.
                ViewBag.EnableSectionCode = newEmployeesRequestCode.HasValue;

                model.WF_HireCandidateRequest.ForeignerUserCode=foreignerUser.ForeignerUserCode.GetValueOrDefault();
                model.WF_HireCandidateRequest.SectionCode = model.WF_HireCandidateRequest.SectionCode;
                model.WF_HireCandidateRequest.PositionCode = model.WF_HireCandidateRequest.PositionCode;
                model.WF_HireCandidateRequest.ApplyForJobCode = model.WF_HireCandidateRequest.ApplyForJobCode;

                // The display name follows the UI language: Arabic_Name for Arabic, Name
                // otherwise.
                model.WF_HireCandidateRequest.ForeignerUserName = CurrentLanguage == Languages.Arabic ? foreignerUser.Arabic_Name : foreignerUser.Name;

              #endregion
            }
            else
            {
                #region ============New==============
                // A missing foreignerUserCode becomes 0 through GetValueOrDefault, and the request
                // still goes to the recruitment API.
                var response = await _apiRECService.GetForeignerUserById(foreignerUserCode.GetValueOrDefault());
                var foreignerUser = response.Response;


                // The position comes from the local database through the connection string, not
                // from the workflow API.
                PositionRepository positionRepository = new PositionRepository(ConnectionString, CurrentLanguage);
                PositionModel position = positionRepository.GetById(positionCode);
                ViewBag.EnableSectionCode = newEmployeesRequestCode.HasValue;

                // sectionCode stays null unless a new-employees request code is supplied;
                // otherwise the API resolves it from that code.
                if (newEmployeesRequestCode.HasValue)
                {
                    var responsesection = await _apiWFService.GetSectionCodeByNewEmployeesRequestCode(newEmployeesRequestCode.GetValueOrDefault());
                    sectionCode = responsesection.Response;
                }

                // A fresh master request is built for the current user and employee, with empty
                // assignment and hire-candidate child models attached before they are filled in.
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));
                model.AssignmentRequestNavigations = new AssignmentRequestModel();
                model.WF_HireCandidateRequest = new HireCandidateRequestModel();

                model.WF_HireCandidateRequest.ForeignerUserCode = foreignerUserCode.GetValueOrDefault();
                model.WF_HireCandidateRequest.SectionCode = sectionCode;
                model.WF_HireCandidateRequest.PositionCode = positionCode;
                // A missing job-application code is stored as 0.
                model.WF_HireCandidateRequest.ApplyForJobCode=applyForJobCode.GetValueOrDefault();

                model.WF_HireCandidateRequest.ForeignerUserName = CurrentLanguage == Languages.Arabic ? foreignerUser.Arabic_Name : foreignerUser.Name;
                model.WF_HireCandidateRequest.PositionName = CurrentLanguage == Languages.Arabic
                ? position.Arabic_Name
                : position.Name;




                // A user with no employee code gets the form with no track, because the track
                // lookup needs an employee code.
                if (CurrentUser.EmployeeCode == null) return PartialView(model);

                // The track for this employee and request type fills both the display name, chosen
                // by language, and TrackCode, which defaults to 0 when the API returns no id.
                var employeetrackresponse = await _apiWFService.GetEmployeeTrack((int)CurrentUser.EmployeeCode, RequestTypeInt, false);
                model.TrackName = CurrentLanguage == Languages.Arabic ? employeetrackresponse.Response.TrackName : employeetrackresponse.Response.TrackNameEn;
                model.TrackCode = employeetrackresponse.Response.TrackId.GetValueOrDefault();

                #endregion
            }
            return PartialView(model);
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            bool success = false;
            string message = string.Empty;
            // The any-time workflow permission is read from the current user's authorization and
            // set on the model before validation, so the client cannot supply it.
            model.ProvideWorkflowAtAnyTime = CheckAuthorization((int)WorkFlowOperations.ChangeRequestWFAnyTime);

            if (!ModelState.IsValid)
                return Json(new { status = false, message = GetModelError() });

            // A null MasterRequestCode means a new request, for example a first save from the
            // form; any value means an edit of that request.
            var isAdd = model.MasterRequestCode == null ? true : false;
            model.RequestTypeCode = RequestTypeInt;

            WebApiResponse<MasterRequestPostResponseModel> response;
            if (model.MasterRequestCode != null)
            {
                response = await _apiWFService.EditHireCandidateRequest(model, model.MasterRequestCode);
                success = response.IsSucceded;
            }
            else
            {
                response = await _apiWFService.AddHireCandidateRequest(model);
                success = response.IsSucceded;
            }

            // On failure the API's own message is returned when there is one, otherwise the
            // generic save-failed text.
            if (!response.IsSucceded)
                return Json(new { status = false, message = !string.IsNullOrEmpty(response.Message) ? response.Message : Models.Base.Resources.ValidationMessageRes.SaveFailed });

            // The workflow hub is started only for newly added requests, not for edits.
            if (response.IsSucceded && isAdd) StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new
            {
                status = response.IsSucceded,
                message = !string.IsNullOrEmpty(response.Message) ? response.Message : Models.Base.Resources.ValidationMessageRes.SaveSuccessWithSendingEmail
            });
        }

        public async Task<ActionResult> Details(int id)
        {
            var requestResponse = await _apiWFService.GetHireCandidateRequestDetails(id);
            var model = requestResponse.Response;

            // The security users for the current location and user are put in ViewBag for the
            // details view.
            WebApiResponse<List<ApiSecurityUserModel>> SecurityUsersResponse =await _apiWFService.FindUsersByGroup((int)CurrentUser.LocationCode,CurrentUser.UserCode, null);
            ViewBag.SecurityUsers = SecurityUsersResponse.Response;

            return PartialView(model);
        }
        #endregion

        #region ======Delete Action=========

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;

            // API failures and thrown exceptions both end as a JSON status; exceptions are also
            // logged under the delete-error category.
            try
            {
                var response = await _apiWFService.RemoveHireCandidateRequest(id);
                if (response.IsSucceded)
                {
                    status = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.DeleteFailed;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;

                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Hire Candidate Request Error");
            }
            // The hub is started whatever the delete outcome, including after an exception.
            StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { status, message });
        }
        #endregion

        #region ======Cancel Action=========

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            // If the API rejects the cancel, status stays false and the message stays empty,
            // because only success and exceptions set them.
            bool status = false;
            string message = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            try
            {
                var getRequestByIdResponse = await _apiWFService.GetHireCandidateRequestWithOutSigById(id);
                var model = getRequestByIdResponse.Response;

                // The cancel call is sent a new model holding only the request id, the user and
                // the timestamps, not the request fetched above.
                var hireCandidateRequest = new ApiMasterRequestsModel();
                hireCandidateRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));

                var response = await _apiWFService.CancelRequest(hireCandidateRequest);
                if (response.IsSucceded)
                {
                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    status = true;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;

                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Cancel Hire Candidate Request Error");
            }
            // As with delete, the hub is started whether or not the cancel succeeded.
            StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { status, message }, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
