/*
 * Handles scholarship requests of one workflow request type: it lists them in a grid, adds, edits,
 * deletes and cancels them, and shows their details and signature status. All data goes through
 * the injected workflow API service, whose integration header is stamped with the request type in
 * the constructor before any action runs. Edit and delete first reload the stored request and
 * refuse unless it belongs to the current user, has no approval and has MainType 0. Add, delete
 * and cancel call StartWorkFlowHub after they succeed, and the AJAX actions answer with JSON of
 * the form success and message.
 */
using BLL.WorkFlow;
using ERPWeb.Areas.WFAcademic;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class ScholarshipRequestController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.ScholarshipRequest;
        /// <summary>
        /// The searches, the saved model, the track lookup and the integration header all use this
        /// number as the request type, and the later casts to RequestType start from it.
        /// </summary>
        private const int RequestTypeInt = 46;
        private readonly IApiWorkFlowService _apiWorkFlowService;
        private readonly IApiWFAcademicService _apiWorkFlowAcademicService;

        public ScholarshipRequestController(IApiWorkFlowService apiWorkFlowService, IApiWFAcademicService apiWorkFlowAcademicService)
        {
            _apiWorkFlowService = apiWorkFlowService;
            _apiWorkFlowAcademicService = apiWorkFlowAcademicService;
            // This sets the header on the service's shared integration manager, so every later API
            // call made through _apiWorkFlowService in this controller carries this request type.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #region Main Actions

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // A new repository is built for each call, from the current connection string and
            // language.
            var _repository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);

            #region ViewBag

            ViewBag.RelativeTypes = _repository.GetRelativeTypes();

            #endregion

            return View();
        }

        #endregion

        #region Scholarship Request Actions

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ScholarshipRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The user and request type are set on the server, overwriting any client values, so
            // the grid only shows the current user's requests of this type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            // The Kendo paging, sorting and filter request is turned into the API's paging form,
            // and the paged result is turned back into a DataSourceResult below.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWorkFlowService.GetSearchScholarshipRequest(searchModel);
            var result = response.Response;

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // The client's local time comes from UTC, and both its Gregorian and Hijri forms go
            // into the model factories.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            ApiMasterRequestsModel model;

            // With an id the form opens an existing request for editing; without one it starts a
            // new request.
            if (id != null)
            {
                var response = await _apiWorkFlowService.GetScholarshipRequest(id);
                model = response.Response;
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);
                ViewBag.Year = model.ScholarshipRequest.Year;
            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));

                #region ViewBag

                // A user with no employee code gets the new form without track data and without
                // ViewBag.Year.
                if (!CurrentUser.EmployeeCode.HasValue)
                    return PartialView(model);

                var employeeTrack = new EmployeeTrackRepository(ConnectionString, CurrentLanguage).GetEmployeeTrack(CurrentUser.EmployeeCode.Value, RequestTypeInt, false);
                model.TrackName = employeeTrack.TrackName;
                // A missing TrackId becomes 0.
                model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
                // Unlike clientDateTime, the year here comes from the server clock.
                ViewBag.Year = DateTime.Now.Year;
                #endregion
            }
            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            if (model.MasterRequestCode != null)
            {
                var storedResponse = await _apiWorkFlowService.GetScholarshipRequest(model.MasterRequestCode);
                var stored = storedResponse.Response;
                // Editing is refused if the request is not found, has any approval, has a nonzero
                // MainType, or was created by another user. For example, a request with one
                // approval gets the "can't edit" message even if the current user created it.
                if (stored == null || stored.HaveAnyApproval || stored.MainType != 0 || stored.CreatedBy != CurrentUser.UserCode)
                    return Json(new
                    {
                        success = false,
                        message = Models.WorkFlow.Resources.WFCommonRes.MsgCantEditRequestHaveAction
                    });
            }

            var message = string.Empty;

            var toMailingList = new List<Models.Personal.EmployeeModel>();
            // This is worked out before the API call, so only a new request starts the workflow
            // hub below.
            bool isAdd = model.MasterRequestCode == null;
            model.RequestTypeCode = RequestTypeInt;
            // The navigation object is cleared before sending, so only the model's own fields go
            // to the API.
            model.ScholarshipRequest.ScholarshipTypeCodeNavigation = null;
            WebApiResponse<MasterRequestPostResponseModel> response;
            if (model.MasterRequestCode != null)
            {
                response = await _apiWorkFlowService.EditScholarshipRequest(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWorkFlowService.AddScholarshipRequest(model);
            }

            // On failure the API's own message is sent back and the hub is not started.
            if (!response.IsSucceded)
                return Json(new { success = false, message = response.Message });

            message = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithSendingEmail;

            if (isAdd)
                StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { success = response.IsSucceded, message = message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            var storedResponse = await _apiWorkFlowService.GetScholarshipRequest(id);
            var stored = storedResponse.Response;
            // This applies the same ownership and no-approval check as Save before anything is
            // removed.
            if (stored == null || stored.HaveAnyApproval || stored.MainType != 0 || stored.CreatedBy != CurrentUser.UserCode)
                return Json(new
                {
                    success = false,
                    message = Models.WorkFlow.Resources.WFCommonRes.MsgCantEditRequestHaveAction
                });

            bool status;
            string message;
            // Any exception becomes a GeneralError response and is logged, so the client always
            // gets a JSON answer.
            try
            {
                var response = await _apiWorkFlowService.RemoveScholarshipRequest(id);
                if (response.IsSucceded)
                {
                    status = true;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteFailed;
                }


            }
            catch (Exception ex)
            {
                status = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Scholarship Request Error");
            }

            if (status)
                StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { success = status, message = message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            // Without permission 15110 the action returns the UnAuthorized view instead of JSON.
            if (!CheckAuthorization(15110))
                return View(UnAuthorized);

            bool status = false;
            string message = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            try
            {
                var getrequestByIdresponse = await _apiWorkFlowService.GetScholarshipWithOutSigById(id);
                var model = getrequestByIdresponse.Response;
                var ScholarshipRequest = new ApiMasterRequestsModel();
                // The cancel model holds only the request id, the current user and the client's
                // Gregorian and Hijri time, built by the factory.
                ScholarshipRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));
                var cancelResponse = await _apiWorkFlowService.CancelRequest(ScholarshipRequest);
                // Success and message come straight from the API's cancel response.
                status = cancelResponse.IsSucceded;
                message = cancelResponse.Message;
            }
            catch (Exception ex)
            {
                status = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Cancel Scholarship Request Error");
            }

            if (status)
                StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { success = status, message = message });
        }
        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            // This loads the signature records of request id and renders them in the
            // _RequestSignaturesStatus partial.
            var response = await _apiWorkFlowService.GetMasterRequestsSignatures(id);
            var requestSignatures = response.Response;

            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }
        public async Task<ActionResult> Details(int id)
        {
            var response = await _apiWorkFlowService.GetScholarshipRequestDetails(id);
            var model = response.Response;
            // When MainType is above 0, the scholarship data is read from the parent request and
            // moved onto this model, and the parent navigation is then cleared. A null model is
            // passed to the view as it is.
            if (model != null && model.MainType > 0)
            {
                model.ScholarshipRequest = model.ParentRequestNavigation.ScholarshipRequest;
                model.ParentRequestNavigation = null;
            }
            return PartialView(model);
        }

        #endregion
    }
}
