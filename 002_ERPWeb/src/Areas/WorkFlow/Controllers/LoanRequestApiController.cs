/*
 * Serves the loan request screens of the workflow area: a search grid, detail, signature and
 * report views, an edit form, and JSON actions to save, delete, cancel and check a request. Every
 * data call goes through one injected IApiWorkFlowService, whose integration manager gets its
 * header data in the constructor before any action runs. The create/edit form and the save post
 * work as a pair: the GET Save builds or loads a LoanRequestApiModel and fills the ViewBag
 * lookups, and the POST Save sends the edited model back. Actions that change a request start the
 * workflow hub only after the service reports success.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Base;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SSTArchitectureBase.Paging;
using ERPWeb.Helper;
using SST.Integration.Dto;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class LoanRequestApiController : WorkFlowBaseController
    {
        #region Fields
        private const RequestType RequestTypeEnum = RequestType.LoanRequest;
        /// <summary>
        /// Integer form of the loan request type, sent with grid searches and with the employee
        /// track lookup.
        /// </summary>
        private const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWFService = default!;
        #endregion
        #region Ctor
        public LoanRequestApiController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Runs in the constructor, so the header data is built from the loan request type code
            // before any action uses the service.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData((int)RequestTypeEnum);
        }
        #endregion
        #region Methods
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> LoanRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The user and request type are set on the server and replace anything the client
            // posted, so the grid only lists this user's loan requests.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            // The search dates the client posts under the Srch names are copied to the fields that
            // carry the date range to the service.
            searchModel.FromRequestDate = searchModel.SrchFromDate;
            searchModel.ToRequestDate = searchModel.SrchToDate;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFService.GetSearchLoanRequest(searchModel);
            // A null service response becomes an empty paging result, so the grid gets an empty
            // data set.
            var result = response.Response ?? new PagingResult<LoanRequestGridModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> Details(long id)
        {
            var response = await _apiWFService.GetLoanRequestDetails(id);
            var loanRequests = response.Response;
            // Loads the calculation number, month and year lookups that the details view reads
            // from the ViewBag.
            var GetCalculationNumber = await _apiWFService.GetCalculationNumber();
            ViewBag.CalculationNumbers = GetCalculationNumber.Response;

            var GetMonths = await _apiWFService.GetMonths();
            ViewBag.Months = GetMonths.Response;

            var GetNextYears = await _apiWFService.GetNextYears(1);
            ViewBag.Years = GetNextYears.Response;

            // AJAX calls get a partial view for use in a popup; other calls get the full page.
            if (Request.IsAjaxRequest())
                return PartialView(loanRequests);

            return View(loanRequests);
        }

        public async Task<ActionResult> LoanRequestSignatures(long id)
        {
            var response = await _apiWFService.GetLoanRequestSignatures(id);
            var requestSignatures = response.Response;
            if (Request.IsAjaxRequest())
                return PartialView(requestSignatures);

            return View(requestSignatures);
        }

        public ActionResult LoanRequestReportDetails(long id, int loanCategoryCode)
        {
            // The report view gets its request id and loan category only through the ViewBag and
            // has no model.
            ViewBag.LoanRequestId = id;
            ViewBag.LoanCategoryCode = loanCategoryCode;

            if (Request.IsAjaxRequest())
            {
                return PartialView("Report");
            }
            return View("Report");
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(long? id, bool fromSig = false)
        {
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            LoanRequestApiModel loanRequest;
            // With an id, the existing request is loaded for editing; without one, a new request
            // is prefilled for the current user.
            if (id.HasValue)
            {
                var requestResponse = await _apiWFService.GetLoanRequest(id.GetValueOrDefault());
                var request = requestResponse.Response;
                loanRequest = request;
                loanRequest.TrackName = CurrentLanguage == Languages.Arabic ? request.TrackCodeNavigation.TrackName : request.TrackCodeNavigation.TrackNameEn;
                if (!fromSig)
                {
                    // Editing stays open only when the request has no approvals, MainType is 0 and
                    // the current user added it; in every other case CantEdit is set. This check
                    // is skipped when the form is opened from the signatures screen.
                    if (!(request is { HaveAnyApproval: false, MainType: 0 }) ||
                        request.RecordAddBy != CurrentUser.UserCode)
                        loanRequest.CantEdit = true;
                }

            }
            else
            {
                // New requests start with zero approvals and installments, the client's current
                // date in both calendars, and the CanLoan loan type.
                loanRequest = new LoanRequestApiModel()
                {
                    RequestDate = clientDateTime.Date,
                    MainType = 0,
                    RequestDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime),
                    DepartmentApproval = 0,
                    HRApproval = 0,
                    RecordAddBy = CurrentUser.UserCode,
                    RecordAddDate = clientDateTime,
                    AddDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime),
                    EmployeeId = CurrentUser.EmployeeCode.GetValueOrDefault(),
                    NumberOfInstallments = 0,
                    LoanTypeCode = (int)LoanType.CanLoan
                };
                // The track is looked up only when the user is linked to an employee; otherwise
                // TrackName and TrackCode keep their defaults.
                if (CurrentUser.EmployeeCode != null)
                {
                    var employeeTrackResponse = await _apiWFService.GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt, false);
                    var employeetrack = employeeTrackResponse.Response;
                    loanRequest.TrackName = CurrentLanguage == Languages.Arabic ? employeetrack.TrackName : employeetrack.TrackNameEn;
                    loanRequest.TrackCode = employeetrack.TrackId.GetValueOrDefault();
                }
            }
            var responseClosingYearandMonth = await _apiWFService.GetClosingYearandMonth();
            var result = responseClosingYearandMonth.Response;
            var closingYear = result.ClosingYear;
            var closingMonth = result.ClosingMonth;
            var date = DateTime.UtcNow;
            // Moves today's month and day into the closing year, clamping the day to that month's
            // length. For example, 29 February with a closing year that is not a leap year becomes
            // 28 February.
            var dateInClosingYear = new DateTime(closingYear, date.Month, Math.Min(date.Day, DateTime.DaysInMonth(closingYear, date.Month)));
            var dateHijri = DateUtilities.ConvertDateToHijri(dateInClosingYear);
            // Takes the first four characters of the Hijri date string as the Hijri year.
            var year = Convert.ToInt32(dateHijri.Substring(0, 4));
            var months = await _apiWFService.GetMonths();
            // Offers the months that follow the closing month. For example, closingMonth 12 offers
            // months 1 and 2 of the next year, so a new request's PYear is incremented.
            // closingMonth 11 offers 12 and 1, ordered so that 12 comes first. closingMonth 5
            // offers 6 and 7.
            if (closingMonth == 12)
            {
                // PYear is set only on new requests; an existing request keeps its stored year.
                if (!id.HasValue)
                    loanRequest.PYear = AppBranchProperties.IsHijri ? year + 1 : closingYear + 1;
                ViewBag.Months = months.Response.Where(p => p.LookupCode <= 2);
            }
            else if (closingMonth == 11)
            {
                if (!id.HasValue)
                    loanRequest.PYear = AppBranchProperties.IsHijri ? year : closingYear;
                ViewBag.Months = months.Response.Where(p => p.LookupCode > closingMonth || p.LookupCode == 1).OrderByDescending(p => p.LookupCode);
            }
            else
            {
                if (!id.HasValue)
                    loanRequest.PYear = AppBranchProperties.IsHijri ? year : closingYear;
                ViewBag.Months = months.Response.Where(p => p.LookupCode > closingMonth && p.LookupCode <= (closingMonth + 2));
            }

            loanRequest.DisplayFromSig = fromSig;
            var calculationNumberResponse = await _apiWFService.GetCalculationNumber();
            ViewBag.CalculationNumbers = calculationNumberResponse.Response;

            // The split grid gets the full month list, with no filter by closing month.
            ViewBag.SplitMonths = months.Response;

            // The form offers two upcoming years, while the details view asks for one.
            var nextYearsResponse = await _apiWFService.GetNextYears(2);
            ViewBag.Years = nextYearsResponse.Response;

            if (Request.IsAjaxRequest())
            {
                return PartialView(loanRequest);
            }

            return View(loanRequest);
        }

        public async Task<ActionResult> LoanTypeSplit_Read([DataSourceRequest] DataSourceRequest request, int? loanTypeCode, int? loanRequestId)
        {
            // With no loan type selected, an empty grid result is returned and the service is not
            // called.
            if (!loanTypeCode.HasValue)
                return Json(new List<LoanRequestSplitDetailModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

            var response = await _apiWFService.GetLoanTypeSplit(loanTypeCode.GetValueOrDefault(), loanRequestId);
           
            var LoanTypeSplit = response.Response;

            return Json(LoanTypeSplit.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(LoanRequestApiModel loanRequest)
        {
            var message = string.Empty;
            // Each attachment is looked up by file name in the workflow attachment store and sent
            // as base64. Names with no file part and files missing on disk are skipped, and those
            // files leave Filebase64 unchanged.
            if (loanRequest.RequestsFiles?.Any() == true)
            {
                LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                loanRequest.RequestsFiles.ForEach(p =>
                {
                    // GetFileName keeps only the last part of the posted name, so any directory
                    // part the client sends is dropped before the stored path is built.
                    var attachmentName = System.IO.Path.GetFileName(p.FileName);
                    if (string.IsNullOrEmpty(attachmentName))
                        return;
                    var fileName = GetWorkFlowSourceFileAttachment(attachmentName);
                    if (System.IO.File.Exists(fileName))
                    {
                        byte[] bytes = _localStorageManagement.ReadFile(fileName);
                        p.Filebase64 = Convert.ToBase64String(bytes, 0, bytes.Length);
                    }
                });
            }

            WebApiResponse<LoanRequestApiModel> response;
            // A LoanRequestId means the request already exists and is edited; without one, a new
            // request is added.
            if (loanRequest.LoanRequestId.HasValue)
            {
                response = await _apiWFService.EditLoanRequest(loanRequest, loanRequest.LoanRequestId);
            }
            else
            {
                response = await _apiWFService.AddLoanRequest(loanRequest);
            }

            // On failure, the service's own message goes back to the client and the workflow hub
            // is not started.
            if (!response.IsSucceded)
                return Json(new { success = false, message = response.Message });
            message = ValidationMessageRes.SaveSuccessWithSendingEmail;
            StartWorkFlowHub(RequestType.LoanRequest);
            return Json(new { success = response.IsSucceded, message });
        }

        public async Task<ActionResult> GetTotalSalary(int loanTypeCode, int employeeId)
        {
            // The salary is returned only for employees listed in the current user's
            // UserEmployeesFullOption; any other id gets 0 with success set to false.
            if (CurrentUser.UserEmployeesFullOption.Contains(employeeId))
            {
                var totalSalary = await _apiWFService.GetTotalSalaryForEmployee(loanTypeCode, employeeId);
                return Json(new { totalSalary = totalSalary.Response, success = true }, JsonRequestBehavior.AllowGet);
            }

            return Json(new { totalSalary = 0, success = false }, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(long id)
        {
            bool status = false;
            string message;
            // Service exceptions are caught and logged under the database category, and the client
            // gets the general error message instead of an exception.
            try
            {
                var response = await _apiWFService.RemoveLoanRequest(id);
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
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database, "Delete Loan Request Error");
            }

            // The workflow hub is started only after a successful delete.
            if (status)
                StartWorkFlowHub(RequestType.LoanRequest);
            return Json(new { status, message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(long id)
        {
            string message = string.Empty;
            bool status;
            try
            {
                var response = await _apiWFService.CancelLoanRequest(id);
                if (response.IsSucceded)
                {
                    status = true;
                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                }
                else
                {
                    status = false;
                    message = LoanRequestRes.CancelLoanFailed;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database, "Cancel Loan Request Error");
            }

            if (status)
                StartWorkFlowHub(RequestType.LoanRequest);
            // An empty message falls back to the cancel-failed text, so the client always gets
            // some message.
            return Json(new { status, message = string.IsNullOrEmpty(message) ? LoanRequestRes.CancelLoanFailed : message });
        }

        [HttpPost]
        public async Task<JsonResult> LoanRequestIsOverloadBudget(LoanRequestApiModel loanRequest)
        {
            // Sends the posted request to the service's budget check and returns its result in the
            // message field.
            var response = await _apiWFService.LoanRequestIsOverloadBudget(loanRequest);
            return Json(new { message = response.Response }, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
