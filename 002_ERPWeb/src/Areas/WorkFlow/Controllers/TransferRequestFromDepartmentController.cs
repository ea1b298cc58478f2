/*
 * An MVC controller for the workflow screens where a transfer request is raised from a department.
 * Every action calls the injected API workflow service. That service's integration header is
 * stamped with this request type when the controller is built. Kendo grid reads turn the grid
 * request into a paging request for the service and turn the paged result back into a grid result.
 * Save on GET prepares a new or existing model, and Save on POST re-checks the stored request
 * before adding or editing it. Successful saves and deletes, and every cancel attempt, end by
 * calling StartWorkFlowHub with this request type.
 */
using BLL.Base;
using ERPWeb.Helper;
using Kendo.Mvc;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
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

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class TransferRequestFromDepartmentController : WorkFlowBaseController
    {
        #region Constructor

        /// <summary>
        /// The enum constant and its integer form feed the service header, the search filter, the
        /// model's RequestTypeCode and the hub notification, so all of them name the same request
        /// type.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.TransferRequestFromDepartment;
        private const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWFService;

        public TransferRequestFromDepartmentController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // The header is set once per controller instance, before any action runs, so every
            // later service call from this controller carries this request type.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }
        #endregion
        #region Transfer  request
        // GET: Transfer Request Form Department
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> TransferRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The user and request type are overwritten on the server, so any values posted for
            // these fields are ignored and the grid lists only the current user's requests of this
            // type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFService.GetSearchTransferRequestFromDepartment(searchModel);
            // A null response becomes an empty paging result, so the grid gets an empty data set
            // rather than null.
            var result = response.Response ?? new();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;
            // A supplied id means editing: the stored request is loaded and prepared with the
            // current user and the client time, in both Gregorian and Hijri form. Without an id, a
            // fresh model is built from the factory.
            if (id != null)
            {
                var response = await _apiWFService.GetTransferRequestFromDepartment(id.GetValueOrDefault());
                model = response.Response;
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);
            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime));

                // Employee track data and the request type are filled in only when the user has an
                // employee code. A user without one gets the bare factory model.
                if (CurrentUser.EmployeeCode.HasValue)
                {
                    var responseRequestDataEmpInfoAndTrack = await _apiWFService.GetRequestDataEmpInfoAndTrack((int)CurrentUser.EmployeeCode, RequestTypeInt);
                    var requestDataEmpInfoAndTrack = responseRequestDataEmpInfoAndTrack.Response;
                    model.TransferRequestNavigations = requestDataEmpInfoAndTrack.TransferRequestNavigations;
                    // Arabic uses TrackName; every other language falls back to TrackNameEn.
                    model.TrackName = CurrentLanguage == Languages.Arabic ? requestDataEmpInfoAndTrack.TrackCodeNavigation.TrackName : requestDataEmpInfoAndTrack.TrackCodeNavigation.TrackNameEn;
                    model.TrackCode = requestDataEmpInfoAndTrack.TrackCodeNavigation.TrackId;
                    model.RequestTypeCode = RequestTypeInt;
                }
            }
            return PartialView(model);
        }
        public async Task<ActionResult> GridPositionCondition_Read([DataSourceRequest] DataSourceRequest request, string positionCode, int? masterRequestCode)
        {
            // When no position is chosen, the action returns a JSON null instead of a grid result.
            if (string.IsNullOrEmpty(positionCode))
                return Json(null, JsonRequestBehavior.AllowGet);
            var response = await _apiWFService.GetPositionConditionRead(positionCode, masterRequestCode);
            var result = response.Response ?? new List<MasterRequestsConditionModel>();
            // Kendo's ToDataSourceResult pages, sorts and filters the returned conditions in
            // memory, using the grid's request.
            return Json((result).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            string message = string.Empty;
            // The request type is forced before any check, so a posted value for it never reaches
            // the service.
            model.RequestTypeCode = RequestTypeInt;
            if (!CommonHelper.CheckAuthorization((int)ScreenCode.AddTransferRequestFromDepartment))
                return View(UnAuthorized);

            // For an edit, the stored copy is fetched again instead of trusting the posted model.
            // The edit is refused if the request is missing, has any approval, has a MainType
            // other than 0, or was created by another user. This runs before model validation.
            if (model.MasterRequestCode != null)
            {
                var existingResponse = await _apiWFService.GetTransferRequestFromDepartment(model.MasterRequestCode.GetValueOrDefault());
                var existing = existingResponse?.Response;
                if (existing == null || existing.HaveAnyApproval || existing.MainType != 0 || existing.CreatedBy != CurrentUser.UserCode)
                {
                    return Json(new ApiResponse(false, WFCommonRes.MsgCantEditRequestHaveAction));
                }
            }

            if (!ModelState.IsValid)
                return Json(new ApiResponse(false, GetModelError()));
            WebApiResponse<MasterRequestPostResponseModel> response = null;
            // A null MasterRequestCode means add; any other value edits the request with that
            // code.
            if (model.MasterRequestCode != null)
            {
                response = await _apiWFService.EditTransferRequestFromDepartment(model, model.MasterRequestCode);

            }
            else
            {
                response = await _apiWFService.AddTransferRequestFromDepartment(model);
            }

            // On failure the service's own message is returned and no hub notification is sent.
            if (!response.IsSucceded)
                return Json(new ApiResponse(response.IsSucceded, response.Message));

            message = ValidationMessageRes.SaveSuccessWithSendingEmail;
            StartWorkFlowHub(RequestTypeEnum);

            return Json(new ApiResponse(response.IsSucceded, message));

        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            // Deleting checks its own screen code, which is separate from the one used by Save.
            if (!CheckAuthorization((int)ScreenCode.DelTransferRequestFromDepartment))
                return View(UnAuthorized);
            bool status;
            string message;
            // Service exceptions are logged and turned into a general-error response instead of
            // propagating to the caller.
            try
            {
                var response = await _apiWFService.RemoveTransferRequestFromDepartment(id);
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
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Transfer Request Error");
            }
            // The hub is notified only after a successful delete.
            if (status == true)
                StartWorkFlowHub(RequestTypeEnum);
            return Json(new ApiResponse(status, message));
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            // status starts false and message starts empty, so a cancel that fails without
            // throwing returns false with an empty message.
            bool status = false;
            string message = string.Empty;
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {
                ApiMasterRequestsModel apiMasterRequestsModel = new ApiMasterRequestsModel();
                // The cancel model carries only the request id, the user and the client time in
                // Gregorian and Hijri form.
                apiMasterRequestsModel.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime,
                    DateUtilities.ConvertDateToHijri(clientDateTime));

                var response = await _apiWFService.CancelRequest(apiMasterRequestsModel);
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
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Cancel Transfer Request From Department Error");
            }
            // The hub is notified after every cancel attempt, whether it succeeded, failed or
            // threw.
            StartWorkFlowHub(RequestTypeEnum);
            return Json(new ApiResponse(status, message), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> TransferRequestSignatures(int id)
        {
            var transferSignatures = await _apiWFService.GetMasterRequestsSignatures(id);
            // The signatures payload is passed to the partial view as returned, with no success
            // check.
            return PartialView(transferSignatures.Response);
        }

        public async Task<ActionResult> Details(int id)
        {
            var getTransferRequestFromDepartmentDetails = await _apiWFService.GetTransferRequestFromDepartmentDetails(id);

            ApiMasterRequestsModel model = getTransferRequestFromDepartmentDetails.Response;
            return PartialView(model);
        }
        public async Task<ActionResult> GetRequestConditionById_Read([DataSourceRequest] DataSourceRequest request, int masterRequestCode)
        {
            var transferRequestCondition = await _apiWFService.GetRequestsConditionById(masterRequestCode);
            // The saved request's conditions are paged, sorted and filtered in memory against the
            // grid request.
            return Json(transferRequestCondition.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetTransferReasons()
        {

            var response = await _apiWFService.GetTransferReasons();
            // A failed call returns JSON null rather than an empty list, so the caller must handle
            // null.
            return Json(response.IsSucceded ? response.Response : null, JsonRequestBehavior.AllowGet);
        }
        #endregion

    }
}
