/*
 * Serves the change-day-off request screens in the workflow area by forwarding every read and
 * write to the injected workflow API service, then shaping its responses into views or JSON. The
 * constructor stamps this request type into the service's integration header before any action
 * runs, so every call made through that shared service carries it. Grid reads page through the API
 * by converting Kendo's DataSourceRequest into a paging request and turning the paging result back
 * into a DataSourceResult. Save, Delete and Cancel answer with a JSON status and message, and each
 * one notifies the workflow hub for this request type only when it succeeds.
 */
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Models.Base;
using Models.Base.Resources;
using Models.ERP;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SST.Integration.Dto;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPWeb.Helper;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ChangeDayoffRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// The request type is fixed for the whole controller, and its integer form is what the
        /// header and the employee track lookup take.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.ChangeDayOffRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWFService;
        
        public ChangeDayoffRequestController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // The header is set on the service's integration manager once per controller instance,
            // before any action can call the API, so all calls below carry this request type.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData((int)RequestTypeEnum);
        }
              [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            return View();
        }
              public async Task<ActionResult> ChangeDayoffRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The search is always scoped to the signed-in user's code, which replaces any
            // SrchUserId the client posted.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            // A null Response falls back to an empty paging result, so the grid receives an empty
            // page.
            var result = (await _apiWFService.GetSearchChangeDayoffRequest(searchModel)).Response
                             ?? new SSTArchitectureBase.Paging.PagingResult<ChangeDayOffRequestGridModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }
              [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(long? id)
        {
            #region SetAddOrEditDefaultValues
            // One client-local timestamp is taken here and reused for every date field below, so
            // the add and change dates all agree.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            var changeDayoffRequestDto = new ChangeDayoffRequestModel();
            #endregion SetAddOrEditDefaultValues
            // With an id the existing request is loaded for editing; without one a new request is
            // prefilled with defaults.
            if (id.HasValue)
            {
                var changeDayOffResponse = await _apiWFService.GetChangeDayoffRequest(id.Value);
                changeDayoffRequestDto = changeDayOffResponse.Response;
                #region SetEditDefaultValues
                changeDayoffRequestDto.RecordLastChangeBy = CurrentUser.UserCode;
                changeDayoffRequestDto.RecordChangeDate = clientDateTime;
                #endregion SetEditDefaultValues
                // The details record is fetched separately because the track name and the edit
                // permission come from it, not from the edit model.
                var requestResponse = await _apiWFService.ChangeDayoffRequestGetDetails(id.Value);
                var request = requestResponse.Response;
                changeDayoffRequestDto.TrackName = CurrentLanguage == Languages.Arabic ? request.WF_Track.TrackName : request.WF_Track.TrackNameEn;
                // Editing is allowed only when there is no approval yet, the main type is
                // OriginalRequest, and the current user added the request; for example, a request
                // with one approval is read-only even for its author.
                var canEdit = (!request.HaveAnyApproval && request.MainType == (int)MainRequestType.OriginalRequest && request.RecordAddBy == CurrentUser.UserCode);
                if (!canEdit)
                    changeDayoffRequestDto.CantEdit = true;
            }
            else
            {
                #region SetAddDefaultValues
                // For a new request, the request date keeps only the date part, while the add date
                // keeps the full client time and both get a Hijri copy.
                changeDayoffRequestDto.RequestDate = clientDateTime.Date;
                changeDayoffRequestDto.MainType = (int)MainRequestType.OriginalRequest;
                changeDayoffRequestDto.RequestDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                changeDayoffRequestDto.DepartmentApproval = (int)RequestSignatureReply.None;
                changeDayoffRequestDto.RecordAddBy = CurrentUser.UserCode;
                changeDayoffRequestDto.RecordAddDate = clientDateTime;
                changeDayoffRequestDto.AddDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                // A user without an employee code gets EmployeeId 0 and no track, because the
                // track lookup below runs only when a code exists.
                changeDayoffRequestDto.EmployeeId = CurrentUser.EmployeeCode ?? 0;
                if (CurrentUser.EmployeeCode.HasValue)
                {
                    // This looks up the employee's track for this request type; a null TrackId
                    // becomes TrackCode 0, and the name follows the current language.
                    var employeetrackResponse = await _apiWFService.GetEmployeeTrack(CurrentUser.EmployeeCode.Value, RequestTypeInt);
                    ApiTrackModel employeetrack = employeetrackResponse.Response;
                    changeDayoffRequestDto.WF_Track = employeetrack;
                    changeDayoffRequestDto.TrackCode = employeetrack.TrackId ?? 0;
                    changeDayoffRequestDto.TrackName = CurrentLanguage == Languages.Arabic ? employeetrack.TrackName : employeetrack.TrackNameEn;
                }
                #endregion SetAddDefaultValues
            }
            // Ajax callers get the partial view and direct navigation gets the full page, both
            // with the same model.
            if (Request.IsAjaxRequest())
                return PartialView(changeDayoffRequestDto);
            return View(changeDayoffRequestDto);
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ChangeDayoffRequestModel changeDayoffRequest)
        {
            var message = string.Empty;
            // A failed API result returns the API's own message with status false and skips the
            // hub notification.
            var requestResponse = await _apiWFService.AddChangeDayoffRequest(changeDayoffRequest);
            var response = requestResponse.Response;
            if (requestResponse.IsSucceded)
            {
                bool success = requestResponse.IsSucceded;
                message = requestResponse.Message;
            }
            else
                return Json(new { status = false, message = requestResponse.Message });
            // On success the API's message is replaced by the fixed save-with-email text.
            message = ValidationMessageRes.SaveSuccessWithSendingEmail;
            // The hub is notified only after a successful add.
            StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { status = true, message = message });
        }
        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> Delete(long id)
        {
            // status and message start as false and empty, and exactly one branch below always
            // overwrites them.
            var (status, message) = (false, "");
            try
            {
                var response = await _apiWFService.RemoveChangeDayoffRequest(id);
                var result = response.Response;
                // A false result from the API maps to DeleteFailed; an exception maps to
                // GeneralError and is logged with its full text.
                if (result)
                    (status, message) = (true, ValidationMessageRes.DeleteSuccess);
                else
                    (status, message) = (false, ValidationMessageRes.DeleteFailed);
            }
            catch (Exception ex)
            {
                (status, message) = (false, ValidationMessageRes.GeneralError);
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Delete Change Dayoff Request Error");
            }
            // As in Cancel, the hub is started only when status is true, so failed or thrown
            // deletes send no notification.
            if (status)
                StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { status, message });
        }
        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> Cancel(long id)
        {
            var message = string.Empty;
            // status is assigned on every path, since both try branches and the catch each set it
            // before it is read.
            bool status;
            try
            {
                var requestResponse = await _apiWFService.CancelChangeDayOffRequest(id);
                var request = requestResponse.Response;
                // Success is decided by IsSucceded, and each outcome maps to a cancel-specific
                // resource message.
                if (requestResponse.IsSucceded)
                {
                    status = true;
                    message = ChangeDayoffRequestRes.CancelChangeDayoffSuccess;
                }
                else
                {
                    status = false;
                    message = ChangeDayoffRequestRes.CancelChangeDayoffFailed;
                }
            }
            catch (Exception ex)
            {
                (status, message) = (false, ValidationMessageRes.GeneralError);
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Cancel Change Dayoff Request Error");
            }
            if (status)
                StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { status, message });
        }
        public async Task<ActionResult> Details(long id)
        {
            var changeDayOffRequestResponse = await _apiWFService.ChangeDayoffRequestGetDetails(id);
            var changeDayOffRequest = changeDayOffRequestResponse.Response;
            // A missing record returns a JSON error with AllowGet instead of a view, so callers
            // must handle both response shapes.
            if (changeDayOffRequest == null)
                return Json(new { status = false, message = ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
            if (Request.IsAjaxRequest())
                return PartialView(changeDayOffRequest);
            return View(changeDayOffRequest);
        }
        public async Task<ActionResult> ChangeDayoffRequestSignatures(long id)
        {
            var signaturesResponse = await _apiWFService.GetChangeDayOffRequestsSignatures(id);
            var changeDayoffRequest = signaturesResponse.Response;
            // An empty signatures list is treated as an error and returned as JSON rather than
            // rendered.
            if (changeDayoffRequest.Count == 0)
                return Json(new { status = false, message = ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
            if (Request.IsAjaxRequest())
                return PartialView(changeDayoffRequest);
            return View(changeDayoffRequest);
        }
    }
}
