/*
 * Serves the task-force request screens of the workflow area: a grid search, a details view,
 * create and edit forms, and delete, cancel and direction-lookup actions. Each action relays to
 * the injected workflow API service and converts its wrapped response into a view or a JSON result
 * with Status and Message. The constructor tags the service's integration header with the
 * task-force request type, so every later call from the same instance carries it. Actions that
 * change data then call StartWorkFlowHub with the same request type.
 */
using AutoMapper;
using BLL.Base;
using BLL.ConsolidatedDashboard;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.SSTWebClients;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class TaskForceRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// The request type is fixed for the whole controller; its int form is what goes into
        /// search filters, saved models and the integration header.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.TaskForceRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;

        private readonly IApiWorkFlowService _apiWFService;
        public TaskForceRequestController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // This writes to state held by the injected service rather than by the controller, so
            // every call made through _apiWFService after construction sends this request type.
            _apiWFService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            var branchRepository = new BranchRepository(AppConnectionString, ClientCode, CurrentLanguage);
            // The view reads the branch list from ViewBag.Branchs, so that key must match the
            // view.
            ViewBag.Branchs = branchRepository.GetAll();
            return View();
        }

        public async Task<ActionResult> TaskForceRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The user id and request type are overwritten on the server, whatever the grid posts,
            // so the search always runs for the current user and this request type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFService.GetSearchTaskForceRequest(searchModel);
            // A null payload becomes an empty paging result, so the grid receives an empty data
            // set instead of a null.
            var results = response.Response ?? new PagingResult<TaskForceRequestOutPutGridModel>();
            return Json(ConvertPagingResultToDataSourceResult(results), JsonRequestBehavior.AllowGet);
        }
        public async Task<ActionResult> Details(int id)
        {
            var response = await _apiWFService.GetTaskForceRequestDetails(id);
            var model = response.Response;
            return PartialView(model);
        }
        /// <summary>
        /// With an id, loads the stored request and prepares it for edit; without one, builds a new
        /// request for the current user and employee.
        /// </summary>
        public async Task<ActionResult> Save(int? id)
        {
            var hijriDate = DateTime.UtcNow;
            // The client's local time is derived from UTC, and both it and its Hijri conversion
            // are stamped onto the model.
            var hijriDateTime = GetClientDateTime(hijriDate);
            ApiMasterRequestsModel model;
            if (id != null)
            {
                var response = await _apiWFService.GetTaskForceRequest(id.GetValueOrDefault());
                model = response.Response;
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, hijriDateTime, DateUtilities.ConvertDateToHijri(hijriDateTime), CurrentLanguage);
            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, hijriDateTime, DateUtilities.ConvertDateToHijri(hijriDateTime));
                if (CurrentUser.EmployeeCode.HasValue)
                {
                    // The employee's track is looked up only when the user has an employee code; a
                    // missing track leaves the model's track fields unset.
                    var employeeTrackResponse = await _apiWFService.GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt); ;
                    var employeeTrack = employeeTrackResponse.Response;
                    if (employeeTrack != null)
                    {
                        model.TrackName = CurrentLanguage == Languages.Arabic ? employeeTrack.TrackName : employeeTrack.TrackNameEn;
                        // A null TrackId becomes 0.
                        model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
                    }
                }
            }
            return PartialView(model);
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            var hijriDate = DateTime.UtcNow;
            var hijriDateTime = GetClientDateTime(hijriDate);
            // For an edit, the stored copy is checked before model validation. The edit is refused
            // if the record is gone, has any approval, has a MainType other than 0, or was created
            // by another user.
            if (model.MasterRequestCode != null)
            {
                var storedResponse = await _apiWFService.GetTaskForceRequest(model.MasterRequestCode.GetValueOrDefault());
                var storedRequest = storedResponse.Response;
                if (storedRequest == null || storedRequest.HaveAnyApproval || storedRequest.MainType != 0 || storedRequest.CreatedBy != CurrentUser.UserCode)
                {
                    return Json(new { Status = false, Message = Models.WorkFlow.Resources.WFCommonRes.MsgCantEditRequestHaveAction });
                }
            }
            if (!ModelState.IsValid)
            {
                return Json(new { Status = false, Message = GetModelError() });
            }
            string message = string.Empty;
            // Request type and branch are always set on the server; .Value requires a branch code
            // to be selected, or it throws.
            model.RequestTypeCode = RequestTypeInt;
            model.TaskForceRequestNavigations.CurrentBranchCode = CommonHelper.SelectedBranch.BranchCode.Value;
            WebApiResponse<MasterRequestPostResponseModel> response;
            // A MasterRequestCode chooses between edit and add: for example, 15 edits record 15,
            // and null inserts a new one.
            if (model.MasterRequestCode != null)
                //updating records
                response = await _apiWFService.EditTaskForceRequest(model, model.MasterRequestCode);
            else
                //Inserting the record
                response = await _apiWFService.AddTaskForceRequest(model);


            // On failure the API's own message goes back to the client, and the hub is not
            // notified.
            if (!response.IsSucceded)
                return Json(new { Status = response.IsSucceded, Message = response.Message });

            else
            {
                message = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithSendingEmail;
            }
            StartWorkFlowHub(RequestTypeEnum);
            return Json(new { Status = response.IsSucceded, Message = message });
        }
        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;
            // Exceptions from the remove call are logged and answered with the general error, so
            // the client always receives the Status and Message JSON.
            try
            {
                var response = await _apiWFService.RemoveTaskForceRequest(id);
                if (response.IsSucceded)
                {

                    status = true; message = ValidationMessageRes.DeleteSuccess;

                }
                else
                {
                    status = false; message = ValidationMessageRes.DeleteFailed;

                }

            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete TaskForce Request Error");
            }
            // The hub is notified only when the remove succeeded.
            if (status) StartWorkFlowHub(RequestTypeEnum);

            return Json(new { Status = status, Message = message });
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            // If CancelRequest returns without success and without an exception, the result stays
            // false with an empty message.
            var status = false;
            var message = string.Empty;
            var hijriDate = DateTime.UtcNow;
            var hijriDateTime = GetClientDateTime(hijriDate);
            try
            {
                var getrequestByIdresponse = await _apiWFService.GetTaskForceWithOutSigById(id);
                var model = getrequestByIdresponse.Response;
                var taskForceRequest = new ApiMasterRequestsModel();
                // The cancel payload is a new model that carries only the id, the cancelling user
                // and the client time in both calendars.
                taskForceRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, hijriDateTime, DateUtilities.ConvertDateToHijri(hijriDateTime));
                var response = await _apiWFService.CancelRequest(taskForceRequest);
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
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Cancel TaskForce Request Error");
            }
            // The hub is notified here whatever the outcome of the cancel.
            StartWorkFlowHub(RequestTypeEnum);
            return Json(new { Status = status, Message = message });
        }
        /// <summary>
        /// The direction list is output-cached for CachingTimeInSeconds1Min seconds, so changes to
        /// it can show up late by up to that long.
        /// </summary>
        [OutputCache(Duration = CachingTimeInSeconds1Min)]
        public async Task<JsonResult> GetTaskForceDirection()
        {
            var getrequestByIdresponse = await _apiWFService.GetTaskForceDirections();
            var result = getrequestByIdresponse.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
