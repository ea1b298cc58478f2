/*
 * Serves the workflow screens for time sheet requests: it lists, creates, edits, deletes, cancels
 * and shows them, and it does this through the injected workflow API service. The constructor sets
 * the service's integration header to the time sheet request type, so every later call carries
 * that type. Edit and delete first read the stored request again. They refuse to go on unless it
 * is still an unapproved original request created by the current user. After a successful add,
 * delete or cancel, the workflow hub is started, and each JSON action answers with a success flag
 * and a localized message.
 */
using BLL.Base;
using BLL.WorkFlow;
using ERPWeb.Helper;
using ERPWeb.Models;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using SST.Integration.Dto;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class TimeSheetRequestController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.TimeSheetRequest;
        /// <summary>
        /// The integer form of the request type, used for the integration header, the search filter
        /// and the saved request's type code.
        /// </summary>
        private const int RequestTypeInt = (int)RequestType.TimeSheetRequest;
        private readonly IApiWorkFlowService _apiWorkFlowService;

        public TimeSheetRequestController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWorkFlowService = apiWorkFlowService;
            // Runs on every construction, so all service calls made through this controller send
            // the time sheet request type in their header.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [SSTAuthorizationActionFilterBefore]//15272
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]//15272
        public async Task<ActionResult> TimeSheetRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The user and type filters are always overwritten on the server, so a client cannot
            // list other users' requests or other request types; the grid's paging and sorting is
            // converted to the API's paging request.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWorkFlowService.GetSearchTimeSheetRequest(searchModel);

            var data = response.Response;
            // A missing result or item list is replaced by an empty paging result, so the grid
            // receives a valid empty data source instead of null.
            if (data == null || data.Items == null)
                data = new SSTArchitectureBase.Paging.PagingResult<TimeSheetRequestDetailOutPutGridModel>() { }; //empty list

            return Json(ConvertPagingResultToDataSourceResult(data), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]//15272
        public async Task<ActionResult> Save(int? id)
        {
            // Server UTC is moved to the client's local time; that time and its Hijri form stamp
            // the model being prepared.
            DateTime clientTime = DateTime.UtcNow;
            clientTime = GetClientDateTime(clientTime);
            ApiMasterRequestsModel model;
            // With an id, the stored request is loaded and prepared for editing; without one, a
            // new request is built for the current user and employee.
            if (id != null)
            {
                var response = await _apiWorkFlowService.GetTimeSheetRequest(id);
                model = response.Response;
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientTime, DateUtilities.ConvertDateToHijri(clientTime), this.CurrentLanguage);
            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientTime, DateUtilities.ConvertDateToHijri(clientTime));
                // A user without an employee code gets no track; otherwise the employee's track
                // for this request type is filled in, and a missing track id becomes 0.
                if (CurrentUser.EmployeeCode != null)
                {
                    EmployeeTrackModel employeeTrack = new EmployeeTrackRepository(ConnectionString, this.CurrentLanguage).GetEmployeeTrack((int)(CurrentUser.EmployeeCode), RequestTypeInt);
                    model.TrackName = employeeTrack.TrackName;
                    model.TrackCode = employeeTrack.TrackId.GetValueOrDefault();
                }
            }

            // When the user has no employee code, the lookups are fetched for employee code 0; the
            // cost center is set from these lookups for both new and edited requests, and the
            // ViewBag lists feed the form's selections.
            var timeSheetReqRelatedData = await _apiWorkFlowService.GetTimeSheetReqRelatedDataForSave(CurrentUser.EmployeeCode.GetValueOrDefault());
            var timeSheetReqRelatedDataResult = timeSheetReqRelatedData.Response;
            model.CostCenter = timeSheetReqRelatedDataResult.CostCenter;
            ViewBag.MonthlyEffectTypes = timeSheetReqRelatedDataResult.MonthlyEffectTypes;
            ViewBag.CalculatedByTypes = timeSheetReqRelatedDataResult.FactorTypes;
            ViewBag.CurrencyTypes = timeSheetReqRelatedDataResult.Curriences;
            ViewBag.CostCenterTypes = timeSheetReqRelatedDataResult.CostCenterTypes;
            ViewBag.BandSalary = timeSheetReqRelatedDataResult.BandSalaries;
            ViewBag.DefaultCurrency = timeSheetReqRelatedDataResult.Curriences;
            return PartialView(model);
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]//15272
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            // The posted model is not taken on trust for an edit: the stored copy is checked, and
            // a missing request, one with any approval, a non-original request, or one created by
            // another user all get the same refusal message.
            if (model.MasterRequestCode != null)
            {
                var storedResponse = await _apiWorkFlowService.GetTimeSheetRequest(model.MasterRequestCode);
                var storedRequest = storedResponse.Response;
                if (storedRequest == null || storedRequest.HaveAnyApproval || storedRequest.MainType != (byte)MainRequestType.OriginalRequest || storedRequest.CreatedBy != CurrentUser.UserCode)
                    return Json(new { success = false, message = WFCommonRes.MsgCantEditRequestHaveAction });
            }

            string message = string.Empty;
            var toMailingList = new List<EmployeeModel>();
            // Recorded before saving, because the hub is started only for new requests.
            var isAdd = model.MasterRequestCode == null;

            model.RequestTypeCode = RequestTypeInt;
            var stagedFiles = new List<string>();

            // Each attachment whose staged file exists on the server is read and sent inline as
            // base64; a name with no file on disk is sent without content and is not tracked for
            // deletion.
            if (model.WfMasterRequestsFiles != null && model.WfMasterRequestsFiles.Any())
            {
                var _localStorageManagement = new LocalStorageManagement();

                /*Attach Files*/
                model.WfMasterRequestsFiles.ForEach(p =>
                {
                    string sourceFile = GetWorkFlowSourceFileAttachment(p.FileName);
                    if (System.IO.File.Exists(sourceFile))
                    {
                        byte[] file = _localStorageManagement.ReadFile(sourceFile);
                        p.Filebase64 = Convert.ToBase64String(file, 0, file.Length);
                        stagedFiles.Add(sourceFile);
                    }
                });
            }
            WebApiResponse<MasterRequestPostResponseModel> response;
            if (model.MasterRequestCode != null)
            {
                response = await _apiWorkFlowService.EditTimeSheetRequest(model, model.MasterRequestCode);
            }
            else
            {
                response = await _apiWorkFlowService.AddTimeSheetRequest(model);
            }

            // When the API rejects the save, the staged files stay on disk, so a retry can still
            // attach them; they are removed only after the save succeeds.
            if (!response.IsSucceded)
                return Json(new { success = false, message = response.Message });
            stagedFiles.ForEach(System.IO.File.Delete);

            message = ValidationMessageRes.SaveSuccessWithSendingEmail;

            // Only an add starts the workflow hub; an edit of an existing request does not.
            if (isAdd)
                StartWorkFlowHub(RequestType.TimeSheetRequest);

            return Json(new { success = response.IsSucceded, message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]//15272
        public async Task<ActionResult> Delete(int id)
        {
            // The same ownership and state guard as the edit path, applied to the stored request
            // before removal.
            var storedResponse = await _apiWorkFlowService.GetTimeSheetRequest(id);
            var storedRequest = storedResponse.Response;
            if (storedRequest == null || storedRequest.HaveAnyApproval || storedRequest.MainType != (byte)MainRequestType.OriginalRequest || storedRequest.CreatedBy != CurrentUser.UserCode)
                return Json(new { success = false, message = WFCommonRes.MsgCantEditRequestHaveAction });

            bool status;
            string message;

            // A failed response and a thrown exception both give a failure result; only the
            // exception is logged, and the hub is started only after a confirmed delete.
            try
            {
                var response = await _apiWorkFlowService.RemoveTimeSheetRequest(id);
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
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete TimeSheet Request Error");
            }
            if (status)
                StartWorkFlowHub(RequestType.TimeSheetRequest);

            return Json(new { success = status, message = message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]//15272
        public async Task<ActionResult> Cancel(int id)
        {
            // Besides the filter attribute, an explicit permission check is made here, and a
            // failure returns the unauthorized view rather than a JSON result.
            if (!CheckAuthorization(15272))
                return View(UnAuthorized);

            bool status = false;
            string message = string.Empty;
            DateTime clientTime = DateTime.UtcNow;
            clientTime = GetClientDateTime(clientTime);

            try
            {
                List<EmployeeModel> toMailingList = new List<EmployeeModel>();

                var TimeSheetRequest = new ApiMasterRequestsModel();

                // The cancel model carries only the id, the current user and the stamped client
                // times; no ownership check is made here, so whether the request may be cancelled
                // is left to the API's answer.
                TimeSheetRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientTime, DateUtilities.ConvertDateToHijri(clientTime)); 

                var cancelResponse = await _apiWorkFlowService.CancelRequest(TimeSheetRequest); 
                toMailingList = cancelResponse.Response;

                if (cancelResponse.IsSucceded)
                {
                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    status = true;
                }
                else
                {
                    status = cancelResponse.IsSucceded;
                    message = ValidationMessageRes.GeneralError;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Cancel TimeSheet Request Error");
            }
            if (status)
                StartWorkFlowHub(RequestType.TimeSheetRequest);

            return Json(new { success = status, message = message });
        }

        /// <summary>
        /// Renders the signature status partial with whatever the API returns for the request id.
        /// </summary>
        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            var response = await _apiWorkFlowService.GetMasterRequestsSignatures(id);
            var requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        public async Task<ActionResult> Details(int id)
        {
            var response = await _apiWorkFlowService.GetTimeSheetRequestDetails(id);

            var model = response.Response;

            // For a request with MainType above zero, the detail lines are taken from its parent
            // request and the parent navigation is cleared before rendering; a null model is
            // passed through unchanged.
            if (model != null && model.MainType > 0)
            {
                model.TimeSheetRequestDetail = model.ParentRequestNavigation.TimeSheetRequestDetail;
                model.ParentRequestNavigation = null;
            }

            return PartialView(model);
        }
    }
}
