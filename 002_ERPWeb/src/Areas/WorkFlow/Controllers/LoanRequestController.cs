/*
 * Serves the workflow screens for an employee's loan request: listing, viewing, editing,
 * validating, saving, deleting and cancelling it. Each action creates its repositories per call
 * from ConnectionString and CurrentLanguage, and most actions first check a WorkFlowPrivileges
 * right through CheckAuthorization. The form posts to ValidateLoanRequest, which runs the
 * loan-type rules and returns a JSON verdict without saving. It then posts to Save, which writes
 * the request and its signature chain inside one TransactionScope and sends emails, mobile
 * notifications and audit logs after the commit. Cancel copies a request into a new cancellation
 * request with a fresh signature chain, and audit logging and Firebase notifications run on
 * background threads.
 */
using ERPWeb.Helper;
using ERPWeb.Helper;
using System;
using SSTArchitectureBase.Paging;
using SSTArchitectureBase.ExtensionMethods;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using BLL.WorkFlow;
using System.Transactions;
using Models.Personal;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using Models.Base;
using Models.Base.Resources;
using Models.Dashboard;
using BLL.Common;
using Models.Common;
using BLL.Personal;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Adds only the loan-specific flow. Members used here but not declared in this class, such as
    /// CheckAuthorization, CurrentUser, UnAuthorized, GetClientDateTime, SaveRequestsAttachments,
    /// SendMailWithEmbeddedImagesAsync, LogAsync and StartWorkFlowHub, are reached through the
    /// WorkFlowBaseController base.
    /// </summary>
    public class LoanRequestController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.LoanRequest;
        private const int RequestTypeInt = (int)RequestType.LoanRequest;

        #region -- Web --

        #region -- Index --
        [Audit]
        public ActionResult Index()
        {
            // Only the view privilege gates the page itself. The page is returned without a model,
            // and its grid fetches its rows separately through LoanRequest_Read.
            if (!CheckAuthorization((int)WorkFlowPrivileges.LoanRequestView))
            {
                return View(UnAuthorized);
            }
            return View();
        }

        #region -- LoanRequest_Read --
        /// <summary>
        /// Feeds the Kendo grid. The grid's paging, sorting and filter state in request is
        /// converted into the repository's paging request, and the repository result's Items and
        /// Count become the grid's Data and Total.
        /// </summary>
        public ActionResult LoanRequest_Read(DataSourceRequest request, RequestSearch searchModel)
        {
            // Overwrites any user id sent by the client with the signed-in user's code before
            // searching, so the search is always run for the current user whatever the browser
            // posts.
            searchModel.SrchUserId = CurrentUser.UserCode;
            var loanRequestRepository = new LoanRequestRepository(ConnectionString, CurrentLanguage);
            var result = loanRequestRepository.GetAll(searchModel,
                ConvertDataSourceRequestToPagingRequest(request));


            var ds = new DataSourceResult()
            {
                Data = result.Items,
                Total = result.Count
            };

            // AllowGet is needed because MVC refuses by default to return JSON to a GET request,
            // and this action can be called with GET.
            return Json(ds, JsonRequestBehavior.AllowGet);

        }
        #endregion

        #region -- Details --
        /// <summary>
        /// Shows one request only to its creator, to the employee it is for, to a user whose
        /// UserEmployeesFullOption list holds that employee, or to anyone who has a signature row
        /// on it. Everyone else gets the UnAuthorized view.
        /// </summary>
        public ActionResult Details(long id)
        {
            var repository = new LoanRequestRepository(ConnectionString, CurrentLanguage);

            LoanRequestModel model = repository.GetDetailsById(id);

            // The conditions are joined with &&, so evaluation stops as soon as one is false. Any
            // match on the cheap in-memory checks grants access before IsRequestSigner, the only
            // one that queries the database, is reached.
            if (model.RecordAddBy != CurrentUser.UserCode && model.EmployeeId != CurrentUser.EmployeeCode
                && !CurrentUser.UserEmployeesFullOption.Contains(model.EmployeeId) && !IsRequestSigner(id))
                return View(UnAuthorized);

            // Lookup lists for the detail view's drop-downs. The year list is built here with
            // GetNextYears(1), while the GET Save form builds it with GetNextYears(2).
            ViewBag.CalculationNumbers = CommonHelper.GetCalculationNumber();
            ViewBag.Months = CommonHelper.GetMonths();
            ViewBag.Years = CommonHelper.GetNextYears(1);
            var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // Employee header data for the view is looked up by the request's EmployeeId, not by
            // the signed-in user, so a manager or signer sees the requester's details.
            ViewBag.EmployeeModel = employeeRepository.GetEmployeeInfo(model.EmployeeId);

            // Ajax calls get the partial view without the layout, and direct navigation gets the
            // full page. The same switch recurs in the other GET actions of this controller.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }

            return View(model);
        }

        /// <summary>
        /// True when any signature row of the request belongs to the current user, whatever its
        /// step, turn or approval state. Details and LoanRequestSignatures use it to grant viewing,
        /// and the POST Save uses it to allow saving from the signing screen.
        /// </summary>
        private bool IsRequestSigner(long loanRequestId)
        {
            var signatureRepository = new LoanRequestSignatureRepository(ConnectionString, CurrentLanguage);
            return signatureRepository.GetAllByLoanRequest(loanRequestId).Any(s => s.UserId == CurrentUser.UserCode);
        }
        #endregion

        #region -- LoanRequestSignatures --
        public ActionResult LoanRequestSignatures(long id)
        {
            var request = new LoanRequestRepository(ConnectionString, CurrentLanguage).GetById(id);
            // && binds tighter than ||, so a missing view privilege denies access on its own. The
            // ownership checks are evaluated only when the request exists; when GetById finds
            // nothing, that part is false and access then rests on the privilege alone.
            if (!CheckAuthorization((int)WorkFlowPrivileges.LoanRequestView) || request != null && request.RecordAddBy != CurrentUser.UserCode && request.EmployeeId != CurrentUser.EmployeeCode
                && !CurrentUser.UserEmployeesFullOption.Contains(request.EmployeeId) && !IsRequestSigner(id))
                return View(UnAuthorized);

            var repository = new LoanRequestSignatureRepository(ConnectionString, CurrentLanguage);

            // Returns every signature row of the request, and the view receives the list as the
            // repository gives it, with no extra ordering or filtering here.
            List<LoanRequestSignatureModel> listResult = repository.GetAllByLoanRequest(id);


            if (Request.IsAjaxRequest())
            {
                return PartialView(listResult);
            }

            return View(listResult);
        }
        #endregion

        #region -- LoanRequestReportDetails --
        /// <summary>
        /// No request data is loaded in this action. The shared Report view receives only the
        /// request id and the loan category code through ViewBag and must fetch its own data from
        /// them.
        /// </summary>
        public ActionResult LoanRequestReportDetails(long id, int loanCategoryCode)
        {

            ViewBag.LoanRequestId = id;
            ViewBag.LoanCategoryCode = loanCategoryCode;

            if (Request.IsAjaxRequest())
            {
                return PartialView("Report");
            }

            return View("Report");
        }
        #endregion

        #region -- Save --
        /// <summary>
        /// Builds the form model. With an id it loads the stored request, and without one it starts
        /// a new request for the signed-in employee. fromSig marks a form opened from the signing
        /// screen; it skips the edit lock and is carried into the model as DisplayFromSig.
        /// </summary>
        public ActionResult Save(long? id, bool fromSig = false)
        {
            // Adding and editing are separate privileges, and whether id is null decides which of
            // the two is checked.
            WorkFlowPrivileges priv = id == null ? WorkFlowPrivileges.LoanRequestAdd : WorkFlowPrivileges.LoanRequestEdit;
            if (!CheckAuthorization((int)priv))
                return View(UnAuthorized);

            var repLoanType = new LoanTypeRepository(ConnectionString, CurrentLanguage);

            // The date returned by GetClientDateTime for the current UTC time is used for all of
            // the new request's dates, so the Gregorian and Hijri values come from one moment.
            DateTime Today = GetClientDateTime(DateTime.UtcNow);

            LoanRequestModel model;
            var loanRequestRepository = new LoanRequestRepository(ConnectionString, CurrentLanguage);

            if (id != null)
            {
                model = loanRequestRepository.GetById(id.Value);

                // Outside the signing screen the form is locked through CantEdit when the request
                // has any approval, has a MainType other than 0, or was added by another user.
                // ValidateLoanRequest and the POST Save enforce the same three conditions again on
                // the server.
                if (!fromSig)
                {
                    var loanRequestModel = loanRequestRepository.GetDetailsById(id.Value);

                    if (loanRequestModel.HaveAnyApproval || loanRequestModel.MainType != 0 || loanRequestModel.RecordAddBy != CurrentUser.UserCode)
                        model.CantEdit = true;
                }
            }
            else
            {
                // Defaults for a new request: both approval fields and the installment count start
                // at 0, MainType is 0 and the loan type code is 1. Both Hijri dates are converted
                // from the same Today value as RequestDate and RecordAddDate, so the two calendars
                // agree.
                model = new LoanRequestModel
                {
                    RequestDate = Today.Date,
                    MainType = 0,
                    RequestDateHijri = DateUtilities.ConvertDateToHijri(Today, 0),
                    DepartmentApproval = 0,
                    HRApproval = 0,
                    RecordAddBy = CurrentUser.UserCode,
                    RecordAddDate = Today,
                    AddDateHijri = DateUtilities.ConvertDateToHijri(Today, 0),
                    EmployeeId = CurrentUser.EmployeeCode.GetValueOrDefault(),
                    NumberOfInstallments = 0,
                    LoanTypeCode = 1
                };

                // A user with no employee code gets EmployeeId 0 from GetValueOrDefault and no
                // track, because the track lookup is made only for users linked to an employee.
                if (CurrentUser.EmployeeCode != null)
                {
                    // Picks the approval track configured for this employee and the loan request
                    // type. TrackCode is later read by SaveRequestSignatures and
                    // SaveGuarantorEmployee to decide which signers are created.
                    EmployeeTrackModel modelEmployeeTrack = new EmployeeTrackRepository(ConnectionString, CurrentLanguage).GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), (int)RequestType.LoanRequest, false);
                    model.TrackName = modelEmployeeTrack.TrackName;
                    // A track without an id yields TrackCode 0 through GetValueOrDefault.
                    model.TrackCode = modelEmployeeTrack.TrackId.GetValueOrDefault();
                }
            }

            #region -- Fill Lists --


            var commonRepository = new CommonRepository(ConnectionString, CurrentLanguage);
            // Reads the latest closed payroll year and period. The deduction-month choices offered
            // below always start after that closed month.
            var maxClosingYearMonthByConfig = commonRepository.GetMaxClosingYearMonthByConfig(false);

            var clospingYear = maxClosingYearMonthByConfig.PYear;
            var closingMonth = maxClosingYearMonthByConfig.Period;
            var currentDate = DateTime.UtcNow;
            // Rebuilds today's month and day inside the closing year, clamping the day to that
            // month's length. For example, 29 February with a closing year that is not a leap year
            // becomes 28 February instead of throwing. This uses UtcNow rather than the client
            // time used above.
            var requestDate = new DateTime(clospingYear, currentDate.Month, Math.Min(currentDate.Day, DateTime.DaysInMonth(clospingYear, currentDate.Month)));
            var requestDateHijri = DateUtilities.ConvertDateToHijri(requestDate, 0);
            // The first four characters of the converted Hijri string are read as the Hijri year,
            // so Convert.ToInt32 throws if that string does not begin with four digits.
            var year = Convert.ToInt32(requestDateHijri.Substring(0, 4));
            // When the closing month is 12 the whole year is closed. A new request then defaults
            // to the following year, Hijri or Gregorian according to AppBranchProperties.IsHijri,
            // and only months 1 and 2 are offered.
            if (closingMonth == 12)
            {
                // PYear is set only for new requests. An edited request keeps its stored year but
                // still receives the recomputed month list, which may no longer contain its stored
                // month.
                if (id == null)
                    model.PYear = AppBranchProperties.IsHijri ? year + 1 : clospingYear + 1;
                ViewBag.Months = CommonHelper.GetMonths().Where(p => p.LookupCode <= 2);
            }
            else if (closingMonth == 11)
            {
                // With month 11 closed, the offered months are 12 and 1, sorted in descending
                // order so that 12 comes first, and PYear stays the closing year.
                if (id == null)
                    model.PYear = AppBranchProperties.IsHijri ? year : clospingYear;

                ViewBag.Months = CommonHelper.GetMonths().Where(p => p.LookupCode > closingMonth || p.LookupCode == 1).OrderByDescending(p => p.LookupCode);
            }
            else
            {
                // Otherwise the two months after the closing month are offered; for example,
                // closing month 5 gives months 6 and 7, and closing month 0 gives 1 and 2.
                if (id == null)
                    model.PYear = AppBranchProperties.IsHijri ? year : clospingYear;

                ViewBag.Months = CommonHelper.GetMonths().Where(p => p.LookupCode > closingMonth && p.LookupCode <= (closingMonth) + 2);
            }

            // Carried in the model so that the POST back to Save knows the form came from the
            // signing screen and takes its narrower save path.
            model.DisplayFromSig = fromSig;

            ViewBag.CalculationNumbers = CommonHelper.GetCalculationNumber();
            // SplitMonths is the full month list for the split-detail grid, unlike the restricted
            // Months list built above for the deduction start.
            ViewBag.SplitMonths = CommonHelper.GetMonths();
            ViewBag.Years = CommonHelper.GetNextYears(2);


            #endregion

            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }

            return View(model);

        }
        #endregion

        #region -- LoanTypeSplit_Read --
        /// <summary>
        /// Supplies rows for the split-detail grid. It returns a saved request's own split rows
        /// when they exist, otherwise fresh rows generated from the loan type's split template.
        /// Without a loan type it returns an empty grid result.
        /// </summary>
        public ActionResult LoanTypeSplit_Read(DataSourceRequest request, int? loanTypeCode, int? loanRequestId)
        {
            if (loanTypeCode == null)
                return Json(new List<LoanRequestSplitDetailModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

            // A lifted comparison with null is false, so a null, zero or negative id goes straight
            // to the template rows.
            if (loanRequestId > 0 && loanRequestId != null)
            {
                var loanRequestRepository = new LoanRequestRepository(ConnectionString, CurrentLanguage);
                var result = loanRequestRepository.GetLoanRequestSplitDetail((long)loanRequestId);

                // An existing request that has no stored split rows also falls back to the
                // template, so editing it shows the loan type's default rows.
                if (result != null && result.Count > 0)
                {
                    return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
                }
            }

            var loanTypeRepository = new LoanTypeRepository(ConnectionString, CurrentLanguage);
            var resultLoanTypeSplit = loanTypeRepository.GetLoanTypeSplit((int)loanTypeCode);

            // Template rows become request rows. A non-installment part is fixed to one
            // installment due in the server's current month and year. An installment part starts
            // with 0 installments and no year or period, capped by the template's
            // MaxInstallmentsCount.
            List<LoanRequestSplitDetailModel> LoanRequestSplitDetail = resultLoanTypeSplit.Select(x =>
                new LoanRequestSplitDetailModel
                {
                    LoanPercentage = x.LoanPercentage,
                    CalculateNumber = x.CalculateNumber,
                    IsInstallment = x.IsInstallment,
                    MaxInstallmentsCount = (x.IsInstallment == false ? 1 : x.MaxInstallmentsCount),
                    InstallmentsCount = (x.IsInstallment == false ? 1 : 0),
                    PYear = (x.IsInstallment == false ? DateTime.Now.Year : 0),
                    Period = (x.IsInstallment == false ? DateTime.Now.Month : 0)

                }).ToList();

            // The generated rows have no database key yet, so they are numbered 1, 2, 3 in
            // template order to give each row a distinct LoanRequestSplitDetailCode.
            int LoanRequestSplitDetailCode = 0;

            LoanRequestSplitDetail.ForEach(x => { LoanRequestSplitDetailCode++; x.LoanRequestSplitDetailCode = LoanRequestSplitDetailCode; });

            return Json(LoanRequestSplitDetail.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion        

        #region -- ValidateLoanRequest --
        /// <summary>
        /// Runs the business rules for the posted request without saving anything. Rules are
        /// checked in a fixed order and the method returns at the first failure with success false
        /// and that rule's message, or success true when every rule passes.
        /// </summary>
        [HttpPost]
        public ActionResult ValidateLoanRequest(LoanRequestModel loanRequest)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.LoanRequestSave))
                return View(UnAuthorized);
            // An existing request can be revalidated only while it has no approval, has MainType 0
            // and was added by the current user, the same lock that the GET Save shows as
            // CantEdit.
            if (loanRequest.LoanRequestId != null)
            {
                var loanRequestRepository = new LoanRequestRepository(ConnectionString, CurrentLanguage);

                LoanRequestModel loanRequestModel = loanRequestRepository.GetDetailsById(loanRequest.LoanRequestId.GetValueOrDefault());

                if (loanRequestModel.HaveAnyApproval || loanRequestModel.MainType != 0 || loanRequestModel.RecordAddBy != CurrentUser.UserCode)
                    return Json(new { success = false, message = WFCommonRes.MsgCantEditRequestHaveAction });
            }

            // Model binding errors are checked after the edit lock, so a locked request reports
            // the lock message even when its fields are also invalid.
            if (!ModelState.IsValid)
            {
                return Json(new { success = false, message = GetModelError() });
            }
            var repLoanType = new LoanTypeRepository(ConnectionString, CurrentLanguage);
            // Both the loan type header, which holds the category and the split flag, and its
            // detail settings, which hold limits and guarantor and repeat rules, are read. A
            // missing LoanTypeCode becomes 0 through GetValueOrDefault.
            var loanTypeById = repLoanType.GetByLoanTypeById(loanRequest.LoanTypeCode.GetValueOrDefault());
            var loanTypeDedtial = repLoanType.GetLoanTypeDetials(loanRequest.LoanTypeCode.GetValueOrDefault());

            // For category 3 types whose detail asks to display a deduction-start month, a request
            // without a Period is rejected.
            if (loanRequest.Period == null && loanTypeById.LoanCategoryCode == 3 && loanTypeDedtial.DisplayMonthToStartLoanDeduct)
            {
                return Json(new { success = false, message = LoanRequestRes.MonthToStartLoanDeductRequired });
            }

            // PYear is cleared on the bound model for every other category, so the duplicate,
            // yearly and repeat checks below see no year for those requests.
            if (loanTypeById.LoanCategoryCode != 3)
            {
                loanRequest.PYear = null;
            }

            #region -- Check if request day is valid --

            // The WFSelectLoanRequestDay setting switches between a fixed day-of-month rule and
            // the request type's own date rule in RequestTypeRepository. Convert.ToBoolean throws
            // on text other than true or false.
            var isSelectRequestDay = System.Convert.ToBoolean(ERPWeb.Helper.CommonHelper.GetConfigParameter("WFSelectLoanRequestDay").ConfigValue);

            if (isSelectRequestDay)
            {
                var requestDate = loanRequest.RequestDate.Date;
                // Worked example with WFLoanRequestDay set to 20: a request dated the 15th fails,
                // and one dated the 25th passes only if its month equals the server's current
                // month, so the 25th of last month also fails.
                var loanRequestDay = System.Convert.ToInt32(ERPWeb.Helper.CommonHelper.GetConfigParameter("WFLoanRequestDay").ConfigValue);
                var date = requestDate.Day;
                var month = requestDate.Month;
                var msg = string.Format(LoanRequestRes.MsgLoanRequestDayNotValid, loanRequestDay);
                if (date < loanRequestDay)
                {
                    return Json(new { success = false, message = msg });
                }
                if (date >= loanRequestDay)
                {
                    if (month != DateTime.Now.Month)
                    {
                        return Json(new { success = false, message = msg });
                    }
                }
            }
            else
            {
                //Check if user may Ignore request day rule

                if (!CheckAuthorization((int)(WorkFlowPrivileges.LoanRequestValidationIgnoreRequestDay)))
                {
                    // Without the fixed-day setting, users lacking the ignore-request-day
                    // privilege must have a request date that RequestDateIsValid accepts against
                    // the server's current date for the loan request type. Holders of that
                    // privilege skip the date check entirely.
                    var requestDate = loanRequest.RequestDate.Date;
                    var today = System.DateTime.Now.Date;

                    int requestTypeCode = (int)RequestType.LoanRequest;

                    var rep = new RequestTypeRepository(ConnectionString, CurrentLanguage);

                    var dateIsValid = rep.RequestDateIsValid(requestDate, today, requestTypeCode);
                    if (!dateIsValid)
                    {
                        string Message = WFCommonRes.MsgRequestDateNotValid;
                        return Json(new { success = false, message = Message });
                    }
                }

            }

            #endregion

            var loanRequestRepo = new LoanRequestRepository(ConnectionString, CurrentLanguage);
            // Overlap is judged by the repository by comparing the posted request with all of this
            // employee's existing loan requests, which are fetched first and passed in.
            var employeeLoanRequests = loanRequestRepo.GetEmployeeLoanRequests(loanRequest.EmployeeId);
            var haveOverlappedRequests = loanRequestRepo.CheckDuplicateLoanRequest(loanRequest, employeeLoanRequests);
            if (haveOverlappedRequests)
            {
                return Json(new { success = false, message = LoanRequestRes.MsgEmployeeHaveOverlappedRequests });
            }

            var employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // The employee record supplies the hiring date, the salary totals and the contract end
            // that the checks below depend on.
            var employeeModel = employeeRepository.GetById(loanRequest.EmployeeId);
            // HiringFromMonthCount sets a minimum service length; for example, a value of 6
            // rejects an employee for whom GetMonthsBetween from hiring to now gives 4. A missing
            // hiring date becomes DateTime.MinValue through GetValueOrDefault.
            if (loanTypeDedtial.HiringFromMonthCount != null)
            {
                var monthsCountToHiring = GetMonthsBetween(employeeModel.HiringDate.GetValueOrDefault(), DateTime.Now);
                if (loanTypeDedtial.HiringFromMonthCount > monthsCountToHiring)
                {
                    return Json(new { success = false, message = string.Format(LoanRequestRes.MsgEmployeeHiringFromMonthCountNotValid, loanTypeDedtial.HiringFromMonthCount) });
                }
            }

            #region Check Maximum Loan Limit
            // Category 2 rules: the earliest day of month a request may be made, how many such
            // loans are allowed per month and per year, the installment cap for non-split types,
            // and a maximum amount as a percentage of a salary base.
            if (loanTypeById.LoanCategoryCode == 2)
            {
                double? loanSalary;
                // The salary base depends on LoanDependOnCode: 2 uses TotalSalary, 3 uses
                // StandardNet, and any other value sums the employee's salary items whose band
                // code is listed in the comma-separated SalaryItems.
                if (loanTypeDedtial.LoanDependOnCode == 2)
                {
                    loanSalary = employeeModel.TotalSalary;
                }
                else if (loanTypeDedtial.LoanDependOnCode == 3)
                {
                    loanSalary = employeeModel.StandardNet;
                }
                else
                {
                    var templateItemCodeContent = loanTypeDedtial.SalaryItems;

                    // Band codes are matched as strings after splitting on commas, so each entry
                    // must equal a band code's ToString() exactly to be counted.
                    var bandCodes = templateItemCodeContent.Split(',');

                    var employeeSalaryDetails = employeeRepository.GetEmployeeSalaryDetails(loanRequest.EmployeeId);

                    loanSalary = employeeSalaryDetails.Where(s => bandCodes.Contains(s.BandCode.ToString()))
                        .Sum(s => s.ItemValue);
                }

                // Missing settings become 0 through GetValueOrDefault. A zero starting day lets
                // every day pass, while zero monthly or yearly limits reject every request,
                // because any count is at least 0.
                var monthlyStartingFrom = loanTypeDedtial.LoanMonthlyStartingFrom.GetValueOrDefault();
                var monthlyNumberPerMonth = loanTypeDedtial.LoanMonthlyNumberPerMonth.GetValueOrDefault();
                var monthlyNumberPerYear = loanTypeDedtial.MaxLoanMonthlyNumberPerYear.GetValueOrDefault();
                // A null MaxNumberForInstallmentsCount gives 0, so any positive installment count
                // fails the non-split installment check.
                var loanInstallmentsCount = loanTypeDedtial.MaxNumberForInstallmentsCount == null ? 0 : loanTypeDedtial.MaxNumberForInstallmentsCount.GetValueOrDefault();
                var loanPercentage = loanTypeDedtial.LoanMonthlyPercentageFromSalary.GetValueOrDefault();

                if (loanRequest.RequestDate.Day < monthlyStartingFrom)
                {
                    return Json(new { success = false, message = string.Format(LoanRequestRes.MsgLoansMonthlyStartingFrom, monthlyStartingFrom) });
                }
                // The per-month count receives the request's own id along with the employee and
                // date, while the per-year count below is called with only the employee and date.
                var monthlyRequestPerMonth = loanRequestRepo.GetEmployeeLoanMonthlyRequestPerMonth(loanRequest.EmployeeId, loanRequest.RequestDate, loanRequest.LoanRequestId);
                if (monthlyRequestPerMonth >= monthlyNumberPerMonth)
                {
                    return Json(new { success = false, message = string.Format(LoanRequestRes.MsgLoansMonthlyNumberPerMonth, monthlyNumberPerMonth) });
                }
                int monthlyRequestPerYear = loanRequestRepo.GetEmployeeLoanMonthlyRequestPerYear(loanRequest.EmployeeId, loanRequest.RequestDate);
                if (monthlyRequestPerYear >= monthlyNumberPerYear)
                {
                    return Json(new { success = false, message = string.Format(LoanRequestRes.MsgLoansMonthlyNumberPerYear, monthlyNumberPerYear) });
                }
                if (loanTypeById.IsSplitLoan == false)
                {
                    if (loanRequest.NumberOfInstallments > loanInstallmentsCount)
                    {
                        return Json(new { success = false, message = string.Format(LoanRequestRes.MsgNumberForInstallmentsCount, loanInstallmentsCount) });
                    }
                }

                // Worked example: a salary base of 10000 with LoanMonthlyPercentageFromSalary 50
                // allows up to 5000, so a 6000 request fails. A null salary base makes the ceiling
                // null, and comparing with null is false, so the amount check then passes.
                var loanMonthlyStartAmount = loanSalary * loanPercentage / 100;

                if (loanRequest.LoanAmount > loanMonthlyStartAmount)
                {
                    // Users holding this employee in UserEmployeesFullOption see the computed
                    // ceiling in the message; everyone else gets a message without the amount.
                    if (CurrentUser.UserEmployeesFullOption.Contains(loanRequest.EmployeeId))
                    {
                        return Json(new { success = false, message = string.Format(LoanRequestRes.MsgLoansMonthlyPercentageFromSalary, loanMonthlyStartAmount) });
                    }
                    else
                    {
                        return Json(new { success = false, message = LoanRequestRes.MsgOvertakeLoansMonthlyPercentageFromSalary });
                    }
                }
            }

            // Category 3 rules, in order: yearly count, installment cap, a salary-multiple
            // ceiling, an absolute ceiling, a percentage ceiling whose base can be one month's
            // salary, twelve salaries or the remaining contract months, then the guarantor and
            // repeat-loan rules.
            if (loanTypeById.LoanCategoryCode == 3)
            {
                // Starts at 0 here, unlike category 2. When no salary base applies, the
                // salary-multiple ceiling is 0 and rejects any positive amount, while the
                // percentage ceiling is skipped because that check requires it to be above 0.
                double? loanSalary = 0;
                if (loanTypeDedtial.LoanDependOnCode == 2)
                {
                    loanSalary = employeeModel.TotalSalary;
                }
                else if (loanTypeDedtial.LoanDependOnCode == 3)
                {
                    loanSalary = employeeModel.StandardNet;
                }
                else if (loanTypeDedtial.SalaryItems != null)
                {
                    var templateItemCodeContent = loanTypeDedtial.SalaryItems;

                    var bandCodes = templateItemCodeContent.Split(',');

                    var employeeSalaryDetails = employeeRepository.GetEmployeeSalaryDetails(loanRequest.EmployeeId);

                    loanSalary = employeeSalaryDetails.Where(s => bandCodes.Contains(s.BandCode.ToString()))
                        .Sum(s => s.ItemValue);
                }

                var loanAnnualNumberPerYear = loanTypeDedtial.LoanAnnualNumberPerYear.GetValueOrDefault();
                var loanAnnuaNumberInstallments = loanTypeDedtial.LoanAnnuaNumberInstallments.GetValueOrDefault();
                var loanAnnuaMaximumExceedSalary = loanTypeDedtial.LoansAnnuaMaximumExceedSalary.GetValueOrDefault();
                var loanAnnuaMaximumExceedAmount = Convert.ToDouble(loanTypeDedtial.LoansAnnuaMaximumExceedAmount);
                var hasGuarantor = loanTypeDedtial.HasGuarantor;
                var maximumLoanpercent = loanTypeDedtial.MaximumLoanpercent;
                var loanAnnualNumberPerYearRequest = loanRequestRepo.GetEmployeeLoanAnnualRequestPerYear(loanRequest);

                // The yearly limit compares the repository count with LoanAnnualNumberPerYear; a
                // count equal to the limit already fails, so a limit of 2 allows a third request
                // only when fewer than 2 exist.
                if (loanAnnualNumberPerYearRequest >= loanAnnualNumberPerYear)
                {
                    return Json(new { success = false, message = string.Format(LoanRequestRes.MsgLoansAnnualNumberPerYear, loanAnnualNumberPerYear) });
                }
                if (loanRequest.NumberOfInstallments > loanAnnuaNumberInstallments)
                {
                    return Json(new { success = false, message = string.Format(LoanRequestRes.MsgloansAnnuaNumberOfInstallments, loanAnnuaNumberInstallments) });

                }
                // Worked example: a salary base of 8000 and LoansAnnuaMaximumExceedSalary 3 give a
                // ceiling of 24000. The same setting is used again below as the fallback contract
                // length in months.
                double? loanAnnuaMaximumExceedSalaryRequest = loanSalary * loanAnnuaMaximumExceedSalary;

                if (loanRequest.LoanAmount > loanAnnuaMaximumExceedSalaryRequest)
                {
                    if (CurrentUser.UserEmployeesFullOption.Contains(loanRequest.EmployeeId))
                    {
                        return Json(new { success = false, message = string.Format(LoanRequestRes.MsgLoansAnnuaMaximumExceedSalary, loanAnnuaMaximumExceedSalaryRequest) });
                    }
                    else
                    {
                        return Json(new { success = false, message = LoanRequestRes.MsgLoansOvertakeAnnuaMaximumExceedSalary });
                    }
                }
                // Checked after the salary multiple, so when both ceilings are exceeded the
                // salary-multiple message is returned. This check reuses that message's text with
                // the absolute amount filled in.
                if (loanRequest.LoanAmount > loanAnnuaMaximumExceedAmount)
                {
                    return Json(new { success = false, message = string.Format(LoanRequestRes.MsgLoansAnnuaMaximumExceedSalary, loanAnnuaMaximumExceedAmount) });
                }
                var loanPercentFromSalaryTypeCode = loanTypeDedtial.LoanPercentFromSalaryTypeCode;
                // The default base is one month of salary. LoanPercentFromSalaryTypeCode 2
                // replaces it with twelve months, and 3 replaces it with the number of contract
                // months.
                var loanMonthlyStartAmount = loanSalary * maximumLoanpercent / 100;

                if (loanPercentFromSalaryTypeCode == 2)
                {
                    // Worked example: a salary of 5000 times 12 gives 60000, and a
                    // MaximumLoanpercent of 25 caps the loan at 15000.
                    var contractPeriodForThirteenSalary = loanSalary * 12;
                    loanMonthlyStartAmount = (contractPeriodForThirteenSalary * maximumLoanpercent) / 100;

                }
                else if (loanPercentFromSalaryTypeCode == 3)
                {
                    // The month count from the contract end to now comes from GetMonthsBetween. An
                    // employee without a contract end uses LoansAnnuaMaximumExceedSalary as the
                    // month count, so 4000 times 10 months at 50 percent gives 20000.
                    int contractPeriod = 0;
                    if (employeeModel.ContractExpireDate != null)
                    {
                        contractPeriod = GetMonthsBetween(employeeModel.ContractExpireDate.GetValueOrDefault(), DateTime.Now);
                    }
                    else
                    {
                        contractPeriod = loanAnnuaMaximumExceedSalary;
                    }
                    var contractPeriodForSalary = loanSalary * contractPeriod;

                    loanMonthlyStartAmount = (contractPeriodForSalary * maximumLoanpercent) / 100;
                }

                // A ceiling of 0 or null turns this check off, for example when MaximumLoanpercent
                // is 0 or no salary base was found.
                if (loanRequest.LoanAmount > loanMonthlyStartAmount && loanMonthlyStartAmount > 0)
                {
                    if (CurrentUser.UserEmployeesFullOption.Contains(loanRequest.EmployeeId))
                    {
                        return Json(new { success = false, message = string.Format(LoanRequestRes.MsgLoansMonthlyPercentageFromSalary, loanMonthlyStartAmount) });
                    }
                    else
                    {
                        return Json(new { success = false, message = LoanRequestRes.MsgOvertakeLoansMonthlyPercentageFromSalary });
                    }
                }

                // A type that requires a guarantor rejects a request without GuarantorCode. The
                // guarantor's service length and yearly guarantee count are checked only when a
                // guarantor is given and the matching setting exists.
                if (loanRequest.GuarantorCode == null && hasGuarantor)
                {
                    return Json(new { success = false, message = LoanRequestRes.GuarantorRequired });
                }
                if (loanRequest.GuarantorCode != null && loanTypeDedtial.HiringGuarantorFromMonthCount != null)
                {
                    // The guarantor is loaded as an employee so that the same hiring-month rule
                    // used for the requester can be applied to them.
                    var employeeGuarantorModel = employeeRepository.GetById(loanRequest.GuarantorCode.GetValueOrDefault());

                    var monthsCountToHiring = GetMonthsBetween(employeeGuarantorModel.HiringDate.GetValueOrDefault(), DateTime.Now);

                    if (loanTypeDedtial.HiringGuarantorFromMonthCount > monthsCountToHiring)
                    {
                        return Json(new { success = false, message = string.Format(LoanRequestRes.MsgGuarantorHiringFromMonthCountNotValid, loanTypeDedtial.HiringGuarantorFromMonthCount) });
                    }
                }

                if (loanRequest.GuarantorCode != null && loanTypeDedtial.GuaranteeEmployeeCountYear != null)
                {
                    // The repository counts the guarantees this guarantor already holds; reaching
                    // GuaranteeEmployeeCountYear fails, so 2 existing guarantees with a limit of 2
                    // block a third.
                    var countOfGuarante = loanRequestRepo.GetGuaranteeLoanAnnualCountPerYear(loanRequest.GuarantorCode.GetValueOrDefault());

                    if (countOfGuarante >= loanTypeDedtial.GuaranteeEmployeeCountYear)
                    {
                        return Json(new { success = false, message = string.Format(LoanRequestRes.MsgGuaranteeEmployeeCountYear, loanTypeDedtial.GuaranteeEmployeeCountYear) });
                    }
                }

                if (loanTypeDedtial.NoLoanDuringGuaranteeEmployee)
                {
                    // With NoLoanDuringGuaranteeEmployee set, an employee whom the repository
                    // reports as a guarantor at the request date cannot request this loan. The
                    // request id and date are passed for that check.
                    bool isGuarante = loanRequestRepo.EmployeeIsGuarantee(loanRequest.LoanRequestId, loanRequest.EmployeeId, loanRequest.RequestDate);

                    if (isGuarante)
                    {
                        return Json(new { success = false, message = LoanRequestRes.MsgEmployeeCantLoanInPeriodGuarantee });
                    }
                }
                if (loanTypeDedtial.RepeatLoan != null)
                {
                    DateTime? dateToValid;
                    // RepeatLoan holds the repeat policy and RepeatNumber its count. When
                    // CheckEmployeeHaveRepeatLoan returns true, it also returns through
                    // dateToValid the date shown in the message.
                    if (loanRequestRepo.CheckEmployeeHaveRepeatLoan((int)loanTypeDedtial.RepeatLoan, loanTypeDedtial.RepeatNumber, loanRequest, out dateToValid))
                    {
                        // NeverRepeat gets a flat refusal. Every other policy shows the allowed
                        // date as dd-MM-yyyy, which becomes 01-01-0001 if the repository left
                        // dateToValid null.
                        switch (loanTypeDedtial.RepeatLoan)
                        {
                            case (short)RepeatLoanModel.NeverRepeat:

                                return Json(new { success = false, message = LoanRequestRes.MsgCantRepeatThisLoan });

                            default:

                                return Json(new { success = false, message = string.Format(LoanRequestRes.MsgCantRepeatThisLoanBeforDate, dateToValid.GetValueOrDefault().ToString("dd-MM-yyyy")) });
                        }
                    }
                }

            }

            #endregion Check Maximum Loan Limit

            // Applies to every category. With more than one installment and a type that forbids
            // installments past the contract end, the month of the last installment must not be
            // after the contract's end month.
            if (loanRequest.NumberOfInstallments > 1)
            {
                if (loanTypeDedtial.LoanInstallmentsExceedEmployeeContractEnd == false)
                {
                    // Both dates are cut to the first of their month, so only whole months are
                    // compared. No contract end becomes DateTime.MaxValue, which always passes.
                    DateTime? contractExpireDate = employeeModel.ContractExpireDate != null ? new DateTime(employeeModel.ContractExpireDate.Value.Year, employeeModel.ContractExpireDate.Value.Month, 1) : DateTime.MaxValue; ;
                    // Worked example: a request on 15 March with 12 installments ends in February
                    // of the next year through AddMonths(11). A contract ending in January of that
                    // year fails, and one ending in February passes.
                    DateTime dateOfFinishLoanInstallment = loanRequest.RequestDate.AddMonths(loanRequest.NumberOfInstallments - 1);
                    DateTime loanInstallmentsDate = new DateTime(dateOfFinishLoanInstallment.Year, dateOfFinishLoanInstallment.Month, 1);
                    if (contractExpireDate < loanInstallmentsDate)
                    {
                        return Json(new { success = false, message = LoanRequestRes.MsgLoanInstallmentsExceedContractEndDate });
                    }
                }
            }

            // For split loans outside category 1, no split row may start in an earlier month of
            // the current server year; rows for a later year pass whatever their month.
            // LoanRequestSplitDetail must not be null here, or the loop throws.
            if (loanTypeById.LoanCategoryCode != 1 && loanTypeById.IsSplitLoan)
            {
                foreach (var item in loanRequest.LoanRequestSplitDetail)
                {
                    if (item.Period < DateTime.Now.Month && item.PYear == DateTime.Now.Year)
                    {
                        return Json(new { success = false, message = LoanRequestRes.MonthStartLoanShoudBeEqualOrMoreThanCurrentMonth });
                    }
                }
            }

            // Success only means no rule failed; nothing has been written to the database yet.
            return Json(new { success = true });
        }
        #endregion

        #region -- Save --
        /// <summary>
        /// Writes the request and its approval signatures in one transaction, then notifies signers
        /// and logs after the commit. The business rules are checked in ValidateLoanRequest; this
        /// action rechecks only the privilege and the edit lock.
        /// </summary>
        [HttpPost]
        public ActionResult Save(LoanRequestModel loanRequest)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.LoanRequestSave))
                return View(UnAuthorized);

            bool saveSucceeded;
            string message = string.Empty;
            var lstMailAddresses = new List<EmployeeModel>();
            // Whether the request is new is decided from the missing id before saving.
            // SaveLoanRequest then fills LoanRequestId, so the code below relies on this flag
            // rather than on the id.
            bool isAdd = !loanRequest.LoanRequestId.HasValue;
            LoanRequestModel oldEntity = null;
            // Filled by the signature builders with the users who should be notified first, and
            // passed on to the mobile notification.
            List<int> userIdz = new List<int>();

            if (!isAdd)
            {
                // From the signing screen only a signer of the request may save. Otherwise the
                // same lock as the GET Save applies: no approval, MainType 0 and a request the
                // current user added.
                if (loanRequest.DisplayFromSig)
                {
                    if (!IsRequestSigner(loanRequest.LoanRequestId.GetValueOrDefault()))
                        return Json(new { success = false, message = WFCommonRes.MsgCantEditRequestHaveAction });
                }
                else
                {
                    var existingRequest = new LoanRequestRepository(ConnectionString, CurrentLanguage).GetDetailsById(loanRequest.LoanRequestId.GetValueOrDefault());

                    if (existingRequest.HaveAnyApproval || existingRequest.MainType != 0 || existingRequest.RecordAddBy != CurrentUser.UserCode)
                        return Json(new { success = false, message = WFCommonRes.MsgCantEditRequestHaveAction });
                }
            }


            var repLoanType = new LoanTypeRepository(ConnectionString, CurrentLanguage);
            var loanTypeById = repLoanType.GetById(loanRequest.LoanTypeCode.GetValueOrDefault());

            // Only the first detail row of the loan type is used for the date-edit flag and the
            // guarantor-approval setting below.
            var loanTypeDedtial = loanTypeById.LoanTypeDetialsNavigation.FirstOrDefault();

            // For LoanType.LoanRefundable types whose date cannot be edited, the Hijri date is
            // recomputed on the server from RequestDate rather than kept from the posted form.
            if (loanRequest.LoanTypeCode.GetValueOrDefault() == (int)LoanType.LoanRefundable &&
                loanTypeDedtial.CanEditLoanDate == false)
            {
                loanRequest.RequestDateHijri = DateUtilities.ConvertDateToHijri(loanRequest.RequestDate, 0);
            }

            if (loanRequest.RequestsFiles != null && loanRequest.RequestsFiles.Count > 0)
            {
                // Each attachment is tagged with the loan request type before SaveListAttachment
                // stores it.
                loanRequest.RequestsFiles.ForEach(p => p.RequestTypeCode = (int)RequestType.LoanRequest);
            }

            // The band code always comes from the loan type, replacing whatever value was posted.
            loanRequest.LoanBandCode = loanTypeById.LoanBandCode;

            if (!isAdd && AppSettings.AuditingDataEnabled)
            {
                var loanRequestRepository = new LoanRequestRepository(ConnectionString, CurrentLanguage);

                // The old state is read before the transaction starts so that the audit log can
                // record both before and after values.
                oldEntity = loanRequestRepository.GetByIdForlogData(loanRequest.LoanRequestId.GetValueOrDefault());
            }

            #region Transaction

            // Writing the request row, the attachments, the signature reset and the new signatures
            // share this ambient transaction. If Complete is not reached, disposing the scope
            // rolls back the database work done inside it.
            using (var scope = new TransactionScope(TransactionScopeOption.Required))
            {
                // Every save, whether add or edit, resets the status to unapproved.
                loanRequest.RequesStatus = (byte)RequestStatus.UnApproved;

                saveSucceeded = SaveLoanRequest(loanRequest, ref message);

                // Saving from the signing screen only updates the request row; attachments and
                // signatures are left as they were.
                if (saveSucceeded && !loanRequest.DisplayFromSig)
                {
                    #region -- Request Attachments --

                    bool attachmentSucceeded = SaveListAttachment(loanRequest);

                    if (!attachmentSucceeded)
                    {
                        // Returning here leaves the scope without Complete, so the request row
                        // saved above is rolled back as well.
                        return Json(new { success = false, message = ValidationMessageRes.FileNotSaved });
                    }

                    #endregion Request Attachments

                    // On an edit the existing signatures are deleted and isAdd is set to true, so
                    // the builders below create a whole new chain and the later Firebase branch
                    // runs as it does for a new request.
                    if (!isAdd)
                    {
                        LoanRequestRepository loanRequestRepository = new LoanRequestRepository(ConnectionString, CurrentLanguage);

                        loanRequestRepository.DeleteRequestSig(loanRequest.LoanRequestId.GetValueOrDefault());

                        isAdd = true;

                    }
                    // When a guarantor must approve, SaveGuarantorEmployee puts the guarantor
                    // first at step 0, followed by the track lines; otherwise the track alone is
                    // built.
                    if (loanRequest.GuarantorCode != null && loanTypeDedtial.GuarantorApprovalRequired)
                    {
                        saveSucceeded = SaveGuarantorEmployee(loanRequest, isAdd, ref message, ref lstMailAddresses, ref userIdz);
                    }
                    else
                    {
                        saveSucceeded = SaveRequestSignatures(loanRequest, isAdd, ref message, ref lstMailAddresses, ref userIdz);
                    }

                }

                // Complete is called only when every step succeeded; otherwise disposing the scope
                // rolls back all writes made inside it.
                if (saveSucceeded)
                    scope.Complete();
            }

            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // The request type's settings decide below whether email and mobile notifications are
            // sent.
            var requestTypeModel = requestTypeRepository.GetById((int)RequestType.LoanRequest);

            // send Emails after commit transaction

            if (saveSucceeded && !loanRequest.DisplayFromSig)
            {
                // Emails are sent after the commit, so a rolled-back save sends nothing.
                // lstMailAddresses holds the signers collected while the chain was built.
                if (requestTypeModel.SendEmailNotification)
                {
                    EmailTemplateModel SigTemplateModel = GetEmailTemplateForRequest(loanRequest, EmailTemplateCodes.LoanRequestWillBeSentForSignature, lstMailAddresses);

                    SendMailWithEmbeddedImagesAsync(RequestType.LoanRequest, loanRequest.TrackCode, lstMailAddresses, null, null, SigTemplateModel.Subject, SigTemplateModel.Body, loanRequest.LoanRequestId.GetValueOrDefault(), null);
                }

                // This success message is set even when the request type has email notifications
                // turned off.
                message = ValidationMessageRes.SaveSuccessWithSendingEmail;

                if (AppSettings.AuditingDataEnabled)
                {
                    // LogDataSave compares the old entity with a fresh read of the saved request
                    // on a background thread.
                    LogDataSave(loanRequest.LoanRequestId.GetValueOrDefault(), oldEntity);
                }
            }
            // isAdd is true here for normal edits too, because it was set after the signatures
            // were reset. An edit from the signing screen keeps it false and skips notifications.
            if (saveSucceeded && isAdd)
            {
                if (requestTypeModel.IsMobile)
                {
                    //Send Firebase notification
                    LoanRequestSignatureRepository repository = new LoanRequestSignatureRepository(ConnectionString, CurrentLanguage);

                    // The id of the signature to notify first is attached to the notification
                    // payload together with step number 1.
                    var signatureId = repository.GetSignatureIdForNotificationFirstSign(loanRequest.LoanRequestId.GetValueOrDefault());

                    FirebaseNotificationCommenModel firebaseNotification = new FirebaseNotificationCommenModel()
                    {
                        UserIdz = userIdz,
                        RequestType = (int)RequestType.LoanRequest,
                        TrackCode = loanRequest.TrackCode,
                        MailingList = lstMailAddresses,
                        NotificationTemplateCode = (int)MobileNotificationTemplateCodes.WillBeSentForSignature,
                        SignatureLink = GetSignatureLink((int)RequestType.LoanRequest, loanRequest.LoanRequestId.GetValueOrDefault()),
                        FirebaseRequestDataModel = new FirebaseRequestDataModel()
                        {
                            RequestId = loanRequest.LoanRequestId.GetValueOrDefault(),
                            SignatureId = signatureId,
                            RequestType = (int)RequestType.LoanRequest,
                            StepNumber = 1,
                        }
                    };

                    SendFirebaseNotification(loanRequest, firebaseNotification);
                }

                StartWorkFlowHub(RequestType.LoanRequest);
            }
            if (loanRequest.DisplayFromSig)
                message = ValidationMessageRes.SaveSuccess;
            #endregion

            return Json(new { success = saveSucceeded, message = message });
        }
        #region request Files

        /// <summary>
        /// Wraps the attachment save and turns any exception into false, which makes Save return
        /// FileNotSaved and roll back the request row.
        /// </summary>
        private bool SaveListAttachment(LoanRequestModel model)
        {
            try
            {
                SaveRequestsAttachments(model.RequestsFiles, model.LoanRequestId.GetValueOrDefault(), RequestType.LoanRequest, false);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region -- LogDataSave --
        /// <summary>
        /// The request, user code and connection strings are copied into locals on the request
        /// thread, so the logging thread works from these copies rather than from the controller's
        /// per-request members.
        /// </summary>
        private void LogDataSave(long loanRequestId, LoanRequestModel oldEntity)
        {
            var req = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            // The thread re-reads the saved request as the new entity. A null old entity marks an
            // insert and anything else an update, with matching English and Arabic remarks.
            var thread = new System.Threading.Thread((t) =>
            {
                var loanRequestRepository = new LoanRequestRepository(connectionString, CurrentLanguage);

                var newEntity = loanRequestRepository.GetByIdForlogData(loanRequestId);


                var loggingModel = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? string.Format("Inserting Loan request for Employee {0}", newEntity.EmployeeId) : string.Format("Updating Loan request for Employee {0}", newEntity.EmployeeId),
                    RemarksAr = oldEntity == null ? string.Format("إضافة طلب سلفة للموظف {0}", newEntity.EmployeeId) : string.Format("تعديل طلب سلفة للموظف {0}", newEntity.EmployeeId),
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                };
                LogAsync(req, userCode, SystemMenus.LoanRequest, new List<LoggingModel> { loggingModel }, connectionString, loggingConnectionString);
            });

            // Background threads do not keep the process alive, so a log still pending when the
            // process shuts down is not written.
            thread.IsBackground = true;
            thread.Start();


        }
        #endregion

        #region -- SaveLoanRequest --
        /// <summary>
        /// Writes the request row and reports the outcome as a bool, with any message set through
        /// errorMessage. Exceptions are logged and turned into GeneralError, so Save then skips
        /// Complete and rolls back.
        /// </summary>
        private bool SaveLoanRequest(LoanRequestModel loanRequest, ref string errorMessage)
        {
            try
            {
                string country = CurrentCountry;
                // Stores the amount spelled out in Arabic and in English for the current country's
                // currency. A null LoanAmount throws on the decimal cast and ends in the catch
                // with GeneralError.
                loanRequest.LoanArabicAmount = SST.Utilities.CurrencyNumbering.Convert((decimal)loanRequest.LoanAmount, Convert.ToInt32(SST.Utilities.Currency.Arabic), country);
                loanRequest.LoanEnglishAmount = SST.Utilities.CurrencyNumbering.Convert((decimal)loanRequest.LoanAmount, Convert.ToInt32(SST.Utilities.Currency.English), country);
                using (var loanRequestRepository = new LoanRequestRepository(ConnectionString, CurrentLanguage))
                {
                    if (loanRequest.LoanRequestId != null)
                        loanRequestRepository.Edit(loanRequest);
                    else
                    {
                        // Add returns the new id, which is written back so the attachments,
                        // signatures, notifications and logs that follow all use it.
                        loanRequest.LoanRequestId = loanRequestRepository.Add(loanRequest);
                    }

                    // An OperationResult of 0 or less counts as failure for both Edit and Add.
                    if (loanRequestRepository.OperationResult <= 0)
                    {
                        errorMessage = ValidationMessageRes.SaveFailed;
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Loan Request Error");
                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }
        }
        #endregion

        #region -- SaveRequestSignatures --

        /// <summary>
        /// Looks up a security user's login name for the inactive-user and inactive-delegate
        /// messages.
        /// </summary>
        private string GetUserName(int userId)
        {
            var repository = new SecurityUserRepository(ConnectionString, CurrentLanguage);

            return repository.GetById(userId).UserName;
        }
        /// <summary>
        /// Builds the request's signature chain from its approval track and stores it, and also
        /// collects who is emailed and who is notified first. In an ordered track only the first
        /// step's signer is emailed and later signers are stored with Turn 2; in an unordered track
        /// every line gets Turn 0 and every signer is emailed.
        /// </summary>
        private bool SaveRequestSignatures(LoanRequestModel loanRequest, bool isAdd, ref string errorMessage, ref List<EmployeeModel> lstMailAddresses, ref List<int> userIdz)
        {
            try
            {
                // WFDeleteSignatureAndAddInRequestModified lets signatures be written even when
                // isAdd is false; without it, such calls only fill the mail list.
                bool deleteSignatureAndAddInRequestModified = System.Convert.ToBoolean(ERPWeb.Helper.CommonHelper.GetConfigParameter("WFDeleteSignatureAndAddInRequestModified").ConfigValue);

                var repository = new TrackRepository(ConnectionString, CurrentLanguage);

                TrackModel trackModelMain = repository.GetById(loanRequest.TrackCode);

                var repEmployee = new EmployeeRepository(ConnectionString, CurrentLanguage);

                var repEmployeeDelegation = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);

                var signatures = new List<LoanRequestSignatureModel>();

                // Counts skipped optional lines so that later steps are renumbered without gaps;
                // for example, with steps 1, 2 and 3 and step 2 skipped, step 3 is stored as step
                // 2.
                int skippedLinesCount = 0;

                if (trackModelMain.IsOrdered)
                {
                    // The line with the lowest step number is the first signer. First throws on a
                    // track without lines, which ends in the catch with GeneralError.
                    var trackDetail =
                        trackModelMain.WF_TrackDetail.OrderBy(p => p.StepNumber).First();

                    // Resolves the concrete employee who fills this line's user type for the
                    // requester. The first line cannot be skipped, so a missing employee or one
                    // without a user fails the save.
                    EmployeeModel employeeRequestTracKType = repEmployee.GetEmployeeByUserType(loanRequest.EmployeeId, trackDetail.UserTypeId, trackDetail.UserId);

                    if (employeeRequestTracKType == null || employeeRequestTracKType.UserId == 0)
                    {
                        errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                        return false;
                    }

                    // A replacement returned by GetDelegatorId for the add date takes the first
                    // signer's place. A replacement with no user or an inactive one fails the
                    // save.
                    EmployeeModel exemployeeRelpacementLine = repEmployeeDelegation.GetDelegatorId(loanRequest.RecordAddDate, employeeRequestTracKType.EmployeeCode, RequestType.LoanRequest, loanRequest.EmployeeId);

                    if (exemployeeRelpacementLine != null && exemployeeRelpacementLine.UserId == 0)
                    {
                        errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, trackDetail.UserTypeName);
                        return false;
                    }

                    if (exemployeeRelpacementLine != null && exemployeeRelpacementLine.Active == false)
                    {
                        errorMessage = string.Format(ValidationMessageRes.MsgUserDelegatorNotActive, GetUserName(exemployeeRelpacementLine.UserId.GetValueOrDefault()), trackDetail.UserTypeName);
                        return false;
                    }

                    if (employeeRequestTracKType.Active == false)
                    {
                        errorMessage = string.Format(ValidationMessageRes.MsgUserNotActive, GetUserName(employeeRequestTracKType.UserId.GetValueOrDefault()), trackDetail.UserTypeName);
                        return false;
                    }

                    // To get signatures list to send email
                    lstMailAddresses.Add(exemployeeRelpacementLine ?? employeeRequestTracKType);

                    #region First Signatures
                    // To Add/Update signatures
                    if (isAdd || deleteSignatureAndAddInRequestModified)
                    {
                        // The replacement's user id is used when it has one; a replacement whose
                        // UserId is null falls back to the original signer's user id.
                        var userId = exemployeeRelpacementLine?.UserId ?? employeeRequestTracKType.UserId;

                        signatures.Add(new LoanRequestSignatureModel
                        {
                            UserId = userId,
                            StepNumber = trackDetail.StepNumber,
                            Turn = 0,
                            Approved = 0,
                            LoanRequestId = loanRequest.LoanRequestId.GetValueOrDefault(),
                            UserTypeCode = trackDetail.UserTypeId

                        });
                    #endregion

                        #region Other Signatures
                        // Later lines are added only when the first signature is being written,
                        // and they get no delegation lookup. Skippable lines with no employee or
                        // an inactive one are dropped and counted.
                        foreach (var otherLine in trackModelMain.WF_TrackDetail.Where(p => p.StepNumber > trackDetail.StepNumber))
                        {
                            EmployeeModel employeeOtherTracKType = repEmployee.GetEmployeeByUserType(loanRequest.EmployeeId, otherLine.UserTypeId, otherLine.UserId);

                            if (employeeOtherTracKType == null || employeeOtherTracKType.UserId == 0)
                            {
                                if (otherLine.Skippable)
                                {
                                    skippedLinesCount++;
                                    continue;
                                }

                                errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, otherLine.UserTypeName);
                                return false;
                            }

                            if (employeeOtherTracKType != null && employeeOtherTracKType.Active == false)
                            {
                                if (otherLine.Skippable)
                                {
                                    skippedLinesCount++;
                                    continue;
                                }

                                errorMessage = string.Format(ValidationMessageRes.MsgUserNotActive, GetUserName(employeeOtherTracKType.UserId.GetValueOrDefault()), otherLine.UserTypeName);
                                return false;
                            }

                            // With IgnoreDuplicateUser set, a user already in the chain is not
                            // added again, so one person signs once; otherwise the same user may
                            // appear at several steps.
                            if (employeeOtherTracKType != null && (trackModelMain.IgnoreDuplicateUser == false || signatures.Any(x => x.UserId == employeeOtherTracKType.UserId) == false))
                            {
                                var otherUserId = employeeOtherTracKType.UserId;

                                signatures.Add(new LoanRequestSignatureModel
                                {
                                    UserId = otherUserId,
                                    StepNumber = otherLine.StepNumber - skippedLinesCount,

                                    Approved = 0,
                                    Turn = 2,
                                    LoanRequestId = loanRequest.LoanRequestId.GetValueOrDefault(),
                                    UserTypeCode = otherLine.UserTypeId
                                });
                            }
                        }
                        #endregion
                    }

                }
                else
                {
                    #region All Lines
                    // Every line of an unordered track is handled alike: each gets its own
                    // delegation lookup and may be skipped when it is marked Skippable.
                    foreach (var line in trackModelMain.WF_TrackDetail)
                    {
                        EmployeeModel employeeRequestTracKType = repEmployee.GetEmployeeByUserType(loanRequest.EmployeeId, line.UserTypeId, line.UserId);

                        if (employeeRequestTracKType == null || employeeRequestTracKType.UserId == 0)
                        {
                            if (line.Skippable)
                            {
                                skippedLinesCount++;
                                continue;
                            }

                            errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, line.UserTypeName);

                            return false;
                        }

                        EmployeeModel exemployeeRelpacementLine = repEmployeeDelegation.GetDelegatorId(loanRequest.RecordAddDate, employeeRequestTracKType.EmployeeCode, RequestType.LoanRequest, loanRequest.EmployeeId);

                        if (exemployeeRelpacementLine != null && exemployeeRelpacementLine.UserId == 0)
                        {
                            if (line.Skippable)
                            {
                                skippedLinesCount++;
                                continue;
                            }

                            errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, line.UserTypeName);
                            return false;
                        }

                        // To get signatures list to send email
                        lstMailAddresses.Add(exemployeeRelpacementLine ?? employeeRequestTracKType);

                        if (isAdd || deleteSignatureAndAddInRequestModified)
                        {
                            var userId = exemployeeRelpacementLine?.UserId ?? employeeRequestTracKType.UserId;

                            signatures.Add(new LoanRequestSignatureModel
                            {
                                UserId = userId,
                                StepNumber = line.StepNumber - skippedLinesCount,
                                Approved = 0,
                                Turn = 0,
                                LoanRequestId = loanRequest.LoanRequestId.GetValueOrDefault(),
                                UserTypeCode = line.UserTypeId
                            });
                        }

                    }
                    #endregion

                }

                // An empty chain can occur when isAdd is false and the config flag is off, or when
                // every line was skipped, and it still counts as success.
                if (signatures.Any())
                {
                    var loanRequestSignatureRepository = new LoanRequestSignatureRepository(ConnectionString, CurrentLanguage);

                    loanRequestSignatureRepository.AddRange(signatures);

                    // For ordered tracks only step 1 signers are notified first; for unordered
                    // tracks every signer is, each user id once.
                    userIdz = signatures.WhereIf(trackModelMain.IsOrdered, p => p.StepNumber == 1)
                                .Select(x => x.UserId.GetValueOrDefault()).Distinct().ToList();

                    // The result is whether AddRange reported affected rows.
                    return loanRequestSignatureRepository.OperationResult > 0;
                }

                return true;
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Request Signatures Error");
                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }
        }
        #endregion

        #region -- SaveGuarantorEmployee --

        /// <summary>
        /// Builds a chain that starts with the guarantor at step 0, followed by every track line at
        /// its original step number; skipped lines do not renumber later steps here.
        /// </summary>
        private bool SaveGuarantorEmployee(LoanRequestModel loanRequest, bool isAdd, ref string errorMessage, ref List<EmployeeModel> lstMailAddresses, ref List<int> userIdz)
        {
            try
            {
                bool deleteSignatureAndAddInRequestModified = System.Convert.ToBoolean(ERPWeb.Helper.CommonHelper.GetConfigParameter("WFDeleteSignatureAndAddInRequestModified").ConfigValue);

                var repEmployee = new EmployeeRepository(ConnectionString, CurrentLanguage);

                var repEmployeeDelegation = new EmployeeDelegationRepositry(ConnectionString, CurrentLanguage);

                // The guarantor is looked up through GetEmployeeByUserType with the guarantor's
                // code and user type and user id both 0.
                EmployeeModel futureEmployeeGarantor = repEmployee.GetEmployeeByUserType(loanRequest.GuarantorCode.GetValueOrDefault(), 0, 0);

                int skippedLinesCount = 0;

                if (futureEmployeeGarantor == null || futureEmployeeGarantor.UserId == 0)
                {
                    errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, futureEmployeeGarantor.Name);
                    return false;
                }
                // A replacement found by GetDelegatorId for the guarantor on the add date takes
                // the guarantor's place as the step 0 signer.
                EmployeeModel exemployeeRelpacementLine = repEmployeeDelegation.GetDelegatorId(loanRequest.RecordAddDate, futureEmployeeGarantor.EmployeeCode, RequestType.LoanRequest, loanRequest.EmployeeId); if (exemployeeRelpacementLine != null && exemployeeRelpacementLine.UserId == 0)
                {
                    errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, futureEmployeeGarantor.Name);
                    return false;
                }
                // To get signatures list to send email
                lstMailAddresses.Add(exemployeeRelpacementLine ?? futureEmployeeGarantor);


                // Without isAdd or the config flag only the mail list is filled and nothing is
                // written.
                if (isAdd || deleteSignatureAndAddInRequestModified)
                {
                    var signatures = new List<LoanRequestSignatureModel>();
                    var userId = exemployeeRelpacementLine?.UserId ?? futureEmployeeGarantor.UserId;

                    signatures.Add(new LoanRequestSignatureModel
                    {
                        UserId = userId,
                        StepNumber = 0,
                        Turn = 0,
                        Approved = 0,
                        LoanRequestId = loanRequest.LoanRequestId.GetValueOrDefault()
                    });


                    var repository = new TrackRepository(ConnectionString, CurrentLanguage);

                    TrackModel trackModelMain = repository.GetById(loanRequest.TrackCode);


                    // Unlike the ordered branch of SaveRequestSignatures, every track line is
                    // visited, no inactive-signer check is made, and each added signer is also put
                    // on the mail list.
                    foreach (var otherLine in trackModelMain.WF_TrackDetail)
                    {
                        EmployeeModel employeeOtherTracKType = repEmployee.GetEmployeeByUserType(loanRequest.EmployeeId, otherLine.UserTypeId, otherLine.UserId);

                        if (employeeOtherTracKType == null || employeeOtherTracKType.UserId == 0)
                        {
                            if (otherLine.Skippable)
                            {
                                skippedLinesCount++;
                                continue;
                            }

                            errorMessage = string.Format(ValidationMessageRes.EmployeeInTrackNotFound, otherLine.UserTypeName);
                            return false;
                        }

                        if (employeeOtherTracKType != null && (trackModelMain.IgnoreDuplicateUser == false || signatures.Any(x => x.UserId == employeeOtherTracKType.UserId) == false))
                        {
                            signatures.Add(new LoanRequestSignatureModel
                            {
                                UserId = employeeOtherTracKType.UserId,
                                StepNumber = otherLine.StepNumber,

                                Approved = 0,
                                Turn = 2,
                                LoanRequestId = loanRequest.LoanRequestId.GetValueOrDefault(),
                                UserTypeCode = otherLine.UserTypeId
                            });
                            lstMailAddresses.Add(employeeOtherTracKType);
                        }
                    }

                    var loanRequestSignatureRepository = new LoanRequestSignatureRepository(ConnectionString, CurrentLanguage);

                    loanRequestSignatureRepository.AddRange(signatures);

                    // Only rows with step 1 pass the ordered-track filter, so the guarantor at
                    // step 0 is not in this list.
                    userIdz = signatures.WhereIf(trackModelMain.IsOrdered, p => p.StepNumber == 1)
                                .Select(x => x.UserId.GetValueOrDefault()).Distinct().ToList();

                    return loanRequestSignatureRepository.OperationResult > 0;
                }
                return true;
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Guarantor Employee Error");
                errorMessage = ValidationMessageRes.GeneralError;
                return false;
            }
        }
        #endregion

        #region -- GetEmailTemplateForRequest --

        /// <summary>
        /// Loads the email template for the employee's level and fills its Razor body from
        /// GetTemplateFields. The subject may get the employee's Arabic or English name appended.
        /// </summary>
        private EmailTemplateModel GetEmailTemplateForRequest(LoanRequestModel loanRequest, EmailTemplateCodes emailTemplateCodes, List<EmployeeModel> lstMailAddresses)
        {
            var signatureLink = GetSignatureLink((int)RequestType.LoanRequest, loanRequest.LoanRequestId.GetValueOrDefault());

            var repPer = new EmployeeRepository(ConnectionString, CurrentLanguage);

            var employee = repPer.GetEmpInfoForEmailTemplate(loanRequest.EmployeeId);
            var currentEmployee = repPer.GetEmployeeName(CurrentUser.EmployeeCode.GetValueOrDefault());


            var emailRepository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);

            // The template is chosen by the template code and the employee's level, with null as
            // the third argument.
            var templateModel = emailRepository.GetEmailTemplate((int)emailTemplateCodes, employee.LevelCode.GetValueOrDefault(), null);
            var emailTemplateFields = GetTemplateFields(signatureLink, loanRequest, lstMailAddresses, employee, currentEmployee);

            templateModel.Body = templateModel.Body.RazorParse(emailTemplateFields);

            // Any other SubjectAppendCode value leaves subjectAppend empty, so only a space is
            // appended to the subject.
            if (templateModel.SubjectAppendCode != null)
            {
                string subjectAppend = string.Empty;
                switch ((SubjectAppendItems)templateModel.SubjectAppendCode)
                {
                    case SubjectAppendItems.EmployeeNameAr:
                        subjectAppend = employee.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        subjectAppend = employee.English_Name;
                        break;
                    default:
                        break;
                }
                templateModel.Subject = templateModel.Subject + " " + subjectAppend;
            }
            return templateModel;
        }
        /// <summary>
        /// Shared by the email and the mobile templates. The receiver name is the single
        /// recipient's name, the all-receivers word when there are several, or empty when there are
        /// none.
        /// </summary>
        private LoanRequestFields GetTemplateFields(string signatureLink, LoanRequestModel loanRequest, List<EmployeeModel> lstMailAddresses, EmployeeModel employee, EmployeeModel currentEmployee)
        {
            string nameAr, nameEn;
            if (lstMailAddresses.Count > 1)
            {
                // Arabic and English forms of the word used when the message addresses more than
                // one receiver.
                nameAr = "جميعاً";
                nameEn = "All";
            }
            else
            {
                if (lstMailAddresses.Count == 1)
                {
                    nameAr = lstMailAddresses[0].Arabic_Name;
                    nameEn = lstMailAddresses[0].English_Name;
                }
                else
                {
                    nameAr = string.Empty;
                    nameEn = string.Empty;
                }

            }

            // The request date uses the fixed yyyy-MM-dd format. The signatory names come from the
            // acting user's employee and are blank when it is not found, and a null amount stays
            // null.
            var emailTemplateFields = new LoanRequestFields
            {
                EmployeeName = employee.English_Name,
                EmployeeNameAr = employee.Arabic_Name,
                DepartmentName = employee.DepartmentName,
                DepartmentNameAr = employee.DepartmentNameAr,
                SectionName = employee.SectionName,
                SectionNameAr = employee.SectionNameAr,
                RequestDate = loanRequest.RequestDate.ToString("yyyy-MM-dd"),
                SignatoryName = currentEmployee != null ? currentEmployee.English_Name : "",
                SignatoryNameAr = currentEmployee != null ? currentEmployee.Arabic_Name : "",
                ReceiverUserNameAr = nameAr,
                ReceiverUserNameEn = nameEn,
                Amount = loanRequest.LoanAmount != null ? loanRequest.LoanAmount.GetValueOrDefault().ToString() : null,
                NumberOfInstallment = loanRequest.NumberOfInstallments.ToString(),
                Notes = loanRequest.RequestReason,
                SignatureLink = signatureLink
            };
            return emailTemplateFields;
        }
        #endregion

        #region -- GetTotalSalary --
        /// <summary>
        /// Returns the salary total for the given loan type only for employees in the user's
        /// UserEmployeesFullOption list; for anyone else it answers success false with a total of
        /// 0.
        /// </summary>
        public JsonResult GetTotalSalary(int loanTypeCode, int employeeId)
        {
            if (CurrentUser.UserEmployeesFullOption.Contains(employeeId))
            {
                var repository = new LoanRequestRepository(ConnectionString, CurrentLanguage);
                var employeeTotalSalary = repository.GetTotalSalaryForEmployee(employeeId, loanTypeCode);
                return Json(new { totalSalary = employeeTotalSalary, success = true }, JsonRequestBehavior.AllowGet);
            }
            return Json(new { totalSalary = 0, success = false }, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #endregion

        #endregion

        #region -- Delete --
        /// <summary>
        /// Deletes a request that has no approval and was added by the current user, removes its
        /// stored files, and logs the removal in the background.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(long id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.LoanRequestDelete))
                return View(UnAuthorized);

            bool deleteSucceeded = false;
            string message;

            try
            {
                var repository = new LoanRequestRepository(ConnectionString, CurrentLanguage);

                LoanRequestModel loanRequestModel = repository.GetDetailsById(id);

                // Unlike the edit lock, MainType is not checked here, so a cancellation request
                // can also be deleted by its creator before any approval.
                if (loanRequestModel.HaveAnyApproval || loanRequestModel.RecordAddBy != CurrentUser.UserCode)
                {
                    return Json(new { success = false, message = WFCommonRes.MsgCantDeleteRequestHaveAction });
                }

                // A second repository instance is created, and the delete and its OperationResult
                // both come from this instance.
                var loanRequestRepository = new LoanRequestRepository(ConnectionString, CurrentLanguage);

                LoanRequestModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntity = loanRequestRepository.GetByIdForlogData(id);
                }

                #region Transaction
                using (var scope = new TransactionScope(TransactionScopeOption.Required))
                {
                    loanRequestRepository.Delete(id);
                    if (loanRequestRepository.OperationResult > 0)
                    {
                        // Files are removed only when the row delete reported affected rows and
                        // the request has attachments.
                        if (loanRequestModel.RequestsFiles != null && loanRequestModel.RequestsFiles.Count > 0)
                            DeleteAttachments(loanRequestModel);
                        deleteSucceeded = true;
                        message = ValidationMessageRes.DeleteSuccess;
                    }
                    else
                    {
                        deleteSucceeded = false;
                        message = ValidationMessageRes.DeleteFailed;
                    }

                    if (deleteSucceeded)
                        scope.Complete();
                }
                #endregion

                // Audit logging uses the entity read before the delete, since the row no longer
                // exists afterwards.
                if (deleteSucceeded && AppSettings.AuditingDataEnabled)
                    LogDataDelete(oldEntity);
            }
            catch (Exception ex)
            {
                deleteSucceeded = false;
                message = ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Loan Request Error");
            }

            if (deleteSucceeded)
                StartWorkFlowHub(RequestType.LoanRequest);

            return Json(new { success = deleteSucceeded, message = message });
        }
        /// <summary>
        /// The storage location is built from the workflow module name, the request type padded to
        /// three digits and the request id padded to seven; for example, id 42 gives 0000042.
        /// </summary>
        private void DeleteAttachments(LoanRequestModel model)
        {
            #region -- Delete From Azure Server --

            DeleteRequestFile(
                CommonHelper.WorkFlowModuel,
                ((int)RequestType.LoanRequest).ToString("000"),
                model.LoanRequestId.GetValueOrDefault().ToString("0000000")
            );

            #endregion

        }
        /// <summary>
        /// Logs the delete. When the deleted request carries a CancelRequestNumber, a second entry
        /// records that referenced request going from Closed true to Closed false.
        /// </summary>
        private void LogDataDelete(LoanRequestModel oldEntity)
        {
            var req = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new System.Threading.Thread((t) =>
            {
                string remarks = string.Format("Removing Loan request for Employee {0}", oldEntity.EmployeeId);

                string remarksAr = string.Format("حذف طلب سلفة للموظف {0}", oldEntity.EmployeeId);

                var logginModels = new List<LoggingModel>
                {
                    new LoggingModel
                    {
                        OldEntity = oldEntity,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Delete
                    }
                };
                if (oldEntity.CancelRequestNumber.HasValue)
                {
                    logginModels.Add(new LoggingModel
                    {
                        OldEntity = new LoanRequestModel { LoanRequestId = oldEntity.CancelRequestNumber, Closed = true },
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Update,
                        NewEntity = new LoanRequestModel { LoanRequestId = oldEntity.CancelRequestNumber, Closed = false }
                    });
                }

                LogAsync(req, userCode, SystemMenus.LoanRequest, logginModels, connectionString, loggingConnectionString);
            });

            thread.IsBackground = true;
            thread.Start();

        }

        #endregion

        #region -- Cancel --
        /// <summary>
        /// Reads the original request and copies it into a new request with MainType 1 and
        /// CancelRequestNumber pointing at the original, resets its approvals, and gives it a full
        /// new signature chain. CancelLoan returns the new id.
        /// </summary>
        [HttpPost]
        public ActionResult Cancel(long id)
        {
            if (!CheckAuthorization((int)WorkFlowPrivileges.LoanRequestCancel))
                return View(UnAuthorized);

            bool updateSucceeded;
            var message = string.Empty;
            var Today = GetClientDateTime(DateTime.UtcNow);

            var lstMailAddresses = new List<EmployeeModel>();
            var userIdz = new List<int>();
            try
            {
                LoanRequestModel loanRequest;
                LoanRequestRepository rep = new LoanRequestRepository(ConnectionString, CurrentLanguage);

                loanRequest = rep.GetById(id);

                // Clearing the id makes the copy a new record, and the original id is kept in
                // CancelRequestNumber.
                loanRequest.LoanRequestId = null;

                loanRequest.MainType = 1;

                loanRequest.Closed = false;
                loanRequest.CancelRequestNumber = id;

                // The add date and creator become the client date and the current user, so
                // delegations are resolved for today and the creator can later delete the
                // cancellation request.
                loanRequest.RecordAddDate = Today;

                loanRequest.AddDateHijri = DateUtilities.ConvertDateToHijri(Today, 0);
                loanRequest.RecordAddBy = CurrentUser.UserCode;

                loanRequest.DepartmentApproval = 0;
                loanRequest.HRApproval = 0;

                #region -- Save Signatures --

                using (var scope = new TransactionScope(TransactionScopeOption.Required))
                {
                    loanRequest.LoanRequestId = rep.CancelLoan(loanRequest);

                    if (rep.OperationResult > 0)
                    {
                        // Passing true as isAdd forces the signatures to be written regardless of
                        // the config flag.
                        updateSucceeded = SaveRequestSignatures(loanRequest, true, ref message, ref lstMailAddresses, ref userIdz);
                    }
                    else
                    {
                        updateSucceeded = false;
                        message = LoanRequestRes.CancelLoanFailed;
                    }

                    if (updateSucceeded)
                    {
                        scope.Complete();

                    }
                    #endregion

                }

                if (updateSucceeded)
                {
                    // Unlike Save, the cancellation email is sent without checking the request
                    // type's SendEmailNotification setting.
                    var sigTemplateModel = GetEmailTemplateForRequest(loanRequest, EmailTemplateCodes.LoanRequestCancel, lstMailAddresses);

                    SendMailWithEmbeddedImagesAsync(RequestType.LoanRequest, loanRequest.TrackCode, lstMailAddresses, null, null, sigTemplateModel.Subject, sigTemplateModel.Body, loanRequest.LoanRequestId.GetValueOrDefault(), null);

                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        // Logs both the original request id and the new cancellation request's id.
                        LogDataCancel(id, loanRequest.LoanRequestId.GetValueOrDefault());
                    }
                }
            }
            catch (Exception ex)
            {
                updateSucceeded = false;
                message = ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Cancel Loan Request Error");
            }

            if (updateSucceeded)
                StartWorkFlowHub(RequestType.LoanRequest);

            return Json(new { success = updateSucceeded, message = message });
        }

        #region -- LogDataCancel --
        /// <summary>
        /// The first entry records the original request moving from Closed false to true; the
        /// second records the inserted cancellation request as read back from the database.
        /// </summary>
        private void LogDataCancel(long loanRequestId, long loanRequestIdCancelled)
        {
            var req = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var thread = new System.Threading.Thread((t) =>
            {
                var loanRequestRepository = new LoanRequestRepository(connectionString, CurrentLanguage);

                var newEntityCancelled = loanRequestRepository.GetByIdForlogData(loanRequestIdCancelled);

                string remarks = string.Format("Cancelling Loan request for Employee {0}", newEntityCancelled.EmployeeId);

                string remarksAr = string.Format("إلغاء طلب سلفة للموظف {0}", newEntityCancelled.EmployeeId);

                var logginModels = new List<LoggingModel>
                {
                    new LoggingModel
                    {
                        OldEntity = new LoanRequestModel { LoanRequestId = loanRequestId, Closed = false },
                         Remarks = remarks,
                         RemarksAr = remarksAr,
                        AuditType = AuditTypes.Update,
                        NewEntity = new LoanRequestModel { LoanRequestId = loanRequestId, Closed = true,  }
                    },
                    new LoggingModel
                    {
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = AuditTypes.Insert,
                        NewEntity = newEntityCancelled
                    }
                };

                LogAsync(req, userCode, SystemMenus.LoanRequest, logginModels, connectionString, loggingConnectionString);
            });

            thread.IsBackground = true;
            thread.Start();

        }
        #endregion

        #endregion


        #region -- GetLoanType --
        /// <summary>
        /// Returns the loan type list for the form's drop-down as JSON.
        /// </summary>
        public JsonResult GetLoanType()
        {
            var repLoanType = new LoanTypeRepository(ConnectionString, CurrentLanguage);

            return Json(repLoanType.GetLoanTypes(), JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region -- SendFirebaseNotification --
        /// <summary>
        /// Connection string, language and employee code are set on the model before the thread
        /// starts, so the worker builds its own repositories from these copies instead of reading
        /// controller state.
        /// </summary>
        private void SendFirebaseNotification(LoanRequestModel loanRequest, FirebaseNotificationCommenModel firebaseNotification)
        {
            firebaseNotification.ConnectionString = ConnectionString;
            firebaseNotification.CurrentLanguage = CurrentLanguage;
            firebaseNotification.CurrentEmployeeCode = CurrentUser.EmployeeCode;
            var thread = new System.Threading.Thread((t) => {
                firebaseNotification.MobileNotificationTemplateModel = GetNotificationFieldForRequest(loanRequest, firebaseNotification);
                // Fills the template first and then calls the single-argument overload, which
                // sends the notification.
                SendFirebaseNotification(firebaseNotification);
            });
            thread.IsBackground = true;
            thread.Start();
        }
        /// <summary>
        /// Uses the same fields as the email template and renders them into both the Body and the
        /// Arabic_Body of the mobile template chosen by notification code and request type.
        /// </summary>
        private MobileNotificationTemplateModel GetNotificationFieldForRequest(LoanRequestModel model, FirebaseNotificationCommenModel firebaseNotification)
        {
            var repPer = new EmployeeRepository(firebaseNotification.ConnectionString, firebaseNotification.CurrentLanguage);
            var employee = repPer.GetEmpInfoForEmailTemplate(model.EmployeeId);
            var mobileNotificationRepository = new MobileNotificationTemplateRepository(firebaseNotification.ConnectionString,
                firebaseNotification.CurrentLanguage);

            var templateModel = mobileNotificationRepository.GetTemplateByNotificationTypeForRequest(firebaseNotification.NotificationTemplateCode, firebaseNotification.RequestType);
            var currentEmployee = repPer.GetEmployeeName(firebaseNotification.CurrentEmployeeCode.GetValueOrDefault());
            var emailTemplateFields = GetTemplateFields(firebaseNotification.SignatureLink, model, firebaseNotification.MailingList, employee, currentEmployee);
            templateModel.Body = templateModel.Body.RazorParse(emailTemplateFields);
            templateModel.Arabic_Body = templateModel.Arabic_Body.RazorParse(emailTemplateFields);
            return templateModel;
        }
        #endregion

        #region -- Get Loan Type Details --
        /// <summary>
        /// Sends the form the category and the flags of a loan type. Only the first detail row is
        /// read, so the type needs at least one detail row.
        /// </summary>
        public JsonResult GetLoanTypeDetails(int loanTypeCode)
        {
            var repLoanType = new LoanTypeRepository(ConnectionString, CurrentLanguage);
            LoanTypeModel loanType = repLoanType.GetById(loanTypeCode);
            return Json(new { categoryType = loanType.LoanCategoryCode, canEditLoanDate = loanType.LoanTypeDetialsNavigation[0].CanEditLoanDate, isDisplayMonthToStartLoanDeductChecked = loanType.LoanTypeDetialsNavigation[0].DisplayMonthToStartLoanDeduct, hasGuarantor = loanType.LoanTypeDetialsNavigation[0].HasGuarantor, isSplitLoan = loanType.IsSplitLoan, isAttachmentRequired = loanType.LoanTypeDetialsNavigation[0].IsAttachmentRequired }, JsonRequestBehavior.AllowGet);
        }
        #endregion


        #endregion -- Web --
    }
}
