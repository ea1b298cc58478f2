/*
 * Serves the web pages and JSON endpoints for combined vacation requests, passing nearly all work
 * to the injected IApiWorkFlowService and shaping its replies into views, Kendo grid results or
 * small JSON objects. The constructor tags the service's integration manager with this request
 * type before any action runs. Save prepares the form, SaveRequest embeds attachment files as
 * base64 and adds or edits the request, and Delete and Cancel change its state. Only successful
 * adds, deletes and cancels call StartWorkFlowHub. The rest are lookups and report setup; report
 * filters are built as SQL WHERE text scoped to employees the current user may see.
 */
using AutoMapper;
using BLL.Base;
using BLL.Logging;
using BLL.Personal;
using BLL.WorkFlow;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using ERPWeb.Helper;
using ERPWeb.Models;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Microsoft.AspNet.SignalR;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Logging;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;
using System.Transactions;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using static BLL.Base.LogInterface;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class CombinedVacationsRequestApiController : WorkFlowBaseController
    {
        /// <summary>
        /// The same request type in two forms: the enum for StartWorkFlowHub and the int for
        /// service calls, search models and folder names.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.CombinedVacationsRequest;

        private const int RequestTypeInt = (int)RequestType.CombinedVacationsRequest;

        private readonly IApiWorkFlowService _apiWFService;

        /// <summary>
        /// The service comes in through the constructor, so a container or factory must supply it;
        /// every action depends on it.
        /// </summary>
        public CombinedVacationsRequestApiController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Done here so that every action's service call goes out after the integration header
            // has been built for this request type.
            _apiWFService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            var requestTypeResponse = await _apiWFService.GetRequestType(RequestTypeInt);
            // A null reply ends the page early with the failure view model. The permissions call
            // below has no such check.
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);

            var result = requestTypeResponse.Response;

            // The print setting from the request type record is handed to the view.
            ViewBag.RequestTypeRepoPrint = result.RequsetPrint;

            //Permissions Types
            var responsePermissionsType = await _apiWFService.GetPermissionsTypesIsShowInVacations();
            var permissionsTypes = responsePermissionsType.Response.ToList();
            ViewBag.PermissionsTypes = permissionsTypes;

            return View();
        }

        //Get Search to Fill Data in View
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CombinedVacationsRequest_Read([DataSourceRequest]DataSourceRequest request, RequestSearch searchModel)
        {
            // The user and request type come from the server and overwrite whatever the client
            // posted, so the grid only lists this user's requests of this type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            // The grid posts its date ranges as the Srch* fields, and the service reads them as
            // creation and request date ranges, so they are copied across.
            searchModel.FromCreationDate = searchModel.SrchFromDate;
            searchModel.ToCreationDate = searchModel.SrchToDate;
            searchModel.FromRequestDate = searchModel.SrchRequestFromDate;
            searchModel.ToRequestDate = searchModel.SrchRequestToDate;
            // Kendo's page, sort and filter request is translated into the service's paging form.
            // A null reply below becomes an empty page, so the grid gets an empty result instead
            // of an error.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFService.GetSearchCombinedVacationRequest(searchModel);
            var result = response.Response ?? new PagingResult<ApiCombinedVacationsRequestModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        //Get Details Request By Id (For View RequestDetails)
        public async Task<ActionResult> Details(long id, int? signatureApprove)
        {
            // The service reply is passed to the view as it is, with no null check.
            // signatureApprove only reaches the view through the ViewBag.
            var response = await _apiWFService.GetCombinedVacationRequestDetails(id);
            var vacationRequest = response.Response;
            ViewBag.SignatureApprove = signatureApprove;

            // The same model is shown as a partial view when the page loads it by AJAX, for
            // example in a popup, and as a full page otherwise.
            if (Request.IsAjaxRequest())
            {
                return PartialView(vacationRequest);
            }

            return View(vacationRequest);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(long? id, bool showVacationTime, bool addEmployees = false, bool fromSig = false)
        {
            #region Rename addEmployees Parameter

            //Rename addEmployees Parameter to isNew Because No Longer Request to Edit Combined Vacation Request From Signature 

            //Notes in "SendToSignatureToCombineMultiVacation" Action => This is All Request Done From Signatures

            bool isNew = addEmployees;  //Multiple Request Employees

            #endregion

            // id is null for a new request. The service returns the request model together with
            // the lookup lists the form needs.
            var response = await _apiWFService.PrepareVacationRequest(id, showVacationTime, isNew, fromSig);
            var prepareVacationResponse = response.Response;
            var vacationRequest = prepareVacationResponse.CombinedVacation;

            // Month and year lists are only needed when vacation time is shown, so they are
            // skipped otherwise.
            if (showVacationTime)
            {
                ViewBag.Months = prepareVacationResponse.months;
                ViewBag.Year = prepareVacationResponse.Year;
            }
            ViewBag.MissionPlaces = prepareVacationResponse.MissionPlaces;
            ViewBag.VacationTypes = prepareVacationResponse.VacationTypes;
            ViewBag.IsMobile = false;
            if (Request.Browser.IsMobileDevice)
            {
                ViewBag.IsMobile = true;
            }
            // These four settings from the service are passed through so the view can decide how
            // day-off, other-vacation, holiday-balance and balance-calculation figures are worked
            // out.
            ViewBag.WFDayOffDependOn = prepareVacationResponse.WFDayOffDependOn;
            ViewBag.WFOtherVacDependOn = prepareVacationResponse.WFOtherVacDependOn;
            ViewBag.WfHolidayBalanceVacDependOn = prepareVacationResponse.WfHolidayBalanceVacDependOn;
            ViewBag.WfVacBalanceCalcDependOn = prepareVacationResponse.WfVacBalanceCalcDependOn;

            // A new multi-employee request uses the AddVacationEmployees view. The edit view below
            // also gets DisplayFromSig.
            if (isNew)
                return View("AddVacationEmployees", vacationRequest);

            vacationRequest.DisplayFromSig = fromSig;

            return View(vacationRequest);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SaveRequest(ApiCombinedVacationsRequestModel vacationRequest)
        {
            #region ModelState Validation

            // A model that fails binding validation is rejected before any file is read or the
            // service is called.
            if (!ModelState.IsValid)
                return Json(new { Status = false, Message = GetModelError() });

            #endregion

            string message = string.Empty;
            // Taken before saving, since only a new request (no id yet) starts the workflow hub at
            // the end.
            bool isNew = vacationRequest.VacationRequestId == null;

            #region Request Attachment Code

            // Each listed file is looked up in the workflow attachment folder by name. An existing
            // file is read and put into Filebase64 so the service gets its contents. A missing
            // file is left without contents and causes no error.
            if (vacationRequest.RequestsFiles?.Any() == true)
            {
                var _localStorageManagement = new LocalStorageManagement();
                vacationRequest.RequestsFiles.ForEach(p =>
                {
                    var filepath = GetWorkFlowSourceFileAttachment(p.FileName);
                    if (System.IO.File.Exists(filepath))
                    {
                        var buffer = _localStorageManagement.ReadFile(filepath);
                        p.Filebase64 = Convert.ToBase64String(buffer, 0, buffer.Length);

                    }
                });
            }

            #endregion


            // An id means an edit, which also sends the unit number. No id means an add. Either
            // failure returns the service's own message with Status false.
            if (vacationRequest.VacationRequestId != null)
            {
                var response = await _apiWFService.EditCombinedVacationRequest(vacationRequest, vacationRequest.UnitNumber);
                if (!response.IsSucceded)
                    return Json(new { Status = false, Message = response.Message });

            }
            else
            {
                var response = await _apiWFService.AddCombinedVacationRequest(vacationRequest);
                if (!response.IsSucceded)
                    return Json(new { Status = false, Message = response.Message });
            }


            // Success always reports the save-with-email text. Edits return here too, but without
            // notifying the hub.
            message = ValidationMessageRes.SaveSuccessWithSendingEmail;

            if (isNew)
                StartWorkFlowHub(RequestTypeEnum);
            return Json(new { Status = true, Message = message });
        }

        //Send Datatable "Logo Company" to convert it to stream that used in attachement of email 
        //When Approval Or Reject Done
        private Attachment GetVacationRequestAttachment(CombinedVacationsRequestModel vacationRequest, DataTable logo)
        {
            // The employee record gives the codes that fill the query parameters below. It is
            // loaded before the command is built.
            var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var employee = employeeRepository.GetEmployeeInfo(vacationRequest.EmployeeId);

            #region Report CommandtText

            // Ten SELECTs sent as one batch. SqlDataAdapter.Fill adds one table per result set in
            // statement order, so the #0 to #9 markers must match the indexes renamed after Fill.
            StringBuilder strCommand = new StringBuilder();
            strCommand.Append("select * from dbo.Employees  where EmployeeCode = @EmployeeCode  ;");//#0

            strCommand.Append("select * from dbo.Departments  where DepartmentCode = @DepartmentCode;");//#1

            strCommand.Append("select * from dbo.Divisions where DivisionCode = @DivisionCode;");//#2

            strCommand.Append("select * from dbo.Location where LocationCode = @LocationCode;");//#3

            strCommand.Append("select * from dbo.Banks where BankCode = @BankCode;");//#4

            strCommand.Append("select * from dbo.Positions where PositionCode = @PositionCode;");//#5

            strCommand.Append("select * from dbo.Sections where SectionCode = @SectionCode;");//#6

            // Loads the employee's rows that share the request's unit number, joined to the
            // vacation type name, which is aliased as FileName.
            strCommand.Append("SELECT        dbo.WF_VacationRequest.VacationRequestId, dbo.WF_VacationRequest.EmployeeId, dbo.WF_VacationRequest.VacationTypeId, dbo.WF_VacationRequest.DaysCount, dbo.WF_VacationRequest.Comment, dbo.WF_VacationRequest.AddBy, dbo.WF_VacationRequest.AddDate, dbo.WF_VacationRequest.DepartmentApproval, dbo.WF_VacationRequest.HRApproval, dbo.WF_VacationRequest.HRApprovalUserId, dbo.WF_VacationRequest.HRApprovalDate, dbo.WF_VacationRequest.HRApprovalComment, dbo.WF_VacationRequest.MainType, dbo.WF_VacationRequest.Status, dbo.WF_VacationRequest.CalcelLink, dbo.WF_VacationRequest.CancelRequestNumber, dbo.WF_VacationRequest.CurrentBalance, dbo.WF_VacationRequest.NewBalance, dbo.WF_VacationRequest.AddDateHijri, dbo.WF_VacationRequest.HRApprovalDateHijri, dbo.WF_VacationRequest.ReplacementEmployeeCode, dbo.WF_VacationRequest.RequesStatus, dbo.WF_VacationRequest.TrackCode,dbo.WF_VacationRequest.StepNumber, dbo.WF_VacationRequest.SalaryAdvanceRequired, dbo.WF_VacationRequest.AirTicketRequired,dbo.WF_VacationRequest.Canceled, dbo.WF_VacationRequest.IsBridge, dbo.WF_VacationRequest.IsCombined, dbo.WF_VacationRequest.FromDate,dbo.WF_VacationRequest.ToDate, dbo.WF_VacationRequest.FromDateHijri, dbo.WF_VacationRequest.ToDateHijri, dbo.WF_VacationRequest.UnitNumber, dbo.VacationType.Name AS FileName FROM            dbo.WF_VacationRequest INNER JOIN    dbo.VacationType ON dbo.WF_VacationRequest.VacationTypeId = dbo.VacationType.VacationCode where EmployeeId = @EmployeeCode and UnitNumber=@UnitNumber;"); //#7

            // Select used in report
            strCommand.Append("select distinct VacationCode,Name,Arabic_Name,Abbreviation,discount,BandCode,AnnalLessenDue,DayoffLessenDue,HolidayLessenDue,ByRequest,MYColor,Closed,FinanceEffect,ConnectWithBus,DeductH,TransportationAllowance,VacationCollectCode,HidInDiscrepancy,Present,RequestSystem,HidinAttendanceSystem,OutofHolidayPayment,AutomaticPenalty,ExceptionDaysPerYear,HidingInLeavesView,FlexibleTimeTaken,AnnalLessenInCaseMoreDays,DayoffLessenInCaseMoreDays,HolidayLessenInCaseMoreDays,DeductThisDaysInEndOfServiceReward,DeductThisDaysInEndOfVacationBalance,VirtualWorkingHours,OutOfTotalAvailableHours,ForShowOnlyInAttendanceSystem,DropHolidayBalance,MaximumDaysConsumedPerYear,DeductionDays,HidInAttendanceSystemTemporary,WDName,OutOfImportAttendanceSheet,AccountHours,ConvertToPresentLetterInAttendanceSystem,YealyEvaluationPoint,YealyEvaluationExemption,DeductThisDaysWithPayWayByDays,AttachedFileMandatory,WF_IsMultiSelect from dbo.VacationType inner join WF_VacationRequest on WF_VacationRequest.VacationTypeId=VacationType.VacationCode where  WF_VacationRequest.UnitNumber = @UnitNumber ;");//#8

            strCommand.Append("  select  * from dbo.LeaveTransaction  where EmployeeCode = @EmployeeCode; ");//#9

            #endregion

            using (DataSet dataSet = new DataSet())
            {
                #region Select statment to fill dataset

                // A null code is sent as DBNull. In SQL, "= NULL" matches nothing, so that table
                // comes back empty instead of failing.
                SqlDataAdapter SqlEmployees = new SqlDataAdapter(strCommand.ToString(), ConnectionString);
                SqlEmployees.SelectCommand.Parameters.AddWithValue("@EmployeeCode", (object)employee.EmployeeCode ?? DBNull.Value);
                SqlEmployees.SelectCommand.Parameters.AddWithValue("@DepartmentCode", (object)employee.DepartmentCode ?? DBNull.Value);
                SqlEmployees.SelectCommand.Parameters.AddWithValue("@DivisionCode", (object)employee.DivisionCode ?? DBNull.Value);
                SqlEmployees.SelectCommand.Parameters.AddWithValue("@LocationCode", (object)employee.LocationCode ?? DBNull.Value);
                SqlEmployees.SelectCommand.Parameters.AddWithValue("@BankCode", (object)employee.BankCode ?? DBNull.Value);
                SqlEmployees.SelectCommand.Parameters.AddWithValue("@PositionCode", (object)employee.PositionCode ?? DBNull.Value);
                SqlEmployees.SelectCommand.Parameters.AddWithValue("@SectionCode", (object)employee.SectionCode ?? DBNull.Value);
                SqlEmployees.SelectCommand.Parameters.AddWithValue("@UnitNumber", (object)vacationRequest.UnitNumber ?? DBNull.Value);
                SqlEmployees.Fill(dataSet);

                // The report looks up its data by these table names, so a new statement must be
                // added at the same position, with its name set here.
                dataSet.Tables[0].TableName = "Employees";
                dataSet.Tables[1].TableName = "Departments";
                dataSet.Tables[2].TableName = "Divisions";
                dataSet.Tables[3].TableName = "Location";
                dataSet.Tables[4].TableName = "Banks";
                dataSet.Tables[5].TableName = "Positions";
                dataSet.Tables[6].TableName = "Sections";
                dataSet.Tables[7].TableName = "WF_VacationRequest";
                dataSet.Tables[8].TableName = "VacationType";
                dataSet.Tables[9].TableName = "LeaveTransaction";


                // A copy is added because a DataTable can belong to only one DataSet, and the
                // caller's logo table may already belong to one.
                dataSet.Tables.Add(logo.Copy());

                #endregion

                using (ReportDocument cReport = new ReportDocument())
                {
                    // The report file is loaded from a fixed path under the application folder and
                    // bound to the whole DataSet.
                    string rptPath = Path.Combine(CommonHelper.ApplicationPath, @"Areas\WorkFlow\Reports\RPT\550.RPT");

                    cReport.Load(rptPath);

                    cReport.SetDataSource(dataSet);

                    // Create the stream for the email attachment
                    Stream stream = cReport.ExportToStream(ExportFormatType.PortableDocFormat);

                    // The stream is rewound so the mail attachment reads the PDF from its first
                    // byte. The stream is returned open and outlives the report.
                    stream.Seek(0, SeekOrigin.Begin);

                    cReport.Close();
                    cReport.Dispose();

                    var fileName = "VacationRequest.pdf";
                    return new Attachment(stream, fileName, "application/pdf");
                }
            }
        }

        //Delete Request (Edit Option) By Id
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(long id)
        {
            // The outcome is kept in locals so that success alone triggers the hub after the try
            // block. Exceptions are logged and turned into the general error text.
            bool status = false;
            string message;
            try
            {
                var response = await _apiWFService.RemoveCombinedVacationRequest(id);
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
                LogInterface.WriteLog(ex.ToString(), LogCategory.Error, "Delete Vacation Request Error");
            }
            if (status)
                StartWorkFlowHub(RequestTypeEnum);
            return Json(new { Status = status, Message = message });
        }


        private void DeleteRequestFile(double unitNumber)
        {
            // Builds Branch/WorkFlowFolder/Type/Unit. The type is formatted to at least three
            // digits, for example 7 as "007", and the unit to seven digits, so 42 gives "0000042".
            // A fractional unit number is rounded by the format, so 42.6 gives "0000043".
            string unitNumberFolder = Path.Combine(Server.MapPath($"{CommonHelper.SelectedBranch.WorkFlowFolder}/{RequestTypeInt:000}/"), unitNumber.ToString("0000000"));
            if (Directory.Exists(unitNumberFolder))
            {
                // Recursive delete removes the unit's attachments along with their subfolders. A
                // folder that does not exist is silently skipped.
                Directory.Delete(unitNumberFolder, true);
            }
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(long id)
        {
            string message = string.Empty;
            bool status;
            try
            {
                // On failure the service's message is passed back to the client. On success a
                // fixed resource text is used, and the hub is notified after the try block.
                var response = await _apiWFService.CancelVacationRequest(id);

                if (response.IsSucceded)
                {
                    status = true;
                    message = Models.WorkFlow.Resources.WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                }
                else
                {
                    status = false;
                    message = response.Message;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogCategory.Error, "Cancel Overtime Request Error");
            }
            if (status)
                StartWorkFlowHub(RequestTypeEnum);
            // When the message ends up empty, a fixed resource text is sent in its place.
            return Json(new { Status = status, Message = !string.IsNullOrEmpty(message) ? message : Models.WorkFlow.Resources.OverTimeRequestRes.CancelOverTimeFailed });
        }

        // Counting how much the employee got up this Vacations Types this year until today (If code==1)
        // Or just a specif Vacations Types in the vacations years balance which be chosen in the in dates request (If code !=1)
        public async Task<JsonResult> GetEmployeeVacationBalanceByType(int employeeCode, DateTime requestDate, string requestDateHijri, DateTime minFromDate, DateTime maxToDate, int vacationCode)
        {
            // requestDateHijri is accepted from the client but not passed on. The service works
            // from the Gregorian dates and the vacation code.
            var response = await _apiWFService.GetEmployeeVacationBalanceByType(employeeCode, requestDate, minFromDate, maxToDate, vacationCode);
            var prepareVacationResponse = response.Response;
            return Json(prepareVacationResponse, JsonRequestBehavior.AllowGet);
        }

        // Counting total vacations balance that the employee got this year + from prevouis year + addetions - deductios
        public async Task<JsonResult> GetEmployeeVacationBalance(int employeeCode, DateTime requestDate, string requestDateHijri, DateTime minFromDate, DateTime maxToDate)
        {
            var response = await _apiWFService.GetEmployeeVacationBalance(employeeCode, requestDate, minFromDate, maxToDate);
            var employeeVacationBalance = response.Response;
            return Json(employeeVacationBalance, JsonRequestBehavior.AllowGet);
        }

        //In case Vacation Discounted From Attendance should not count days that has vacations 
        //Ex: Hajj that might be between two vacations this days will not count
        public async Task<JsonResult> GetVacationDayOffAndHoliday(int employeeId, DateTime fromDate, DateTime toDate)
        {
            // Returns only the count of day-off and holiday days in the range, as a bare JSON
            // number.
            var response = await _apiWFService.GetVacationDayOffAndHoliday(employeeId, fromDate, toDate);
            int dayOffandHolidayCount = response.Response;
            return Json(dayOffandHolidayCount, JsonRequestBehavior.AllowGet);
        }

        //Return ToDate To Any VacationType Have Max Days Per Month So not to Select a day out of the month
        public async Task<JsonResult> GetVacationToDateIfHaveMaxDaysPerMonth(int vacationTypeId, string fromDateStr)
        {
            var response = await _apiWFService.GetVacationToDateIfHaveMaxDaysPerMonth(vacationTypeId, fromDateStr);
            var result = response.Response;
            // Only the three fields the client needs are projected, so the reply keeps this fixed
            // shape.
            return Json(new
            {
                HaveMaxDaysPerMonth = result.HaveMaxDaysPerMonth,
                MonthStartDate = result.MonthStartDate,
                MonthEndDate = result.MonthEndDate,
            }, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> VacationRequestReportDetails(long id, int vacationTypeId, int isDisclaimer)
        {
            ViewBag.VacationRequestId = id;
            ViewBag.VacationTypeId = vacationTypeId;
            ViewBag.IsDisclaimer = isDisclaimer;

            // In C#'s default unchecked context the byte cast keeps only the low eight bits, so
            // 300 becomes 44.
            var response = await _apiWFService.GetVacationTypeInfo((byte)vacationTypeId);
            var result = response.Response;
            // The collect code and mission-place flag come from the vacation type, so the Report
            // view can render for that type.
            ViewBag.VacationCollectCode = result.VacationCollectCode;
            ViewBag.IsMissionPlace = result.IsMissionPlace;

            if (Request.IsAjaxRequest())
            {
                return PartialView("Report");
            }

            return View("Report");
        }

        public async Task<ActionResult> ReportSignatures(long unitNumber)
        {
            StringBuilder strWhere = new StringBuilder();
            // The unit number is a long, so the WHERE text it is formatted into always holds a
            // plain integer. The view gets the filter alongside the signature rows.
            strWhere.AppendLine(string.Format("where [WF_VacationRequest].UnitNumber = {0}", unitNumber));

            ViewBag.Filter = strWhere;
            // the unit's signature rows, which the page lists
            var signatures = (await _apiWFService.GetCombinedVacationRequestSignatures(unitNumber)).Response;

            if (Request.IsAjaxRequest())
            {
                return PartialView("ReportSignatures", signatures);
            }
            else
                return View("ReportSignatures", signatures);
        }

        public ActionResult ShowRequstFile(int code, string filePath)
        {
            try
            {
                // Uses the same Branch/WorkFlowFolder/Type/Unit layout as DeleteRequestFile, with
                // code padded to seven digits.
                var unitNumberFolder = Path.Combine(Server.MapPath($"{CommonHelper.SelectedBranch.WorkFlowFolder}/{RequestTypeInt:000}/"), code.ToString("0000000"));

                // The trailing separator makes the prefix test below compare whole folder names.
                // Without it, base "...\0000042" would also match "...\00000420\x".
                var baseFolder = Path.GetFullPath(unitNumberFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // GetFullPath resolves ".." segments, so a filePath that climbs out of the unit
                // folder fails the StartsWith test and gets empty content.
                var path = Path.GetFullPath(Path.Combine(baseFolder, filePath));
                if (!path.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                    return Content(string.Empty);

                // inline asks the browser to show the file instead of saving it. The MIME type is
                // taken from the requested file name's extension.
                Response.AppendHeader("content-disposition", "inline; filename=" + filePath);
                return new FileContentResult(System.IO.File.ReadAllBytes(path), MimeMapping.GetMimeMapping(filePath));
            }
            catch (Exception ex)
            {
                // Errors such as a missing file are logged, and the caller gets empty content.
                LogInterface.WriteLog(ex.ToString(), LogCategory.Error, "Show Vacation Requst File Error");
            }

            return Content(string.Empty);

        }

        public ActionResult VacationRequestReport(RequestSearch searchModel)
        {
            // The filter text is handed to the view with the report file name, so the report can
            // apply it to its own query.
            StringBuilder strWhere = GetVacationRequestFilter(searchModel);

            ViewBag.Filter = strWhere;
            ViewBag.ReportName = "LeavesAndVacationRequest.trdx";
            if (Request.IsAjaxRequest())
            {
                return PartialView("VacationRequestReport", searchModel);
            }
            else
                return View("VacationRequestReport", searchModel);

        }
        /// <summary>
        /// Builds a WHERE clause as text. It starts with "where 1=1" so that each optional
        /// condition can begin with AND, even when none is added.
        /// </summary>
        public StringBuilder GetVacationRequestFilter(RequestSearch searchModel)
        {
            StringBuilder strWhere = new StringBuilder();
            strWhere.AppendLine("where 1=1");
            // Limits rows to the user's own employee record or to employees linked to the user in
            // SecurityUserEmployee. It is always present, whatever the search fields hold.
            strWhere.AppendLine($"and([WF_VacationRequest].EmployeeId in (select EmployeeCode from SecurityUser where SecurityUserCode ={CurrentUser.UserCode})" +
                                $"or[WF_VacationRequest].EmployeeId in(select EmployeeCode from SecurityUserEmployee where SecurityUserCode = {CurrentUser.UserCode}))");

            if (searchModel.SrchEmployeeId.HasValue)
            {
                strWhere.AppendLine(string.Format("And  [WF_VacationRequest].EmployeeId = {0}", searchModel.SrchEmployeeId));
            }

            if (searchModel.SrchMainType.HasValue)
            {
                strWhere.AppendLine(string.Format("And MainType = {0}", searchModel.SrchMainType));
            }
            if (searchModel.SrchFromDate.HasValue)
            {
                // Dates are written as MM/dd/yyyy with the invariant culture, so the text is the
                // same whatever the request culture.
                strWhere.AppendLine(@"AND [WF_VacationRequest].AddDate >= '" + searchModel.SrchFromDate.GetValueOrDefault().ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + "'");
            }

            if (searchModel.SrchToDate.HasValue)
            {
                // The end date is moved one day on and compared with "<". For an end date of day D
                // the clause is AddDate < D+1, so requests added at any time on D are included.
                strWhere.AppendLine(@"AND [WF_VacationRequest].AddDate < '" + searchModel.SrchToDate.GetValueOrDefault().AddDays(1).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + "'");
            }

            if (searchModel.SrchRequestFromDate.HasValue)
            {
                strWhere.AppendLine(@"AND [WF_VacationRequest].FromDate >= '" + searchModel.SrchRequestFromDate.GetValueOrDefault().ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + "'");
            }

            if (searchModel.SrchRequestToDate.HasValue)
            {
                strWhere.AppendLine(@"AND [WF_VacationRequest].ToDate <= '" + searchModel.SrchRequestToDate.GetValueOrDefault().ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) + "'");
            }

            // A section that does not parse as an integer, such as "abc", adds no condition
            // instead of failing.
            if (!string.IsNullOrEmpty(searchModel.SrchSection) && int.TryParse(searchModel.SrchSection, out int sectionCode))
            {
                strWhere.AppendLine("AND Employees.SectionCode = " + sectionCode);
            }

            // Pending, accepted and refused map to DepartmentApproval 0, 1 and 2. Each of the
            // seven combinations with at least one flag true has its own branch. When all three
            // are false, no approval condition is added.
            if (searchModel.DeptPending == true && searchModel.DeptAccepted == false && searchModel.DeptRefused == false)
            {
                strWhere.AppendLine("And DepartmentApproval = 0 ");
            }
            if (searchModel.DeptPending == false && searchModel.DeptAccepted == true && searchModel.DeptRefused == false)
            {
                strWhere.AppendLine("And DepartmentApproval = 1 ");
            }
            if (searchModel.DeptPending == false && searchModel.DeptAccepted == false && searchModel.DeptRefused == true)
            {
                strWhere.AppendLine("And DepartmentApproval = 2 ");
            }
            if (searchModel.DeptPending == true && searchModel.DeptAccepted == true && searchModel.DeptRefused == false)
            {
                strWhere.AppendLine("And (DepartmentApproval = 0 or DepartmentApproval = 1)");
            }
            if (searchModel.DeptPending == false && searchModel.DeptAccepted == true && searchModel.DeptRefused == true)
            {
                strWhere.AppendLine("And(DepartmentApproval = 1 or DepartmentApproval = 2) ");
            }
            if (searchModel.DeptPending == true && searchModel.DeptAccepted == false && searchModel.DeptRefused == true)
            {
                strWhere.AppendLine("And(DepartmentApproval = 0 or DepartmentApproval = 2) ");
            }
            if (searchModel.DeptPending == true && searchModel.DeptAccepted == true && searchModel.DeptRefused == true)
            {
                strWhere.AppendLine("And(DepartmentApproval = 0 or DepartmentApproval = 1 or DepartmentApproval = 2) ");
            }

            // GeneralTypes and Employees are not joined here, so the report query using this
            // clause must already contain them.
            if (searchModel.SrcGeneralTypeCode != null)
            {
                strWhere.AppendLine(string.Format("AND GeneralTypes.GeneralTypeCode = {0}", searchModel.SrcGeneralTypeCode));
            }

            if (searchModel.SrchSalaryAdvanceRequired != null)
            {
                // Convert.ToBoolean turns the search value into 1 or 0 for the SQL bit column.
                bool salaryAdvanceRequired = Convert.ToBoolean(searchModel.SrchSalaryAdvanceRequired);
                strWhere.AppendLine(string.Format("AND [WF_VacationRequest].SalaryAdvanceRequired = {0}", salaryAdvanceRequired ? 1 : 0));
            }

            return strWhere;
        }

        [HttpPost]
        public async Task<ActionResult> CheckEmpHaveFingerprint(ApiCombinedVacationsRequestModel vacationRequest)
        {

            try
            {
                var response = await _apiWFService.CheckEmpHaveFingerprint(vacationRequest);
                var result = response.Response;
                if (!response.IsSucceded)
                    return Json(new { Status = true, Message = response.Message });

                return Json(new { Status = false, Message = string.Empty });
            }
            catch (Exception ex)
            {
                // An exception is logged and falls through to the general error reply below, with
                // Status false.
                LogInterface.WriteLog(ex.ToString(), LogCategory.Error, "Check Employee Have Fingerprint Error");
            }

            return Json(new { Status = false, Message = ValidationMessageRes.GeneralError });
        }


        //In case To Show In RequestDetails PopUp Jquery
        //If vacation Type not Mission / not Annual Display only vacation consumed / remaining balance the all together
        public async Task<JsonResult> GetVacationConsumption(int employeeId, int? year)
        {
            // A null year is passed on as it is. The service reply is returned as JSON without
            // change.
            var response = await _apiWFService.GetVacationConsumption(employeeId, year);
            var vacationConsumption = response.Response;
            return Json(vacationConsumption, JsonRequestBehavior.AllowGet);
        }
    }
}
