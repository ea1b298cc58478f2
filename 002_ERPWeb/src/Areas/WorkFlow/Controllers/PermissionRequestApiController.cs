/*
 * Runs the time-permission request screens of the workflow area: listing, viewing, creating, bulk
 * creating, editing, deleting and cancelling requests, plus their reports. Every read and write
 * goes through the injected IApiWorkFlowService, whose integration manager gets its header data
 * once in the constructor. A few lookups are read straight from repositories built on
 * ConnectionString. GET actions fill a model and ViewBag lists (months, tracks, lookups) for
 * views, and POST actions send the model to the service and reply with a JSON status/message pair.
 * Successful adds, deletes and cancels call StartWorkFlowHub so connected clients learn of the
 * change, and GetPermissionFilter builds a SQL WHERE clause as text for the report views.
 */
using AutoMapper;
using BLL.Base;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.WorkFlow;
using Newtonsoft.Json;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using SSTArchitectureBase.Paging;
using BLL.Personal;
using Microsoft.AspNet.SignalR;
using Models.Common;
using ERPWeb.Hubs;
using System.Data.SqlClient;
using Models.PMS;
using System.Data;
using SST.Integration;
using SST.Integration.Dto;
using SSTWebClients;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class PermissionRequestApiController : WorkFlowBaseController
    {
        /// <summary>
        /// Fixes the request type this controller serves; RequestTypeInt is the same value as an
        /// int, passed to the service when it looks up the print template.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.TimePermissionsRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWFService;
        public PermissionRequestApiController(IApiWorkFlowService apiWFService)
        {
            // The header data is set on the service's shared integration manager, so every later
            // service call from this controller carries it; it must be set before any action runs.
            _apiWFService = apiWFService;
            _apiWFService._integrationManager.HeaderData =
            HeaderData.CreateHeaderData(2);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {

            #region RequestTypePrint

            // A null service response ends the action early with the failure view; otherwise the
            // print settings for this request type go to ViewBag.RequestTypeRepoPrint.
            var response = await _apiWFService.GetRequestTypePrint(RequestTypeInt);
            if (response == null) return View(ApiResponseFailure);
            var result = response.Response;
            ViewBag.RequestTypeRepoPrint = result;

            #endregion

            // Unlike the print lookup above, this response is used without a null check, so a
            // missing Response makes ToList throw.
            var responsePermissionsType = await _apiWFService.GetPermissionsTypesIsShowInVacations();
            var permissionsTypes = responsePermissionsType.Response.ToList();

            ViewBag.PermissionsTypes = permissionsTypes;

            return View();
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> PermissionRequest_Read([DataSourceRequest]DataSourceRequest request
            , RequestSearch searchModel)
        {
            // The search is always scoped to the signed-in user, whatever user id the client sent.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            #region date
            // The grid's SrchFromDate/SrchToDate pair means the creation date, so it is copied to
            // the creation-date fields first; only after that are the same fields overwritten with
            // the request-date range, and reversing these two steps would lose the creation dates.
            searchModel.FromCreationDate = searchModel.SrchFromDate;
            searchModel.ToCreationDate = searchModel.SrchToDate;

            //From
            searchModel.SrchFromDate = searchModel.SrchRequestFromDate;
            searchModel.SrchToDate = searchModel.SrchRequestToDate;
            #endregion
            var response =
            await _apiWFService.GetSearchPermissionRequest(searchModel);
            // When the service returns no result, an empty paging result is sent so the grid shows
            // no rows instead of failing.
            var result = response.Response ?? new PagingResult<PermissionRequestGridModel>();

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);

        }
        /// <summary>
        /// Loads one request together with the employee it belongs to; AJAX callers get a partial
        /// view for a popup and other callers get the full page.
        /// </summary>
        public async Task<ActionResult> Details(long id)
        {
            var response =
            await _apiWFService.GetPermissionRequestDetailWithEmpInfo(id);
            var permissionRequest = response.Response.PermissionRequestNavigation;
            ViewBag.EmployeeModel = response.Response.EmployeeInfoNavigation;
            if (Request.IsAjaxRequest())
            {
                return PartialView(permissionRequest);
            }

            return View(permissionRequest);
        }
        /// <summary>
        /// Shows the approval signatures of one request, with the same AJAX/partial versus full
        /// view choice as Details.
        /// </summary>
        public async Task<ActionResult> PermissionRequestSignatures(long id)
        {

            var response = await _apiWFService.GetPermissionRequestSignatures(id);
            var permissionRequest = response.Response;

            if (Request.IsAjaxRequest())
            {
                return PartialView(permissionRequest);
            }

            return View(permissionRequest);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(long? id , bool addEmployees =false, byte? permissionTypeCode = null, bool isFromVacation = false)
        {
            // The client's local time, not UTC, is stamped into the change or add fields and used
            // for the default permission date.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiPermissionRequestModel permissionRequest;
            if (id.HasValue)
            {
                var response = await _apiWFService.GetPermissionRequestDetails(id.GetValueOrDefault());

                permissionRequest = response.Response;
                permissionRequest.LastChangeBy = CurrentUser.UserCode;
                permissionRequest.ChangeDate = clientDateTime;

                // Editing is locked when the request already has any approval, when MainType is
                // not 0, or when someone other than the current user added it; for example, a
                // request with no approvals and MainType 0 but added by another user still gets
                // CantEdit.
                if (!(!permissionRequest.HaveAnyApproval 
                    && permissionRequest.MainType == 0)
                    || permissionRequest.AddBy != CurrentUser.UserCode)
                {
                    permissionRequest.CantEdit = true;
                }
            }
            else
            {
                permissionRequest = new ApiPermissionRequestModel()
                {
                    PermissionsDate = clientDateTime.Date,
                    PermissionsDateHijri = ERPWeb.Helper.DateUtilities.ConvertDateToHijri(clientDateTime, 0),
                    MainType = 0,
                    DepartmentApproval = 0,
                    HRApproval = 0,
                    AddBy = CurrentUser.UserCode,
                    AddDate = clientDateTime,
                    AddDateHijri= ERPWeb.Helper.DateUtilities.ConvertDateToHijri(clientDateTime, 0),
                    EmployeeId = CurrentUser.EmployeeCode.GetValueOrDefault()
                };
                // Users with no employee code keep an empty track; otherwise the employee's track
                // for this request type fills TrackCode, and TrackName follows the UI language.
                if (CurrentUser.EmployeeCode != null)
                {
                    var employeeTrackResponse =
                     await _apiWFService.GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(),
                        (int)RequestType.TimePermissionsRequest);
                    var employeetrack = employeeTrackResponse.Response;
                    permissionRequest.TrackName = (CurrentLanguage == Languages.Arabic ?
                        employeetrack.TrackName : employeetrack.TrackNameEn);
                    permissionRequest.TrackCode = employeetrack.TrackId.GetValueOrDefault();
                }
                // A permission type passed from the caller preselects TimePermissionCode on the
                // new request only.
                if (permissionTypeCode != null)
                {
                    permissionRequest.TimePermissionCode = permissionTypeCode.GetValueOrDefault();
                }
                ViewBag.IsFromVacation = isFromVacation;
            }

            #region Years

            // The closing year and month decide which payroll months the form may offer, so months
            // that are already closed cannot be picked.
            var responseClosingYearandMonth = await _apiWFService.GetClosingYearandMonth();

            var result = responseClosingYearandMonth.Response;

            int closingYear = result.ClosingYear;
            int closingMonth = result.ClosingMonth;

            if (id.HasValue)
            {
                // For an existing request a Period above 0 offers that month and the later ones;
                // with Period 0 it offers the months after the closing month, or all twelve when
                // the closing month is 12.
                byte minMonth = permissionRequest.Period;

                if (minMonth > 0)
                    ViewBag.Months = CommonHelper.GetMonths().Where(p => p.LookupCode >= (byte)minMonth);
                else
                    ViewBag.Months = (closingMonth != 12) ? CommonHelper.GetMonths().Where(p => p.LookupCode > closingMonth) : CommonHelper.GetMonths();
            }
            else
            {
                DateTime currentDateTime = DateTime.UtcNow;
                // Builds a date in the closing year with today's month and day, clamping the day
                // to that month's length; for example, the 29th of month 2 in a non-leap closing
                // year becomes the 28th, which keeps the constructor from throwing.
                DateTime closingDate = new DateTime(closingYear, currentDateTime.Month, Math.Min(currentDateTime.Day, DateTime.DaysInMonth(closingYear, currentDateTime.Month)));
                string dateHijri = ERPWeb.Helper.DateUtilities.ConvertDateToHijri(closingDate, 0);
                // The Hijri year is read from the first four characters of the converted date
                // string, so this depends on ConvertDateToHijri putting a four-digit year first.
                int yearHijri = Convert.ToInt32(dateHijri.Substring(0, 4));

                // When the closing month is 12 the whole year is closed, so the request moves to
                // the next year with all months offered; for example, closing year 2023 with month
                // 12 gives PYear 2024, and with month 5 it gives PYear 2023 with months 5 to 12
                // offered, since this branch uses >=.
                if (closingMonth == 12)
                {
                    permissionRequest.PYear = !ERPWeb.Helper.AppBranchProperties.IsHijri ? Convert.ToInt16(closingYear + 1) : Convert.ToInt16(yearHijri + 1); ;
                    ViewBag.Months = CommonHelper.GetMonths();
                }
                else
                {
                    permissionRequest.PYear = !ERPWeb.Helper.AppBranchProperties.IsHijri ? Convert.ToInt16(closingYear) : Convert.ToInt16(yearHijri); ;
                    ViewBag.Months = CommonHelper.GetMonths().Where(p => p.LookupCode >= closingMonth);
                }
            }

            #endregion

            if (addEmployees)
                return PartialView("AddPermissionEmployees", permissionRequest);
            else
                return PartialView(permissionRequest);
        }
        /// <summary>
        /// Prepares the form that creates several permission requests in one submission; it fills
        /// the add fields and track like Save, then loads the permission types, statuses, years and
        /// mission places from repositories.
        /// </summary>
        public async Task<ActionResult> SaveMultipleRequest()
        {
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);

            ApiPermissionMultiRequestModel permissionRequest = new ApiPermissionMultiRequestModel()
            {
                AddBy = CurrentUser.UserCode,
                AddDate = clientDateTime,
                AddDateHijri = ERPWeb.Helper.DateUtilities.ConvertDateToHijri(clientDateTime, 0),
                EmployeeId = CurrentUser.EmployeeCode.GetValueOrDefault()
            };
            if (CurrentUser.EmployeeCode != null)
            {
                var employeeTrackResponse = await _apiWFService.GetEmployeeTrack(CurrentUser.EmployeeCode.Value, (int)RequestType.TimePermissionsRequest);
                var employeeTrack = employeeTrackResponse.Response;
                permissionRequest.TrackName = (CurrentLanguage == Languages.Arabic ? employeeTrack.TrackName : employeeTrack.TrackNameEn);
                permissionRequest.TrackCode = employeeTrack.TrackId.GetValueOrDefault();

            }
            var repository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            var missionPlaceRepository = new MissionPlaceRepository(ConnectionString, CurrentLanguage);
            ViewBag.permissionTypes = repository.GetPermissionTypes(false);
            ViewBag.PermissionStatuses = repository.GetPermissionStatuses();
            ViewBag.Years = CommonHelper.GetYears();
            // Mission places are looked up by the current employee code, and 0 is passed when the
            // user has no employee code.
            ViewBag.MissionPlace = missionPlaceRepository.GetMissionPlaceByLevel(CurrentUser.EmployeeCode.GetValueOrDefault());

            #region Years

            var responseClosingYearAndMonth = await _apiWFService.GetClosingYearandMonth();

            var result = responseClosingYearAndMonth.Response;

            int closingYear = result.ClosingYear;
            int closingMonth = result.ClosingMonth;

            DateTime currentDateTime = DateTime.UtcNow;

            DateTime closingDate = new DateTime(closingYear, currentDateTime.Month, Math.Min(currentDateTime.Day, DateTime.DaysInMonth(closingYear, currentDateTime.Month)));
            string dateHijri = ERPWeb.Helper.DateUtilities.ConvertDateToHijri(closingDate, 0);
            int yearHijri = Convert.ToInt32(dateHijri.Substring(0, 4));

            // Same year rule as Save: one year past the closing year (Gregorian or Hijri, per
            // AppBranchProperties.IsHijri) when the closing month is 12, otherwise the closing
            // year itself; here the month list starts after the closing month, not at it.
            permissionRequest.PYear = !ERPWeb.Helper.AppBranchProperties.IsHijri ? (short)(closingMonth == 12 ? closingYear + 1 : closingYear) : (short)(closingMonth == 12 ? yearHijri + 1 : yearHijri);


            ViewBag.Months = (closingMonth != 12) ? CommonHelper.GetMonths().Where(p => p.LookupCode > closingMonth) : CommonHelper.GetMonths();
            ViewBag.PYear = permissionRequest.PYear;
            // Period defaults to the current UTC month, not the client's local month.
            ViewBag.Period = currentDateTime.Month;

            #endregion
            return PartialView(permissionRequest);
        }

        [HttpPost]
        public async Task<ActionResult> SaveMultiRequest(ApiPermissionMultiRequestModel permissionRequest)
        {
            // A submission is an add when it has no id; only adds trigger the workflow hub on
            // success.
            var isAdd = !permissionRequest.PermissionRequestId.HasValue;
            var success = false;
            var message = string.Empty;
            try
            {
                List<ApiPermissionRequestModel> permissionRequestListModel = new List<ApiPermissionRequestModel>();

                // The attachment is read once and its base64 text is copied into every row below;
                // GetAttachmentSourceFile returns null for paths outside the attachment folder,
                // File.Exists then returns false, and the file is skipped.
                if (!string.IsNullOrEmpty(permissionRequest.AttachementFilePath))
                {
                    string sourceFile = GetAttachmentSourceFile(permissionRequest.AttachementFilePath);
                    if (System.IO.File.Exists(sourceFile))
                    {
                        LocalStorageManagement localStorageManagement = new LocalStorageManagement();
                        byte[] bytes = localStorageManagement.ReadFile(sourceFile);
                        permissionRequest.Filebase64 = Convert.ToBase64String(bytes);
                    }
                }

                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                foreach (var permissionRequestDetails in permissionRequest.ApiPermissionRequestDetails)
                {
                    // Each row starts with no approvals and MainType 0 and takes its employee,
                    // track and attachment from the parent form; a MissionPlaceCode of 0 is stored
                    // as null, meaning no mission place.
                    ApiPermissionRequestModel permissionRequestModel = new ApiPermissionRequestModel()
                    {
                        EmployeeId = permissionRequest.EmployeeId,

                        MainType = 0,
                        DepartmentApproval = 0,
                        HRApproval = 0,
                        AddBy = CurrentUser.UserCode,
                        AddDate = clientDateTime,
                        AddDateHijri = ERPWeb.Helper.DateUtilities.ConvertDateToHijri(clientDateTime, 0),
                        TrackCode = permissionRequest.TrackCode,
                        IsFromMobile = false,
                        IsNextDay = permissionRequestDetails.IsNextDay,
                        MissionPlaceCode = permissionRequestDetails.MissionPlaceCode == 0 ? null : permissionRequestDetails.MissionPlaceCode,
                        Period = permissionRequestDetails.Period,
                        PermissionsDate = permissionRequestDetails.PermissionsDate,
                        PermissionsDateHijri = permissionRequestDetails.PermissionsDateHijri,
                        PYear = permissionRequestDetails.PYear,
                        TimePermissionCode = permissionRequestDetails.TimePermissionCode,
                        ComeLateOrOutEarly = permissionRequestDetails.ComeLateOrOutEarly,
                        TimeFrom = permissionRequestDetails.TimeFrom,
                        TimeTo = permissionRequestDetails.TimeTo,
                        TotalMinutes = permissionRequestDetails.TotalMinutes,
                        Reason = permissionRequestDetails.Reason,
                        AttachementFilePath = permissionRequest.AttachementFilePath,
                        Filebase64 = permissionRequest.Filebase64
                    };
                    permissionRequestListModel.Add(permissionRequestModel);      
                }
               
                var response = await _apiWFService.AddListPermissionRequest(permissionRequestListModel);
                if (response.IsSucceded)
                {
                    success = true;
                    // The service's own message wins when present; the resource text is only a
                    // fallback for an empty message.
                    message = string.IsNullOrEmpty(response.Message) ? ValidationMessageRes.SaveSuccess : response.Message;
                }
                else
                {
                    success = false;
                    message = string.IsNullOrEmpty(response.Message) ? ValidationMessageRes.SaveFailed : response.Message;
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the action with the general error text, and the hub is not
                // notified.
                return Json(new { status = false, message = ValidationMessageRes.GeneralError });
            }
            if (success && isAdd)
            {
                StartWorkFlowHub(RequestType.TimePermissionsRequest);
            }
            return Json(new { status = success, message = message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiPermissionRequestModel permissionRequest)
        {
            string message = "";
            var isAdd = !permissionRequest.PermissionRequestId.HasValue;
            var employeeCodeLst = new List<int>();
            var success = false;
            var anyFailed = false;
            var isForomListEmp = false;

            if (!string.IsNullOrEmpty(permissionRequest.EmployeeCodes))
            {
                isForomListEmp = true;
                // Each entry must parse as an int; a non-numeric entry makes int.Parse throw here,
                // before the try block below, so the JSON error reply does not cover it.
                employeeCodeLst = permissionRequest.EmployeeCodes.Split(',').Select(int.Parse).ToList();
            }
            else
            {
                employeeCodeLst.Add(permissionRequest.EmployeeId);
            }

            try
            {
                #region CheckEmployee that send to employee request and  have no track

                // All listed employees are checked for a track before anything is saved, so one
                // employee without a track stops the whole batch with a message naming that
                // employee code and nothing is written.
                if (isForomListEmp && isAdd)
                {
                    foreach (var employeeCode in employeeCodeLst)
                    {
                        permissionRequest.EmployeeId = employeeCode;
                        var trackResponse =
                            await _apiWFService.GetOtherEmployeeTrackFromOtherEmp(employeeCode, (int)RequestType.TimePermissionsRequest
                            , permissionRequest.TimePermissionCode);
                        var track = trackResponse.Response;
                        var empTrackModel = track.EmployeeTrackDto;
                        permissionRequest.TrackCode = empTrackModel.TrackId.GetValueOrDefault();

                        if (permissionRequest.TrackCode == 0)
                        {
                            return Json(new { status = false, message = string.Format
                                (Models.WorkFlow.Resources.PermissionRequestRes.MsgEmployeeDontHavetrack, employeeCode) });
                        }
                    }
                }

                #endregion

                // The same permissionRequest object is reused for every employee, so its fields
                // are changed per employee before each call.
                foreach (var employeeCode in employeeCodeLst)
                {
                  
                    List<EmployeeModel> toMailingList = new List<EmployeeModel>();

                    if (isForomListEmp && isAdd)
                    {
                        // Clearing the id makes each employee's save a new add; without it the id
                        // from an earlier add could be carried into the next iteration.
                        permissionRequest.PermissionRequestId = null;
                        permissionRequest.EmployeeId = employeeCode;
                        var employeeTrackResponse =
                            await _apiWFService.GetOtherEmployeeTrackFromOtherEmp(employeeCode, (int)RequestType.TimePermissionsRequest
                            , permissionRequest.TimePermissionCode);
                        // The track is fetched again per employee because the check loop above
                        // stops at the first failure and leaves only the last employee's track on
                        // the model.
                        permissionRequest.TrackCode = employeeTrackResponse.Response.EmployeeTrackDto.TrackId.GetValueOrDefault();
                    }
                    // The attachment is read again for each employee and stored as base64 on the
                    // shared model before the call.
                    if (!string.IsNullOrEmpty(permissionRequest.AttachementFilePath))
                    {
                        var sourceFile = GetAttachmentSourceFile(permissionRequest.AttachementFilePath);
                        if (System.IO.File.Exists(sourceFile))
                        {
                            LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                            byte[] bytes = _localStorageManagement.ReadFile(sourceFile);

                            permissionRequest.Filebase64 = System.Convert.ToBase64String(bytes, 0, bytes.Length);
                        }
                    }

                    var response = new WebApiResponse<ApiPermissionRequestModel>();
                    // Adds and edits both use the shared model; an edit always has a single
                    // employee, because isAdd is false and the list then holds only EmployeeId,
                    // unless EmployeeCodes was sent.
                    if (isAdd)
                    {
                        response =
                            await _apiWFService.AddPermissionRequest(permissionRequest);
                    }
                    else
                    {
                        response =
                            await _apiWFService.EditPermissionRequest(permissionRequest,
                                permissionRequest.PermissionRequestId);
                    }


                    // Once any employee fails, later successes no longer change status or message;
                    // for example, with three employees where the second fails, the reply is false
                    // with the second employee's message.
                    if (response.IsSucceded)
                    {
                        if (!anyFailed)
                        {
                            success = true;
                            message = string.IsNullOrEmpty(response.Message) ? ValidationMessageRes.SaveSuccess : response.Message;
                        }
                    }
                    else
                    {
                        anyFailed = true;
                        success = false;
                        message = string.IsNullOrEmpty(response.Message) ? ValidationMessageRes.SaveFailed : response.Message;
                    }
                }
            }
            catch (Exception ex)
            {
                return Json(new { status = false, message = ValidationMessageRes.GeneralError });
            }
            // The hub is notified only when every save succeeded and the call was an add, so edits
            // and partial failures send no notice.
            if (success && isAdd)
            {
                StartWorkFlowHub(RequestType.TimePermissionsRequest);
            }
            return Json(new { status = success, message = message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(long id)
        {
            var status = false;
            var message = "";
            try
            {
                var response = await _apiWFService.RemovePermissionRequest(id);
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
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Delete Permission Request Error");
            }
            // Deletion is announced to the workflow hub only after the service confirms it.
            if (status)
                StartWorkFlowHub(RequestType.TimePermissionsRequest);

            return Json(new { status = status, message = message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(long id)
        {
            var message = string.Empty;
            #region getLocalImte
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            #endregion
            List<int> userIdz = new List<int>();

            bool status;

            try
            {
                var response = await _apiWFService.CancelPermissionRequest(id);
                status = response.IsSucceded;
                if (!status)
                    message = response.Message;
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Cancel Permission Request Error");
            }
            if (status)
                StartWorkFlowHub(RequestType.TimePermissionsRequest);
            // Both replies allow GET so the same endpoint also answers GET callers.
            if (status)
                return Json(new
                {
                    status = status,
                    message =
                              string.IsNullOrEmpty(message) ? Models.WorkFlow.Resources.PermissionRequestRes.CancelPermissionSuccess : message
                }, JsonRequestBehavior.AllowGet);
            return Json(new
            {
                status = status,
                message =
                           string.IsNullOrEmpty(message) ? Models.WorkFlow.Resources.PermissionRequestRes.CancelPermissionFailed : message
            }, JsonRequestBehavior.AllowGet);

        }
        /// <summary>
        /// Opens the report for a single request; when the WFDisplayReportByFilter config value is
        /// true, the report is driven by a WHERE filter on this request id instead of the id and
        /// type in ViewBag.
        /// </summary>
        public ActionResult PermissionRequestReportDetails(long id, int permissionTypeId)
        {
            ViewBag.PermissionRequestId = id;
            ViewBag.PermissionTypeId = permissionTypeId;
            // Convert.ToBoolean accepts only true or false text here; any other config value
            // throws.
            var reportFilter = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFDisplayReportByFilter").ConfigValue);
            if (reportFilter)
            {
                ViewBag.Filter = string.Format("where [WF_PermissionRequest].PermissionRequestId={0}", id);
                return PartialView("ReportForRowByFilter");
            }

            if (Request.IsAjaxRequest())
                return PartialView("Report");

            return View("Report");
        }
        /// <summary>
        /// Opens the filtered list report, passing the SQL filter from GetPermissionFilter to the
        /// view through ViewBag.Filter.
        /// </summary>
        public ActionResult PermissionReport(RequestSearch searchModel)
        {
            StringBuilder Filter = GetPermissionFilter(searchModel);
            ViewBag.Filter = Filter;

            if (Request.IsAjaxRequest())
            {
                return PartialView("PermissionRequestReport", searchModel);
            }

            return View("PermissionRequestReport", searchModel);
        }
        /// <summary>
        /// Builds the report's SQL WHERE clause as text, one condition per line; each filled search
        /// field adds an AND condition, and empty fields add none.
        /// </summary>
        public StringBuilder GetPermissionFilter(RequestSearch searchModel)
        {
            StringBuilder FilterReport = new StringBuilder();
            // Starting with 1=1 lets every later condition begin with AND, whichever ones are
            // present.
            FilterReport.AppendLine("where 1=1");

            // Always limits the rows to the user's own employee code from SecurityUser or to
            // employees linked to the user in SecurityUserEmployee; the two parts are joined by OR
            // inside one set of parentheses so they do not mix with the later ANDs.
            FilterReport.AppendLine(string.Format("and( [WF_PermissionRequest].EmployeeId  in (select EmployeeCode from SecurityUser where SecurityUserCode ={0})"
            , CurrentUser.UserCode) + string.Format("or [WF_PermissionRequest].EmployeeId in(select EmployeeCode from SecurityUserEmployee where SecurityUserCode = {0}))"
            , CurrentUser.UserCode));

            //EmployeeId
            if (searchModel.SrchEmployeeId.HasValue)
            {
                FilterReport.AppendLine(string.Format("And  [WF_PermissionRequest].EmployeeId = {0}", searchModel.SrchEmployeeId));
            }

            //MainType
            if (searchModel.SrchMainType.HasValue)
            {
                FilterReport.AppendLine(string.Format("And MainType = {0}", searchModel.SrchMainType));
            }


            #region date
            if (searchModel.SrchFromDate.HasValue)
            {
                // Add dates are written as MM/dd/yyyy text, so the database must read that format.
                FilterReport.AppendLine($"AND [WF_PermissionRequest].AddDate >= '{searchModel.SrchFromDate.GetValueOrDefault().ToString("MM/dd/yyyy")}'");

            }

            if (searchModel.SrchToDate.HasValue)
            {
                // The end date gets one day added and uses <, so requests added at any time on the
                // end day are included; for example, an end day of the 10th gives AddDate before
                // the 11th.
                FilterReport.AppendLine($"AND [WF_PermissionRequest].AddDate < '{searchModel.SrchToDate.GetValueOrDefault().AddDays(1).ToString("MM/dd/yyyy")}'");
            }

            if (searchModel.SrchRequestFromDate.HasValue)
            {
                FilterReport.AppendLine($"AND [WF_PermissionRequest].PermissionsDate >= '{searchModel.SrchRequestFromDate.GetValueOrDefault().ToString("MM/dd/yyyy")}'");

            }

            if (searchModel.SrchRequestToDate.HasValue)
            {
                // The permission date range uses <= on the end day with no time offset, unlike the
                // add-date range above.
                FilterReport.AppendLine($"AND [WF_PermissionRequest].PermissionsDate <= '{searchModel.SrchRequestToDate.GetValueOrDefault().ToString("MM/dd/yyyy")}'");
            }
            #endregion
            #region Section
            // The section filter is only added when the text parses as a long; any other text is
            // silently ignored.
            if (!string.IsNullOrEmpty(searchModel.SrchSection) && long.TryParse(searchModel.SrchSection, out long sectionCode))
            {
                FilterReport.AppendLine("AND Employees.SectionCode = " + sectionCode);
            }

            #endregion
            #region department approval
            // DeptPending maps to DepartmentApproval 0, DeptAccepted to 1 and DeptRefused to 2;
            // each of the seven flag combinations below adds one clause, and with no flag set no
            // approval filter is added.
            if (searchModel.DeptPending == true && searchModel.DeptAccepted == false && searchModel.DeptRefused == false)
            {
                FilterReport.AppendLine("And DepartmentApproval = 0 ");
            }

            if (searchModel.DeptPending == false && searchModel.DeptAccepted == true && searchModel.DeptRefused == false)
            {
                FilterReport.AppendLine("And DepartmentApproval = 1 ");
            }

            if (searchModel.DeptPending == false && searchModel.DeptAccepted == false && searchModel.DeptRefused == true)
            {
                FilterReport.AppendLine("And DepartmentApproval = 2 ");
            }

            if (searchModel.DeptPending && searchModel.DeptAccepted && searchModel.DeptRefused == false)
            {
                FilterReport.AppendLine("And (DepartmentApproval = 0 or DepartmentApproval = 1)");
            }

            if (searchModel.DeptPending == false && searchModel.DeptAccepted && searchModel.DeptRefused)
            {
                FilterReport.AppendLine("And(DepartmentApproval = 1 or DepartmentApproval = 2) ");
            }

            if (searchModel.DeptPending && searchModel.DeptAccepted == false && searchModel.DeptRefused)
            {
                FilterReport.AppendLine("And(DepartmentApproval = 0 or DepartmentApproval = 2) ");
            }

            if (searchModel.DeptPending && searchModel.DeptAccepted && searchModel.DeptRefused)
            {
                FilterReport.AppendLine("And(DepartmentApproval = 0 or DepartmentApproval = 1 or DepartmentApproval = 2) ");
            }
            #endregion
            #region requestType
            // The request-type filter compares GeneralTypes.GeneralTypeCode, so the report query
            // must join that table.
            if (searchModel.SrcGeneralTypeCode.HasValue)
            {
                FilterReport.AppendLine(string.Format("AND GeneralTypes.GeneralTypeCode = {0}", searchModel.SrcGeneralTypeCode));
            }

            #endregion
            return FilterReport;
        }
        /// <summary>
        /// Returns the full path of an attachment only when it lies inside the workflow attachment
        /// folder, and null otherwise, so a relative path such as one climbing out with parent
        /// folders is rejected.
        /// </summary>
        private string GetAttachmentSourceFile(string attachmentPath)
        {
            var sourceFile = System.IO.Path.GetFullPath(GetWorkFlowSourceFileAttachment(attachmentPath));
            var baseFolder = GetWorkFlowSourceFileAttachment(string.Empty);
            // An empty base folder falls back to the current directory, and a trailing separator
            // is added so a sibling folder whose name merely starts with the base name fails the
            // StartsWith test.
            baseFolder = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!baseFolder.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                baseFolder += System.IO.Path.DirectorySeparatorChar;
            // The comparison ignores case, so paths differing only in letter case count as inside
            // the folder.
            return sourceFile.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase) ? sourceFile : null;
        }
        [HttpPost]
        public async Task<JsonResult> PermissionRequestIsOverloadBudget(ApiPermissionRequestModel permissionRequest)
        {
            var response = await _apiWFService.PermissionRequestIsOverloadBudget(permissionRequest);
            var result = response.Response;
            return Json(new
            {
                status = result
            }, JsonRequestBehavior.AllowGet);
        }



    }
}
