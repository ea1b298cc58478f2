/*
 * Serves the pages and JSON endpoints for Symphony overtime requests. Every read and write goes to
 * the injected IApiWorkFlowService, and each action unwraps the Response of the answer. Page
 * actions return a partial view for AJAX calls and a full view otherwise, while the grid and
 * lookup actions return JSON. Save, Delete and Cancel reply with a success flag and a message. A
 * successful new save, delete or cancel notifies the workflow hub, but an edit and the
 * multi-employee Add post do not. An attachment named in a model is read from the workflow
 * attachment folder and sent along as Base64 text.
 */
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.WorkFlow;
using System;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Holds one service reference. Actions also rely on CurrentUser, the paging converters, the
    /// client clock, the attachment path lookup and StartWorkFlowHub.
    /// </summary>
    public class OverTimeSymphonyRequestApiController : WorkFlowBaseController
    {
        /// <summary>
        /// The request type this controller handles, kept both as the enum value and as its
        /// integer.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.OverTimeSymphoneyRequest;
        private const int RequestTypeInt = (int)RequestType.OverTimeSymphoneyRequest;
        /// <summary>
        /// The one gateway to the workflow API; every action awaits a call on it and reads the
        /// Response of the result.
        /// </summary>
        private readonly IApiWorkFlowService _apiWfService;
        public OverTimeSymphonyRequestApiController(IApiWorkFlowService apiWfService)
        {
            _apiWfService = apiWfService;
        }

        #region  Request
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {

            // The employee overtime request types from CommonHelper reach the page through
            // ViewBag.
            ViewBag.RequestEmployeeTypes = CommonHelper.GetEmployeeOverTimeRequestType();
            return View();
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> OverTimeRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User id and sections are taken from the signed-in user and overwrite whatever the
            // client posted, so the client cannot choose them.
            searchModel.SrchUserId = CurrentUser.UserCode;
            // A missing main type is sent to the API as 0.
            searchModel.SrchMainType = searchModel.SrchMainType ?? 0;
            searchModel.SrchUserSections = CurrentUser.UserSections;


            // The grid's DataSourceRequest is converted into the API's paging form before the
            // search call.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWfService.GetSearchOverTimeSymphonyRequest(searchModel);
            // A null Response becomes an empty paging result, so the grid receives an empty data
            // set instead of a null.
            var result = response.Response ?? new SSTArchitectureBase.Paging.PagingResult<OverTimeSymphonyQueryGridModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }
        public async Task<ActionResult> Details(long id)
        {
            var response = await _apiWfService.GetOverTimeSymphonyRequestDetails(id);
            var overTimeRequest = response.Response;

            // AJAX callers get the view without a layout, and direct navigation gets the full
            // page; Save, OverTimeRequestSignatures and Add follow the same rule.
            if (Request.IsAjaxRequest())
                return PartialView(overTimeRequest);
            return View(overTimeRequest);
        }
        public async Task<ActionResult> OverTimeRequestSignatures(long id)
        {
            var response = await _apiWfService.GetAllSigByOverTimeSymphonyRequest(id);
            var overTimeRequests = response.Response;
            if (Request.IsAjaxRequest())
                return PartialView(overTimeRequests);
            return View(overTimeRequests);
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(long? id)
        {
            // Without an id the service is called with null, and the fallback on the next line
            // covers a null answer.
            var response = await _apiWfService.GetForSaveOverTimeSymphony(id);
            // a new request (the API answers none without an id): the current user's, dated today
            var overTimeRequest = response.Response ?? new OverTimeSymphonyRequestModel { RequestDate = GetClientDateTime(DateTime.UtcNow).Date, RecordAddBy = CurrentUser.UserCode, EmployeeId = CurrentUser.EmployeeCode };
            if (Request.IsAjaxRequest())
                return PartialView(overTimeRequest);
            return View(overTimeRequest);
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(OverTimeSymphonyRequestModel overTimeRequest)
        {


            bool success = false;
            string message = string.Empty;
            // Taken before the API call, because only a new request notifies the workflow hub at
            // the end.
            bool isAdd = !overTimeRequest.OverTimeRequestId.HasValue;
            // The name must be non-empty and a bare file name before it is turned into a path; see
            // IsPlainFileName.
            if (!string.IsNullOrEmpty(overTimeRequest.FileName) && IsPlainFileName(overTimeRequest.FileName))
            {
                string sourceFile = GetWorkFlowSourceFileAttachment(overTimeRequest.FileName);
                // A missing file is skipped without an error, and the request is still sent
                // without FileBase64.
                if (System.IO.File.Exists(sourceFile))
                {

                    var _localStorageManagement = new LocalStorageManagement();
                    var bytes = _localStorageManagement.ReadFile(sourceFile);

                    overTimeRequest.FileBase64 = Convert.ToBase64String(bytes, 0, bytes.Length);

                }

            }

            SST.Integration.Dto.WebApiResponse<OverTimeSymphonyRequestModel> response = new SST.Integration.Dto.WebApiResponse<OverTimeSymphonyRequestModel>();
            // An id means the stored record is edited, and no id means a new one is added.
            if (overTimeRequest.OverTimeRequestId.HasValue)
            {
                response = await _apiWfService.EditOverTimeSymphonyRequest(overTimeRequest, overTimeRequest.OverTimeRequestId);
                success = response.IsSucceded;
            }
            else
            {
                response = await _apiWfService.AddOverTimeSymphonyRequest(overTimeRequest);
                success = response.IsSucceded;
            }
            // The API's own message wins, and the resource text is used only when that message is
            // empty, for success and for failure alike.
            if (success)
                message = string.IsNullOrEmpty(response.Message) ? Models.Base.Resources.ValidationMessageRes.SaveSuccess : response.Message;
            else
                message = string.IsNullOrEmpty(response.Message) ? Models.Base.Resources.ValidationMessageRes.GeneralError : response.Message;

            // Only a successful add notifies the hub; a successful edit does not.
            if (success & isAdd)
                StartWorkFlowHub(RequestType.OverTimeSymphoneyRequest);

            return Json(new { success, message });
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(long id)
        {

            var status = false;
            string message;
            // Any exception from the service is logged under the Error category and turned into a
            // general error reply instead of propagating.
            try
            {
                var response = await _apiWfService.RemoveOverTimeSymphonyRequest(id);
                status = response.IsSucceded;
                message = response.Message;
                message = status ? Models.Base.Resources.ValidationMessageRes.DeleteSuccess : Models.Base.Resources.ValidationMessageRes.DeleteFailed;
            }
            catch (Exception ex)
            {
                status = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Overtime Request Error");
            }

            // The hub is notified only when the API reported success; the exception path leaves
            // status false.
            if (status)
                StartWorkFlowHub(RequestType.OverTimeSymphoneyRequest);
            return Json(new { success = status, message });
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(long id)
        {
            var message = string.Empty;
            bool status;
            try
            {
                // Unlike Delete, the API's message is passed through to the client unchanged, even
                // when it is empty.
                var response = await _apiWfService.CancelOverTimeSymphonyRequest(id);
                var result = response.Response;
                status = response.IsSucceded;
                message = response.Message;
            }
            catch (Exception ex)
            {
                status = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Cancel Overtime Request Error");
            }

            if (status)
                StartWorkFlowHub(RequestType.OverTimeSymphoneyRequest);

            return Json(new { success = status, message });
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Add()
        {
            var overTimeRequest = new OverTimeRequestAddingModel();

            var response = await _apiWfService.GetForAddOverTimeSymphony();
            overTimeRequest = response.Response;
            // Employees, sections, positions and overtime types come from the service's model,
            // while request types and genders come from CommonHelper. All of them reach the form
            // through ViewBag.
            ViewBag.Employees = overTimeRequest.Employees;
            ViewBag.RequestEmployeeTypes = CommonHelper.GetEmployeeOverTimeRequestType();
            ViewBag.GenderType = CommonHelper.GetGender();
            ViewBag.Sections = overTimeRequest.Sections;
            ViewBag.Positions = overTimeRequest.Positions;
            ViewBag.OvertimeTypes = overTimeRequest.OverTimeTypes;

            overTimeRequest.TrackCode = overTimeRequest.TrackCode;
            if (Request.IsAjaxRequest())
                return PartialView(overTimeRequest);

            return View(overTimeRequest);
        }
        public async Task<JsonResult> GetEmployeeInfo(int employeeCode)
        {
            var responce = await _apiWfService.GetEmployeeInfo(employeeCode);
            var empModel = responce.Response;

            // Working days per month and hours per day are read from config and converted to
            // integers. A value that is not numeric makes Convert.ToInt32 throw here.
            int monthelyWorkingDays = Convert.ToInt32(CommonHelper.GetConfigParameter("WFMonthelyWorkingDays").ConfigValue);
            int dailyWorkingHours = Convert.ToInt32(CommonHelper.GetConfigParameter("WFDailyWorkingHours").ConfigValue);
            var basicSalaryResponce = await _apiWfService.GetEmployeeBasicSalary(employeeCode);
            double basicSalary = basicSalaryResponce.Response;
            // The hourly rate is basic salary divided by monthly working days and then by daily
            // working hours, in double arithmetic. For example, 9000 / 30 / 8 gives 300 / 8 =
            // 37.5. A zero config value yields infinity or NaN rather than an exception.
            double salaryForHour = (basicSalary / monthelyWorkingDays) / dailyWorkingHours;

            // A Sex value of true maps to 1, and any other value maps to 2.
            int gender = empModel.Sex == true ? 1 : 2;
            return Json(new
            {
                sectionCode = empModel.SectionCode,
                salaryForHour,
                PositionCode = empModel.PositionCode,
                Gender = gender
            }, JsonRequestBehavior.AllowGet);
        }
        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> Add(OverTimeRequestAddingModel overtimeRequest)
        {
            bool success = false;
            string message = string.Empty;
            OverTimeSymphonyRequestModel overtimeRequestModel = new OverTimeSymphonyRequestModel();
            SST.Integration.Dto.WebApiResponse<OverTimeSymphonyRequestModel> response = new SST.Integration.Dto.WebApiResponse<OverTimeSymphonyRequestModel>();

            // Builds one request per employee row. Each model copies the shared header fields and
            // adds that row's date, times, counts, overtime type and position.
            foreach (var overtimeEmployee in overtimeRequest.OvertimeRequestEmployees)
            {
                // Each model starts with status 0, and its Hijri date is computed from the row's
                // RequestDate.
                overtimeRequestModel = new OverTimeSymphonyRequestModel
                {
                    HRApproval = overtimeRequest.HRApproval,
                    MainType = overtimeRequest.MainType,
                    DepartmentApproval = overtimeRequest.DepartmentApproval,
                    EventLocation = overtimeRequest.EventLocation,
                    EventName = overtimeRequest.EventName,
                    SectionCodeRequest = overtimeRequest.SectionCodeRequest,
                    RequestReason = overtimeRequest.RequestReason,
                    EventTypeCode = overtimeRequest.EventTypeCode,
                    AddDateHijri = overtimeRequest.AddDateHijri,
                    ExpectedRevenue = overtimeRequest.ExpectedRevenue,
                    FileName = overtimeRequest.FileName,
                    GuestCount = overtimeRequest.GuestCount,
                    RecordAddBy = overtimeRequest.RecordAddBy,
                    RecordAddDate = overtimeRequest.RecordAddDate,
                    RequiredHours = overtimeRequest.RequiredHours,
                    RequiredStaffCount = overtimeRequest.RequiredStaffCount,
                    TrackCode = overtimeRequest.TrackCode,
                    SectionCode = overtimeEmployee.SectionCode,
                    TimeFrom = overtimeEmployee.TimeFrom,
                    Cost = overtimeEmployee.Cost,
                    RequestDate = overtimeEmployee.RequestDate,
                    RequestDateHijri = DateUtilities.ConvertDateToHijri(overtimeEmployee.RequestDate),
                    IsNextDay = overtimeEmployee.IsNextDay,
                    HoursCount = overtimeEmployee.HoursCount,
                    HoursCountAfterFactor = overtimeEmployee.HoursCountAfterFactor,
                    MinutesCount = overtimeEmployee.MinutesCount,
                    MinutesCountAfterFactor = overtimeEmployee.MinutesCountAfterFactor,
                    OvertimeTypeCode = overtimeEmployee.OvertimeTypeCode,
                    TimeTo = overtimeEmployee.TimeTo,
                    RequesStatus = 0,
                    RequestTypeCode = overtimeEmployee.RequestTypeCode,
                    PositionCode = overtimeEmployee.PositionCode
                };

                // The attachment is read and encoded again for every row, so each request carries
                // its own copy of the file.
                if (!string.IsNullOrEmpty(overtimeRequestModel.FileName) && IsPlainFileName(overtimeRequestModel.FileName))
                {

                    string sourceFile = GetWorkFlowSourceFileAttachment(overtimeRequestModel.FileName);
                    if (System.IO.File.Exists(sourceFile))
                    {

                        var _localStorageManagement = new LocalStorageManagement();
                        var bytes = _localStorageManagement.ReadFile(sourceFile);

                        overtimeRequestModel.FileBase64 = Convert.ToBase64String(bytes, 0, bytes.Length);

                    }

                }

                // Mobilization rows get a gender code, with an empty code becoming 0. Normal rows
                // get an employee id, with an empty id becoming 0. Rows of any other type get
                // neither.
                if (overtimeEmployee.RequestTypeCode == (byte)OverTimeType.Mobilization)
                    overtimeRequestModel.GenderCode = string.IsNullOrEmpty(overtimeEmployee.GenderCode) ? 0 : Convert.ToInt16(overtimeEmployee.GenderCode);
                else
                    if (overtimeEmployee.RequestTypeCode == (byte)OverTimeType.Normal)
                    overtimeRequestModel.EmployeeId = string.IsNullOrEmpty(overtimeEmployee.EmployeeCodeStr) ? 0 : Convert.ToInt32(overtimeEmployee.EmployeeCodeStr);

                // Rows are sent to the API one at a time, each as a separate add.
                response = await _apiWfService.AddOverTimeSymphonyRequest(overtimeRequestModel);

                success = response.IsSucceded;
                if (success)
                    message = string.IsNullOrEmpty(response.Message) ? Models.Base.Resources.ValidationMessageRes.SaveSuccess : response.Message;
                else
                    message = string.IsNullOrEmpty(response.Message) ? Models.Base.Resources.ValidationMessageRes.GeneralError : response.Message;
                // The loop stops at the first failure and returns that failure's message. Requests
                // already added for earlier rows are not rolled back here.
                if (!success)
                    break;

            }

            // With an empty employee list the loop never runs, so success stays false and the
            // general error is returned.
            if (string.IsNullOrEmpty(message))
                message = success ? Models.Base.Resources.ValidationMessageRes.SaveSuccess : Models.Base.Resources.ValidationMessageRes.GeneralError;
            return Json(new { success, message });
        }

        public async Task<ActionResult> GetSectionBudgetDetails(string sectionCode)
        {
            var response = await _apiWfService.GetBudgetDetailsBysectionCode(sectionCode);
            var budgetResult = response.Response;

            // The budget comes from Budget1. Both values are nullable and go to the client as they
            // are.
            int? actual = budgetResult.Actual;
            int? budget = budgetResult.Budget1;
            return Json(new
            {
                budget,
                actual
            }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Both arguments are optional and are passed on as null when absent. The result is wrapped
        /// under a response key, the same shape GetOvertimeTypeByCode returns.
        /// </summary>
        public async Task<JsonResult> GetOvertimeType(int? employeeCode, DateTime? overtimeDate)
        {
            var response = await _apiWfService.GetOvertimeTypebyEmpId(employeeCode, overtimeDate);
            var overtimeType = response.Response;

            return Json(new
            {
                response = overtimeType
            }, JsonRequestBehavior.AllowGet);
        }

        public async Task<JsonResult> GetOvertimeTypeByCode(int overtimeTypeCode)
        {
            var overTimeResponse = await _apiWfService.GetOvertimeType(overtimeTypeCode);

            var overtimeType = overTimeResponse.Response;

            return Json(new
            {
                response = overtimeType
            }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Unlike the two lookups above, the factor is serialized directly without a wrapper
        /// object.
        /// </summary>
        public async Task<JsonResult> GetFactor(int? overTypeCode)
        {
            var response = await _apiWfService.GetFactorbyOverTimeType(overTypeCode);
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Accepts only a single name segment. GetInvalidFileNameChars contains the directory
        /// separator, so any name with a path part fails, and so do . and .. on their own. For
        /// example, "a.pdf" passes and "../a.pdf" fails.
        /// </summary>
        private static bool IsPlainFileName(string fileName)
        {
            return fileName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0
                && fileName != "."
                && fileName != "..";
        }

        #endregion

    }
}
