/*
 * Serves the fingerprint-request pages of the workflow area and hands all data work to the
 * injected workflow API service. The constructor tags that service's integration header with the
 * fingerprint request type, so every later call from this controller carries it. The grid read
 * builds a paged search scoped to the current user, and the two Save actions build the form model
 * and then add or edit the request. Delete and Cancel wrap the service call in error handling. Any
 * successful add, delete or cancel then triggers StartWorkFlowHub for this request type.
 */
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Models.AdminComm;
using Models.Base;
using Models.Base.Resources;
using Models.Recruitment;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class FingerPrintRequestApiController : WorkFlowBaseController
    {
        private readonly IApiWorkFlowService _apiWfService;

        private const RequestType RequestTypeEnum = RequestType.FingerPrintRequest;
        /// <summary>
        /// Integer form of the request type, used for the integration header and for the employee
        /// track lookup.
        /// </summary>
        private const int RequestTypeInt = (int)RequestTypeEnum;


        public FingerPrintRequestApiController(IApiWorkFlowService apiWfService)
        {
            _apiWfService = apiWfService;
            // Sets the header on the injected service's integration manager before any action
            // runs, so later service calls from this controller carry the fingerprint request
            // type.
            _apiWfService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);

        }
        // GET: WorkFlow/FingerPrintRequestApi
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {

            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> FingerPrintRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // Overwrites any posted user id with the signed-in user's code.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            // The Srch* values bound from the search form are copied onto the range properties:
            // request-date bounds come from SrchRequestFromDate/ToDate, and creation-date bounds
            // come from SrchFromDate/ToDate.
            searchModel.FromRequestDate = searchModel.SrchRequestFromDate;
            searchModel.ToRequestDate = searchModel.SrchRequestToDate;
            searchModel.FromCreationDate = searchModel.SrchFromDate;
            searchModel.ToCreationDate = searchModel.SrchToDate;

            var response = await _apiWfService.GetSearchFingerPrintRequest(searchModel);

            var result = response.Response;
            // A null response becomes an empty paging result, so the grid always receives a
            // data-source result rather than null.
            if (result is null)
            {
                result = new PagingResult<FingerPrintRequestGridModel>();
            }

            return Json(ConvertPagingResultToDataSourceResult<FingerPrintRequestGridModel>(result), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> Details(long id)
        {
            var response = await _apiWfService.GetFingerPrintRequestDetails(id);

            var fingerPrintRequests = response.Response;


            // Ajax calls get the partial view for a popup, and normal navigation gets the full
            // page. The model passes through unchecked, so it may be null.
            if (Request.IsAjaxRequest())


                return PartialView(fingerPrintRequests);

            return View(fingerPrintRequests);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(long? id, string gridName)
        {
            // Falls back to the standard workflow request grid name. The name is kept in TempData
            // only until the next request reads it.
            if (gridName == null)
            {
                gridName = CommonHelper.GridNameWFRequest;
            }

            TempData["GridName"] = gridName;
            // Day of month on which the transaction period starts. Convert.ToInt32 throws if the
            // configured value is not numeric.
            int startPeriodTransaction = Convert.ToInt32(CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);

            var responseClosingYearandMonth = await _apiWfService.GetClosingYearandMonth();

            var result = responseClosingYearandMonth.Response;
            // Example: with closing month 5 and a start day of 10, the date is day 10 of month 5,
            // and the next step moves it back to day 10 of month 4. With a start day of 1 it stays
            // on the 1st of the closing month. The start day must be valid for the closing month,
            // or the DateTime constructor throws.
            DateTime monthStartDate = new DateTime(result.ClosingYear, result.ClosingMonth, startPeriodTransaction);
            if (startPeriodTransaction > 1)
            {
                monthStartDate = monthStartDate.AddMonths(-1);
            }
            ViewBag.MonthStartDate = monthStartDate;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            // When the period start is still ahead of the client's current time, the action
            // returns a JSON failure tuple instead of a view.
            if (monthStartDate > clientDateTime)
            {
                return Json(new Tuple<bool, string>(false, FingerPrintRequestRes.MsgFingerPrintRequestNotAvailable), JsonRequestBehavior.AllowGet);
            }
            else
            {
                ApiFingerPrintRequestModel fingerPrintRequest = new ApiFingerPrintRequestModel();

                if (id.HasValue)
                {

                    var requestResponse = await _apiWfService.GetFingerPrintRequestDetails(id.Value);

                    var request = requestResponse.Response;
                    fingerPrintRequest = request;
                    // Picks the Arabic or English track name to match the current UI language.
                    fingerPrintRequest.TrackName = CurrentLanguage == Languages.Arabic ? request.TrackCodeNavigation.TrackName : request.TrackCodeNavigation.TrackNameEn;
                    // The form opens read-only once any approval exists, once MainType has left 0,
                    // or when another user created the request.
                    if (request.HaveAnyApproval || request.MainType != 0 || request.RecordAddBy != CurrentUser.UserCode)
                        fingerPrintRequest.CantEdit = true;
                }
                else

                {
                    // Formatting to HH:mm and parsing it back drops seconds and fractions from the
                    // server's local clock.
                    string currentTime = DateTime.Now.ToString("HH:mm");
                    fingerPrintRequest = new ApiFingerPrintRequestModel();
                    fingerPrintRequest.RequestDate = clientDateTime.Date;
                    fingerPrintRequest.MainType = (byte)DepartmentApprovalType.Draft;
                    fingerPrintRequest.RequestDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime, 0);
                    fingerPrintRequest.DepartmentApproval = (byte)DepartmentApproval.Draft;
                    fingerPrintRequest.RecordAddBy = CurrentUser.UserCode;
                    fingerPrintRequest.RecordAddDate = clientDateTime;
                    fingerPrintRequest.AddDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime, 0);
                    // Users without an employee code get EmployeeId 0 and no track lookup.
                    fingerPrintRequest.EmployeeId = CurrentUser.EmployeeCode.GetValueOrDefault();
                    fingerPrintRequest.RequestTime = TimeSpan.Parse(currentTime);
                    if (CurrentUser.EmployeeCode.HasValue)
                    {
                        var employeeTrackResponse = await _apiWfService.GetEmployeeTrack(CurrentUser.EmployeeCode.Value, RequestTypeInt, false);

                        var employeetrack = employeeTrackResponse.Response;
                        fingerPrintRequest.TrackName = CurrentLanguage == Languages.Arabic ? employeetrack.TrackName : employeetrack.TrackNameEn;
                        fingerPrintRequest.TrackCode = employeetrack.TrackId.GetValueOrDefault();
                    }

                }
                // Same Ajax/partial split as Details, applied to both the edit and the new-request
                // paths.
                if (Request.IsAjaxRequest())

                    return PartialView(fingerPrintRequest);

                return View(fingerPrintRequest);
            }
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiFingerPrintRequestModel fingerPrintRequest)
        {
            var success = false;
            string message = string.Empty;
            // Captured before the service call, so the hub notification below can tell an add from
            // an edit.
            var isAdd = !fingerPrintRequest.FingerPrintRequestId.HasValue;
            WebApiResponse<ApiFingerPrintRequestModel> response = new WebApiResponse<ApiFingerPrintRequestModel>();

            // Reads an attachment already placed in the workflow attachment folder and embeds it
            // as base64 in the model sent to the API. If the file is missing, Filebase64 keeps
            // whatever was posted.
            if (!string.IsNullOrEmpty(fingerPrintRequest.FileName))
            {
                var sourceFile = GetWorkFlowSourceFileAttachment(fingerPrintRequest.FileName);
                if (System.IO.File.Exists(sourceFile))
                {
                    var _localStorageManagement = new LocalStorageManagement();
                    var bytes = _localStorageManagement.ReadFile(sourceFile);
                    fingerPrintRequest.Filebase64 = System.Convert.ToBase64String(bytes, 0, bytes.Length);
                }
            }

            // The attachment is read before the model-state check, so invalid posts still perform
            // the file read. The first error text is returned as the failure message.
            if (!ModelState.IsValid)
            {
                return Json(new Tuple<bool, string>(false, GetModelError()));
            }
            if (fingerPrintRequest.FingerPrintRequestId.HasValue)
            {

                // Edit goes through the service using the posted id; a new request has no id and
                // goes to Add.
                response = await _apiWfService.EditFingerPrintRequest(fingerPrintRequest, fingerPrintRequest.FingerPrintRequestId);
                success = response.IsSucceded;
                message = response.Message;

            }
            else
            {
                response = await _apiWfService.AddFingerPrintRequest(fingerPrintRequest);
                success = response.IsSucceded;
                message = response.Message;
            }

            // The non-short-circuit & gives the same result as && for two bools. Only a successful
            // add notifies the hub; edits do not.
            if (success & isAdd)
            {
                StartWorkFlowHub(RequestType.FingerPrintRequest);
            }
            // A non-empty message from the service takes precedence over the generic save-success
            // or save-failed text.
            if (success)
                return Json(new Tuple<bool, string>(true, !string.IsNullOrEmpty(message) ? response.Message : ValidationMessageRes.SaveSuccess));
            return Json(new Tuple<bool, string>(false, !string.IsNullOrEmpty(message) ? response.Message : ValidationMessageRes.SaveFailed));

        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(long id)
        {
            bool status;
            string message;

            // Exceptions are logged with full details and reported to the client only as a general
            // error, so the JSON result always has the same (status, message) shape.
            try
            {
                var response = await _apiWfService.RemoveFingerPrintRequest(id);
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
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Fingerprint Request Error", false);
            }

            // The hub is notified only after a successful removal.
            if (status) StartWorkFlowHub(RequestType.FingerPrintRequest);
            return Json(new Tuple<bool, string>(status, message));
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(long id)
        {
            string message = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            bool status;

            try
            {
                var response = await _apiWfService.CancelFingerPrintRequest(id);
                // Both branches set the same resource message, so the client must rely on the
                // status flag to tell success from failure.
                if (response.IsSucceded)
                {
                    status = true;
                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                }
                else
                {
                    status = false;
                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Cancel Fingerprint Request Error", false);
            }
            // As with Delete, only a successful cancel notifies the workflow hub before the tuple
            // is returned.
            if (status) StartWorkFlowHub(RequestType.FingerPrintRequest);

            return Json(new Tuple<bool, string>(status, message));
        }
    }
}
