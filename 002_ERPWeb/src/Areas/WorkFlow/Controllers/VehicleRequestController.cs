/*
 * Serves the vehicle-request screens of the workflow area for the person making requests. It
 * covers a Kendo grid of the current user's own requests, the details and signature-status
 * partials, a create/edit form, and the delete and cancel actions. Every action goes through the
 * injected IApiWorkFlowService, which the constructor tags with the vehicle request type before
 * any action can run. Write actions answer with JSON objects rather than views and call
 * StartWorkFlowHub for the vehicle request type after they finish. Editing is guarded twice: the
 * GET form loads the stored request, and the POST reloads it and checks who may still change it.
 */
using BLL.Base;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using NodaTime;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class VehicleRequestController : WorkFlowBaseController
    {
        #region Properties

        /// <summary>
        /// RequestTypeInt is the integer form of this constant. It is used for search filters,
        /// integration header data and the saved RequestTypeCode, so every call in this controller
        /// targets the same request type.
        /// </summary>
        private const global::Models.Base.RequestType RequestTypeEnum = global::Models.Base.RequestType.VehicleRequest;
        private const int RequestTypeInt = (int)VehicleRequestController.RequestTypeEnum;

        private readonly IApiWorkFlowService _apiWFService;

        #endregion
        #region Constructors

        public VehicleRequestController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Sets state on the injected service's integration manager, so every later API call
            // from this controller carries the vehicle request type. Doing it in the constructor
            // ensures it happens before any action uses the service.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }
        #endregion
        #region General functions 

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();

        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> VehicleRequest_Read([DataSourceRequest] DataSourceRequest request, global::Models.WorkFlow.RequestSearch searchModel)
        {
            // Overwrites whatever user and type filters the client sent, so the grid only searches
            // the current user's vehicle requests.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            // Turns Kendo's page, size and sort settings into the paging request the API expects;
            // ConvertPagingResultToDataSourceResult below does the reverse mapping.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWFService.GetSearchVehicleRequest(searchModel);
            PagingResult<WfVehiclesRequestGridModel> result = response.Response;

            // A null API result becomes an empty paging result, so the grid gets an empty data set
            // instead of failing on null.
            if (result == null)
            {
                result = new PagingResult<WfVehiclesRequestGridModel>();
            }

            // AllowGet is required because MVC refuses to return JSON to GET requests unless told
            // otherwise.
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);

        }

        public async Task<ActionResult> Details(int id)
        {
            var response = await _apiWFService.GetVehicleRequestDetails(id);
            ApiMasterRequestsModel model = response.Response;
            return PartialView(model);
        }

        public async Task<ActionResult> VehicleRequestSignatures(int id)
        {

            var response = await _apiWFService.GetMasterRequestsSignatures(id);
            List<ApiMasterRequestsSignatureModel> requestSignatures = response.Response;

            return PartialView("_RequestSignaturesStatus", requestSignatures);

        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // The client's local time is derived once from UTC and reused for both the Gregorian
            // stamp and its Hijri conversion, so the two dates agree.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            ApiMasterRequestsModel model;
            if (id != null)
            {

                var response = await _apiWFService.GetVehicleRequest((int)id);
                model = response.Response;
                // Stamps the loaded request with the editing user, the client time, its Hijri form
                // and the current language before the form is shown.
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);

                // A stored null IsFullDay is shown as false, so the form always gets a definite
                // value.
                if (model.VehiclesRequestNavigations.IsFullDay == null)
                    model.VehiclesRequestNavigations.IsFullDay = false;
            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));
                // A user without an employee code gets the blank form with no track, because the
                // track lookup below needs an employee code cast to int.
                if (CurrentUser.EmployeeCode == null)
                    return PartialView(model);
                #region Get Track of Employee

                EmployeeTrackRepository employeeTrackRepo = new EmployeeTrackRepository(ConnectionString, CurrentLanguage);
                // Looks up the employee's approval track for this request type. When no track is
                // found, the model keeps its default track fields.
                EmployeeTrackModel employeeTrack = employeeTrackRepo.GetEmployeeTrack((int)CurrentUser.EmployeeCode, RequestTypeInt);
                if (employeeTrack != null)
                {
                    model.TrackName = employeeTrack.TrackName;
                    // A null TrackId becomes 0 here.
                    model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();

                }
                #endregion
            }
            return PartialView(model);
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            // The edit guard runs on the server as well, so a posted form cannot bypass the checks
            // made when the form was opened.
            if (model.MasterRequestCode != null)
            {
                var existingResponse = await _apiWFService.GetVehicleRequest((int)model.MasterRequestCode);
                var existing = existingResponse?.Response;
                // Rejects the edit if the request no longer exists, already has any approval, is
                // not an original request, or was created by someone else. For example, a request
                // with one approval gets the same refusal message as one owned by another user.
                if (existing == null || ((existing.HaveAnyApproval || existing.MainType != (int)MainRequestType.OriginalRequest) || existing.CreatedBy != CurrentUser.UserCode)) return Json(new { IsSuccess = false, Message = WFCommonRes.MsgCantEditRequestHaveAction });
            }
            string message = string.Empty;
            // The request type is forced on the server, whatever the posted model contains.
            model.RequestTypeCode = RequestTypeInt;
            WebApiResponse<MasterRequestPostResponseModel> response;

            // A posted MasterRequestCode means an edit; without one, a new request is added.
            if (model.MasterRequestCode != null)
            {
                response = await _apiWFService.EditVehicleRequest(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWFService.AddVehicleRequest(model);



            }
            // On failure the API's own message is passed to the client, and no hub notification is
            // sent.
            if (!(response).IsSucceded) return Json(new { IsSuccess = false, Message = response.Message });
            model.MasterRequestCode = response.Response.MasterRequestCode;
            // The success message is fixed; the response's IsSucceded is always true at this
            // point.
            message = ValidationMessageRes.SaveSuccessWithSendingEmail;
            StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { IsSuccess = response.IsSucceded, Message = message });
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;
            // Any exception is logged and reported as a general error instead of escaping the
            // action.
            try
            {
                var response = await _apiWFService.RemoveVehicleRequest(id);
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
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.WorkFlow, "Delete Vehicle Request Error");
            }
            // The workflow hub is only called when the delete succeeded.
            if (status) StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { Status = status, Message = message });
        }
        #endregion
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {

            var status = false;
            var message = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            try
            {
                var IntroductionLetterRequest = new ApiMasterRequestsModel();
                // Builds a cancel model from the request id, the current user and the client time
                // in both calendars.
                IntroductionLetterRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));
                var response = await _apiWFService.CancelRequest(IntroductionLetterRequest);
                // If the API reports failure without throwing, status stays false and message
                // stays empty.
                if (response.IsSucceded)
                {
                    message = Models.WorkFlow.Resources.WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    status = true;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.WorkFlow, "Cancel Vehicle Request Error");
            }
            // Unlike Delete, the hub call here runs whatever the cancel outcome was.
            StartWorkFlowHub((RequestType)RequestTypeInt);
            // The JSON keys here are lowercase status and message, while Save uses IsSuccess and
            // Message, so each client script must read the matching names.
            return Json(new { status, message }, JsonRequestBehavior.AllowGet);

        }
    }
}
