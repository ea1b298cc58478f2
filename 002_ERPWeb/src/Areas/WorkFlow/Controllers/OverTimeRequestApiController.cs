/*
 * Backs the overtime request screens by passing each action's inputs to an injected workflow API
 * service and unwrapping its WebApiResponse payload into a view, a partial view or JSON. The
 * constructor stamps the overtime request type into the service's integration header, so every
 * later call made through that service instance carries it. Save, Delete and Cancel call
 * StartWorkFlowHub only after the service reports success. The report preview builds SQL WHERE
 * text from the search model and the current user and passes it to the view through ViewBag, while
 * the grid read sends its search to the service instead.
 */
using BLL.Base;
using Models.Base;
using Models.Base.Resources;
using Models.ERP;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using ERPWeb.Helper;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web.Mvc;
using static BLL.Base.LogInterface;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class OverTimeRequestApiController : WorkFlowBaseController
    {
        #region Private Members

        /// <summary>
        /// Both constants hold the same request type, once as the enum and once as its integer
        /// value; the write actions cast the integer back to the enum when they notify the hub.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.OverTimeRequest;
        private const int RequestTypeInt = (int)RequestType.OverTimeRequest;
        private readonly IApiWorkFlowService _apiWFService;

        #endregion

        #region Constructor
        public OverTimeRequestApiController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Runs once per controller instance, before any action, so the header data is already
            // set for all service calls made by this controller.
            _apiWFService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData((int)RequestType.OverTimeRequest);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Peek reads the entry without marking it for removal, so the dictionary stays in TempData
        /// for the next request; when no entry exists a new empty dictionary is returned, and it is
        /// stored only if the setter is called.
        /// </summary>
        private Dictionary<string, OverTimeRequestEmployeeErrorModel> OverTimeRequestExcelErrorLst
        {
            get
            {
                return (Dictionary<string, OverTimeRequestEmployeeErrorModel>)TempData.Peek("OverTimeRequestExcelErrorLst") ?? new Dictionary<string, OverTimeRequestEmployeeErrorModel>();
            }
            set
            {
                TempData["OverTimeRequestExcelErrorLst"] = value;
            }
        }

        #endregion

        #region Methods

        #region Generic

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // The config flag is passed to GetOverTimeAllowanceType, which chooses the allowance
            // types that the view lists through ViewBag.OvertimeEffect.
            var isActiveNightOvertimeWeightFeature = Convert.ToBoolean(CommonHelper.GetConfigParameter("WF_WorkingByAllowanceTypeMoneyAndBalance").ConfigValue);
            ViewBag.OvertimeEffect = CommonHelper.GetOverTimeAllowanceType(isActiveNightOvertimeWeightFeature);
            return View();
        }

        #region [ReadData]

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> OverTimeRequest_Read([Kendo.Mvc.UI.DataSourceRequest] Kendo.Mvc.UI.DataSourceRequest request, RequestSearch searchModel)
        {
            // Sets both progress-bar counters kept in session back to zero on every grid read.
            Session["MaxProgressBar"] = 0;
            Session["ValueProgressBar"] = 0;

            // Kendo paging and sorting are turned into the service's paging request, and the user
            // id always comes from the logged-in user, so a user id posted in the search is
            // overwritten.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            searchModel.SrchUserId = CurrentUser.UserCode;

            // The request date range is copied from the same SrchFromDate and SrchToDate values,
            // so both ranges the service receives are the same.
            searchModel.FromRequestDate = searchModel.SrchFromDate;
            searchModel.ToRequestDate = searchModel.SrchToDate;

            SST.Integration.Dto.WebApiResponse<PagingResult<OverTimeRequestGridModel>> response = await _apiWFService.GetSearchOverTimeRequest(searchModel);

            // A null payload becomes an empty paging result, so the grid gets an empty data set
            // instead of null.
            var result = response.Response ?? new PagingResult<OverTimeRequestGridModel>();

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region [Details]
        public async Task<ActionResult> Details(long id)
        {
            SST.Integration.Dto.WebApiResponse<ApiOverTimeRequestModel> response = await _apiWFService.GetOverTimeRequestDetails(id);

            ApiOverTimeRequestModel overTimeRequests = response.Response;

            // Ajax calls get the partial view for embedding in a page, and other calls get the
            // full view with the same model.
            if (Request.IsAjaxRequest())
            {
                return PartialView(overTimeRequests);
            }

            return View(overTimeRequests);
        }

        public async Task<ActionResult> OverTimeRequestSignatures(long id)
        {
            SST.Integration.Dto.WebApiResponse<List<ApiOverTimeRequestSignatureModel>> response = await _apiWFService.GetOverTimeRequestSignatures(id);

            List<ApiOverTimeRequestSignatureModel> overTimeRequest = response.Response;

            if (Request.IsAjaxRequest())
            {
                return PartialView(overTimeRequest);
            }

            return View(overTimeRequest);
        }

        /// <summary>
        /// Names the view explicitly for both the partial and the full render, so the result does
        /// not depend on the action name.
        /// </summary>
        public async Task<ActionResult> OverTimeRequestFinalSignatures(long id)
        {
            SST.Integration.Dto.WebApiResponse<List<ApiOverTimeRequestFinalSignatureModel>> response = await _apiWFService.GetOverTimeRequestFinalSignatures(id);

            List<ApiOverTimeRequestFinalSignatureModel> overTimeSignatures = response.Response;

            if (Request.IsAjaxRequest())
            {
                return PartialView("OverTimeRequestFinalSignatures", overTimeSignatures);
            }

            return View("OverTimeRequestFinalSignatures", overTimeSignatures);
        }

        #endregion

        #region [Insert and Save]

        /// <summary>
        /// The optional id goes to PrepareOverTimeRequest unchanged; when addEmployees is true the
        /// prepared model is shown in the AddOverTimeEmployees partial instead of the default Save
        /// partial.
        /// </summary>
        public async Task<ActionResult> Save(long? id, bool addEmployees = false)
        {
            SST.Integration.Dto.WebApiResponse<ApiOverTimeRequestModel> response = await _apiWFService.PrepareOverTimeRequest(id);

            var overTimeRequest = response.Response;

            if (addEmployees)
                return PartialView("AddOverTimeEmployees", overTimeRequest);

            return PartialView(overTimeRequest);
        }

        /// <summary>
        /// Passes the employee, date, time text and next-day flag straight to the service and wraps
        /// the result in an OvertimeType property; AllowGet permits the call as a GET.
        /// </summary>
        public async Task<JsonResult> GetOvertimeType(int? employeecode, DateTime? overtimeDate, string stringTimeFrom, string stringTimeTo, bool isNextDay)
        {
            SST.Integration.Dto.WebApiResponse<OvertimeTypeModel> overTimeTypeResponse = await _apiWFService.GetOvertimeTypeByEmpCodeAndDate(employeecode, overtimeDate, stringTimeFrom, stringTimeTo, isNextDay);

            OvertimeTypeModel overtimeType = overTimeTypeResponse.Response;

            return Json(
                new
                {
                    OvertimeType = overtimeType
                },
                JsonRequestBehavior.AllowGet
            );
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiOverTimeRequestModel overTimeRequest)
        {
            var message = string.Empty;
            // When a file name is posted and that file exists at the workflow attachment path, its
            // bytes are sent base64-encoded in Filebase64; a missing file is passed over and
            // Filebase64 keeps its posted value.
            if (!string.IsNullOrEmpty(overTimeRequest.FileName))
            {
                var sourceFile = GetWorkFlowSourceFileAttachment(overTimeRequest.FileName);
                if (System.IO.File.Exists(sourceFile))
                {
                    var _localStorageManagement = new LocalStorageManagement();
                    var bytes = _localStorageManagement.ReadFile(sourceFile);
                    overTimeRequest.Filebase64 = System.Convert.ToBase64String(bytes, 0, bytes.Length);
                }
            }

            SST.Integration.Dto.WebApiResponse<ApiOverTimeRequestModel> response;

            // A posted OverTimeRequestId selects edit and its absence selects add, so the same
            // form handles both.
            if (overTimeRequest.OverTimeRequestId.HasValue)
                response = await _apiWFService.EditOverTimeRequest(overTimeRequest, overTimeRequest.OverTimeRequestId);
            else
                response = await _apiWFService.AddOverTimeRequest(overTimeRequest);


            // On failure the service's own message is returned; on success that message is
            // replaced by the fixed save resource text and the hub is started.
            if (!response.IsSucceded)
                return Json(new { status = false, message = response.Message });

            message = ValidationMessageRes.SaveSuccessWithSendingEmail;

            StartWorkFlowHub((RequestType)RequestTypeInt);

            return Json(new { status = response.IsSucceded, message });
        }
        #endregion

        #region [Delete and Cancel]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(long id)
        {
            // Success, a service refusal and an exception each give their own resource message;
            // the exception is also logged, and the hub starts only when status is true.
            bool status = false;
            string message;

            try
            {
                SST.Integration.Dto.WebApiResponse<bool> response = await _apiWFService.RemoveOverTimeRequest(id);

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
            catch (Exception exception)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(exception.ToString(), LogCategory.Error, "Delete Overtime Request Error");
            }

            if (status) StartWorkFlowHub((RequestType)RequestTypeInt);

            // The JSON keys here are capitalised (Status, Message), unlike the lowercase keys that
            // Save returns.
            return Json(new { Status = status, Message = message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(long id)
        {
            string message = string.Empty;
            bool status;

            try
            {
                // A refusal shows the service's own message rather than a fixed resource text.
                SST.Integration.Dto.WebApiResponse<bool> response = await _apiWFService.CancelOverTimeRequest(id);

                if (response.IsSucceded)
                {
                    status = true;
                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                }
                else
                {
                    status = false;
                    message = response.Message;
                }
            }
            catch (Exception exception)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(exception.ToString(), LogCategory.Error, "Cancel Overtime Request Error");
            }

            if (status) StartWorkFlowHub((RequestType)RequestTypeInt);

            // An empty message, for example a refusal whose service message is null or empty,
            // falls back to the CancelOverTimeFailed resource text.
            return Json(new { Status = status, Message = string.IsNullOrEmpty(message) ? OverTimeRequestRes.CancelOverTimeFailed : message });
        }
        #endregion
        #endregion

        #region [GetEmployeeData]
        public async Task<JsonResult> GetEmployeeInfo(int employeeCode)
        {
            SST.Integration.Dto.WebApiResponse<Models.Personal.EmployeeInfoDataModel> response = await _apiWFService.GetEmployeeInfoCustomForOverTimeRequest(employeeCode);

            var result = response.Response;

            // Cost is shown only when the employee code is in the user's full-option employee list
            // and WFCanShowCost converts to true; for example, an employee in the list with the
            // flag false gives costForHour null and canShowCost false.
            var canShowCost = CurrentUser.UserEmployeesFullOption.Contains(employeeCode) && Convert.ToBoolean(CommonHelper.GetConfigParameter("WFCanShowCost").ConfigValue);

            return Json(new { workingGroup = result.EmpSections, TrackId = result.TrackId, TrackName = result.TrackName, costForHour = canShowCost ? result.SalaryForHour : null, result.IsOverloadBudget, result.EmpCostCenter, canShowCost }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Uses the same visibility check as GetEmployeeInfo but returns the cost under
        /// SalaryForHour and sends no canShowCost flag.
        /// </summary>
        public async Task<JsonResult> GetEmployeeTrackOverTimeHoursCount(int employeeId)
        {
            SST.Integration.Dto.WebApiResponse<Models.Personal.EmployeeInfoDataModel> response = await _apiWFService.GetEmployeeTrackOverTimeHoursCount(employeeId);

            var result = response.Response;

            return Json(new { result.TrackId, result.TrackName, result.IsOverloadBudget, SalaryForHour = CurrentUser.UserEmployeesFullOption.Contains(employeeId) && Convert.ToBoolean(CommonHelper.GetConfigParameter("WFCanShowCost").ConfigValue) ? result.SalaryForHour : null, result.EmpSections }, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region [ReportPreview]
        public ActionResult OverTimeRequestReport(RequestSearch searchModel)
        {
            // The filter text goes to the view through ViewBag, and the search model is the view's
            // model.
            StringBuilder filter = GetOverTimeRequestFilter(searchModel);

            ViewBag.Filter = filter;
            if (Request.IsAjaxRequest())
            {
                return PartialView("OverTimeRequestReport", searchModel);
            }
            else
                return View("OverTimeRequestReport", searchModel);
        }
        /// <summary>
        /// generate filter for report
        /// </summary>
        /// <param name="searchModel"></param>
        /// <returns></returns>
        public StringBuilder GetOverTimeRequestFilter(RequestSearch searchModel)
        {
            // Starting with "where 1=1" lets every later clause begin with AND, whichever of them
            // are added.
            StringBuilder filter = new StringBuilder();
            filter.AppendLine("where 1=1");

            // Keeps only requests for employees linked to the current user, either the user's own
            // employee code or one listed for the user in SecurityUserEmployee.
            filter.AppendLine($"and([WF_OverTimeRequest].EmployeeId in (select EmployeeCode from SecurityUser where SecurityUserCode ={CurrentUser.UserCode})"
                            + $"or [WF_OverTimeRequest].EmployeeId in(select EmployeeCode from SecurityUserEmployee where SecurityUserCode = {CurrentUser.UserCode}))");

            if (searchModel.SrchEmployeeId.HasValue)
            {
                filter.AppendLine($"And  [WF_OverTimeRequest].EmployeeId = {searchModel.SrchEmployeeId}");
            }

            if (searchModel.SrchMainType.HasValue)
            {
                filter.AppendLine($"And MainType = {searchModel.SrchMainType}");
            }

            if (searchModel.SrchFromDate.HasValue)
            {
                // Dates are written as month/day/year text inside quotes.
                filter.AppendLine("AND [WF_OverTimeRequest].RecordAddDate >= '" + searchModel.SrchFromDate.GetValueOrDefault().ToString("MM/dd/yyyy") + "'");
            }
            if (searchModel.SrchToDate.HasValue)
            {
                // Adding a day and comparing with strict less-than takes in the whole last day; a
                // to-date of 03/15 gives "< '03/16/…'".
                filter.AppendLine("AND [WF_OverTimeRequest].RecordAddDate < '" + searchModel.SrchToDate.GetValueOrDefault().AddDays(1).ToString("MM/dd/yyyy") + "'");
            }

            if (searchModel.SrchRequestFromDate.HasValue)
            {
                // The request date range compares against the given dates on both ends without
                // adding a day.
                filter.AppendLine("AND [WF_OverTimeRequest].RequestDate >= '" + searchModel.SrchRequestFromDate.GetValueOrDefault().ToString("MM/dd/yyyy") + "'");
            }

            if (searchModel.SrchRequestToDate.HasValue)
            {
                filter.AppendLine("AND [WF_OverTimeRequest].RequestDate <= '" + searchModel.SrchRequestToDate.GetValueOrDefault().ToString("MM/dd/yyyy") + "'");
            }

            if (!string.IsNullOrEmpty(searchModel.SrchSection))
            {
                // Single quotes in the section code are doubled so the value stays inside the SQL
                // literal; O'Neil becomes 'O''Neil'.
                filter.AppendLine("AND Employees.SectionCode = '" + searchModel.SrchSection.Replace("'", "''") + "'");
            }

            // Approval codes are 0 pending, 1 accepted and 2 refused; each of the seven non-empty
            // checkbox combinations matches exactly one block below, and with no box ticked no
            // approval clause is added, so all statuses appear.
            if (searchModel.DeptPending && !searchModel.DeptAccepted && !searchModel.DeptRefused) //Pending
            {
                filter.AppendLine("And DepartmentApproval = 0 ");
            }

            if (!searchModel.DeptPending && searchModel.DeptAccepted && !searchModel.DeptRefused) //accepted
            {
                filter.AppendLine("And DepartmentApproval = 1 ");
            }

            if (!searchModel.DeptPending && !searchModel.DeptAccepted && searchModel.DeptRefused) //refused
            {
                filter.AppendLine("And DepartmentApproval = 2 ");
            }

            if (searchModel.DeptPending && searchModel.DeptAccepted && !searchModel.DeptRefused) // pending&&accetped && !refused
            {
                filter.AppendLine("And (DepartmentApproval = 0 or DepartmentApproval = 1)");
            }

            if (!searchModel.DeptPending && searchModel.DeptAccepted && searchModel.DeptRefused) // !pending&&accetped && refused
            {
                filter.AppendLine("And" + "(" + "DepartmentApproval = 1" + " or " + "DepartmentApproval = 2" + ") ");
            }

            if (searchModel.DeptPending && !searchModel.DeptAccepted && searchModel.DeptRefused) // pending&&!accetped && refused
            {
                filter.AppendLine("And" + "(" + "DepartmentApproval = 0" + " or " + "DepartmentApproval = 2" + ") ");
            }

            if (searchModel.DeptPending && searchModel.DeptAccepted && searchModel.DeptRefused) // pending&&accetped && refused
            {
                filter.AppendLine("And" + "(" + "DepartmentApproval = 0" + " or " + "DepartmentApproval = 1" + " or " + "DepartmentApproval = 2" + ") ");
            }

            // Filters by general type code only when one was given.
            if (searchModel.SrcGeneralTypeCode.HasValue)
            {
                filter.AppendLine($"AND GeneralTypes.GeneralTypeCode = {searchModel.SrcGeneralTypeCode}");
            }

            // The overtime calculation method is read from config on every call to this method.
            var overtimeCalculatingMethod = Convert.ToInt32(CommonHelper.GetConfigParameter("WFMethodOFCalculateOvertime").ConfigValue); ;

            bool fromFinalSinatur = overtimeCalculatingMethod == (int)OverTimeCalculateMethod.CalculateMethod59;

            // Under CalculateMethod59 a request row passes only when it has no final signature or
            // when its final signature id is the highest for that request, so each request is
            // matched with at most its newest final signature.
            if (fromFinalSinatur)
            {
                filter.AppendLine("and  (OverTimeRequestFinalSignatureId is null or OverTimeRequestFinalSignatureId=(SELECT max(OverTimeRequestFinalSignatureId)  FROM WF_OverTimeRequestFinalSignature where WF_OverTimeRequest.OverTimeRequestId = WF_OverTimeRequestFinalSignature.OverTimeRequestId))");
            }

            return filter;
        }
        #endregion

        #endregion Methods

    }
}
