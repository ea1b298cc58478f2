/*
 * Serves the workflow screens' lookups and request-signature views, mostly as JSON that GET
 * requests may read. Nearly every action awaits one call on the injected workflow API service,
 * takes its Response payload, and returns it as JSON or as a partial view. GetTotalSalary is the
 * exception: it reads local repositories through ConnectionString and CurrentLanguage, and only
 * for employees in the current user's access list. Many lookups are output-cached for 60 seconds,
 * and the branch, code and filter lookups return an empty list without calling the service when
 * their key is 0 or empty.
 */
using BLL.Common;
using BLL.Base;
using BLL.Personal;
using ERPWeb.Helper;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using Models.WorkFlow.Resources;
using Models.SSTWebClients;
using SST.Integration.Dto;
using Models.WorkFlow.ApiDto;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class WFCommonController : WorkFlowBaseController
    {
        /// <summary>
        /// Set once in the constructor and shared by every action of this controller instance. The
        /// only other state an action touches is the header data that RequestSignatures writes onto
        /// its integration manager.
        /// </summary>
        private readonly IApiWorkFlowService _apiWFService;

        /// <summary>
        /// Only this constructor is declared, so the controller can be built only with an
        /// IApiWorkFlowService supplied to it.
        /// </summary>
        public WFCommonController(IApiWorkFlowService apiWFService)
        {
            this._apiWFService = apiWFService;
        }
        /// <summary>
        /// Renders the signature status of one master request. The request type code does not go to
        /// the signatures call itself; it reaches the back end only through the header data set
        /// first. The Response is passed to the partial view without checking IsSucceded.
        /// </summary>
        public async Task<ActionResult> RequestSignatures(int id, int requestTypeCode)
        {

            // This must run before GetMasterRequestsSignatures, so that the call goes out with a
            // header built for this request type. The header is stored on the shared service
            // object, so it stays set for any later call made through the same instance.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(requestTypeCode);
            var response = await _apiWFService.GetMasterRequestsSignatures(id);
            var requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

        /// <summary>
        /// Caching is turned off completely because the result depends on the current user's access
        /// list and on live salary data. A cached copy could show one user's figures to another, or
        /// show stale figures.
        /// </summary>
        [OutputCache(NoStore = true, Duration = 0, Location = System.Web.UI.OutputCacheLocation.None)]
        public JsonResult GetTotalSalary(int employeeId)
        {
            // The employee must be in the current user's UserEmployeesFullOption list. If not, the
            // else branch returns a zero total, an empty currency and IsSuccess false, and no
            // repository is queried.
            if (CurrentUser.UserEmployeesFullOption.Contains(employeeId))
            {
                EmployeeRepository repository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                EmployeeModel model = repository.GetById(employeeId);
                string currencyName = string.Empty;
                // The currency is looked up only when the employee record has a currency code.
                // Otherwise CurrencyName stays an empty string. The name comes from Arabic_Name
                // when the current language is Arabic, and from Name in every other language.
                if (model.CurrencyCode != null)
                {
                    CurrencyRepository currencyRepository = new CurrencyRepository(ConnectionString, CurrentLanguage);
                    var currency = currencyRepository.GetById((int)model.CurrencyCode);
                    currencyName = CurrentLanguage == Languages.Arabic ? currency.Arabic_Name : currency.Name;
                }
                // The total is the sum of ItemValue over the employee's salary detail items. For
                // example, items of 3000 and 500 give 3500.
                List<SalaryItemModel> items = repository.GetEmployeeSalaryDetails(employeeId);
                var totalSalary = items.Sum(p => p.ItemValue);
                // The stored TotalSalary on the employee record is used only as a fallback. This
                // happens when the items sum to null or zero, such as when the employee has no
                // salary items, because an empty list sums to 0.
                if (totalSalary == null || totalSalary == 0)
                    totalSalary = model.TotalSalary;
                return Json(new { TotalSalary = totalSalary, CurrencyName = currencyName, IsSuccess = true }, JsonRequestBehavior.AllowGet);
            }
            else
            {
                return Json(new { TotalSalary = 0, CurrencyName = "", IsSuccess = false }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// A branchId of 0 means no branch has been chosen. In that case the action returns an
        /// empty JSON array without calling the service. Results with a branch are reused from the
        /// output cache for 60 seconds.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetPositionsByBranch(int branchId)
        {
            if (branchId == 0)
                return Json(new List<PositionModel>(), JsonRequestBehavior.AllowGet);
            var response = await _apiWFService.GetPositionsByBranch(branchId);
            // ToList turns the service result into a concrete list before it is serialised.
            var model = response.Response.ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetDepartmentsByBranch(int branchId)
        {
            // Follows the same rule as the positions lookup: branch 0 gives an empty array and no
            // service call.
            if (branchId == 0)
                return Json(new List<global::Models.WorkFlow.ApiDto.ApiDepartmentModel>(), JsonRequestBehavior.AllowGet);
            var response = await _apiWFService.GetDepartmentsByBranch(branchId);
            var model = response.Response.ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetSectionsByBranchAndDepartmentCode(int branchId, string departmentCode)
        {
            // Only branchId is checked here. departmentCode goes to the service as it arrives,
            // even when it is null or empty.
            if (branchId == 0)
                return Json(new List<ApiSectionModel>(), JsonRequestBehavior.AllowGet);
            var response = await _apiWFService.GetSectionsByBranchandDepartment(branchId, departmentCode);
            var model = response.Response.ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetRecommendationType()
        {
            // This takes no parameters, so one cached result serves every caller for 60 seconds.
            var response = await _apiWFService.GetRecommendationType();
            var model = response.Response.ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetBranchTrack(int branchId, int requestTypeCode)
        {
            // Any exception from the service call or from ToList is swallowed. The client then
            // receives the number 0 instead of an array, so client code must tell the two shapes
            // apart.
            try
            {
                // A branch of 0 returns an empty array before the try block reaches the service.
                if (branchId == 0)
                    return Json(new List<ApiTrackModel>(), JsonRequestBehavior.AllowGet);
                var response = await _apiWFService.GetTrackByBranchandRequestTypeId(branchId, requestTypeCode);
                var model = response.Response.ToList();
                return Json(model, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                return Json(0, JsonRequestBehavior.AllowGet);
            }

        }
        /// <summary>
        /// The salary band and loan lookups below this point carry no OutputCache attribute, so
        /// every request calls the service.
        /// </summary>
        public async Task<ActionResult> GetAllSalaryBand()
        {
            var response = await _apiWFService.GetAllSalaryBand();
            var model = response.Response.ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetLoanDependOnType()
        {
            var response = await _apiWFService.GetLoanDependOnType();
            var model = response.Response.ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> LoanCategoryType()
        {
            var response = await _apiWFService.LoanCategoryType();
            var model = response.Response.ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetRepeatLoan()
        {
            var response = await _apiWFService.GetRepeatLoan();
            var model = response.Response.ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetAllDeductionsBandSalary()
        {
            var response = await _apiWFService.GetAllDeductionsBandSalary();
            var model = response.Response.ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetLoanPercentFromSalaryType()
        {
            var response = await _apiWFService.GetLoanPercentFromSalaryType();
            var model = response.Response.ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetUserTypesNotification()
        {
            var response = await _apiWFService.GetUserTypesNotification();
            var model = response.Response.ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetHoursDay()
        {
            var response = await _apiWFService.GetHoursDay();
            var model = response.Response.ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetBandSystemEffect()
        {
            var response = await _apiWFService.GetBandSystemEffect();
            var model = response.Response.ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The action accepts only POST. It starts from a failed state with the SaveFailed message.
        /// Status becomes true, with the success message, only when the service reports IsSucceded.
        /// The JSON keys here are lowercase status and message, not the IsSuccess used by
        /// GetTotalSalary.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> RemoveAndAddSignature(int id)
        {
            bool status = false;
            string message = ValidationMessageRes.SaveFailed;
            try
            {
                var response = await _apiWFService.RemoveAndAddSignature(id);
                if (response.IsSucceded)
                {
                    message = RenewContractRequestRes.RemoveAndAddSignatureSaveSuccess;
                    status = true;
                }
            }
            catch (Exception ex)
            {
                // On an exception the action logs the full exception text under the Error category
                // and reports a general error. It does not rethrow, so the client always receives
                // the status and message object.
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Remove And Add Signature Error", false);
            }
            return Json(new { status = status, message = message }, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetYears()
        {
            // The year and month lists take no parameters, so one cached copy is shared by all
            // callers for 60 seconds.
            var response = await _apiWFService.GetYears();
            var model = response.Response.ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetMonths()
        {
            var response = await _apiWFService.GetMonths();
            var model = response.Response.ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetSection()
        {
            var response = await _apiWFService.GetSection();
            var model = response.Response.ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// This action has no cache and no guard. A null or empty sectionCode is passed straight to
        /// the service.
        /// </summary>
        public async Task<ActionResult> GetPositionsBySection(string sectionCode)
        {
            var response = await _apiWFService.GetPositionsBySection(sectionCode);
            var model = response.Response.ToList();
            return Json(model, JsonRequestBehavior.AllowGet);
        }
        public async Task<ActionResult> GetPostionBudgetDetails(string positionCode, string sectionCode)
        {
            var sections = new List<string>();
            if (!string.IsNullOrEmpty(sectionCode))
            {
                sections.Add(sectionCode);
            }
            else
            {
                sections = CurrentUser.UserSections;
            }

            // The service receives positionCode and sectionCode exactly as they came in with the
            // request.
            var budgetResponse = await _apiWFService.GetPostionBudgetDetails(positionCode, sectionCode);
            var budget = budgetResponse.Response;
            var requestBudget = budget.Budget1;
            var actual = budget.Actual;
            // Available is Budget1 minus Actual, but only when both values are present. For
            // example, a budget of 10 with 7 actual gives 3. If either value is null, Available is
            // null, so the client gets no figure instead of a derived one.
            var available = ((budget.Budget1 == null || budget.Actual == null) ? null : (budget.Budget1 - budget.Actual));
            return Json(new { Budget = requestBudget, Actual = actual, Available = available }, JsonRequestBehavior.AllowGet);

        }

        public async Task<JsonResult> GetEmployeeTrackOverLoadBudget(int employeeCode, int requestType)
        {
            var response = await _apiWFService.GetEmpTrackOverLoadBudget(employeeCode, requestType);
            // When the service call does not succeed, a new EmployeeTrackModel is used instead.
            // The client then gets that model's default Id, Name and IsOverLoad values rather than
            // an error.
            var empTrackModel = response.IsSucceded ? response.Response : new global::Models.WorkFlow.EmployeeTrackModel();
            return Json(new
            {
                Id = empTrackModel.TrackId,
                Name = empTrackModel.TrackName,
                IsOverLoad = empTrackModel.IsOverloadBudget
            }, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetFinancialPaymentTypeRelatedLookup()
        {
            var response = await _apiWFService.GetFinancialPaymentTypeRelatedLookup();
            // Here the Response is serialised as the service returned it, with no ToList, so the
            // JSON shape is whatever the service type produces.
            var model = response.Response;
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetCostCenterRelated()
        {
            var response = await _apiWFService.GetCostCenterRelated();
            var model = response.Response;
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetSectionByCode(string code)
        {
            // A null or empty code returns an empty array without calling the service. When a code
            // is given, the result is whatever GetSectionByCode returns for that code.
            if (string.IsNullOrEmpty(code))
                return Json(new List<SectionModel>(), JsonRequestBehavior.AllowGet);

            var response = await _apiWFService.GetSectionByCode(code);
            var model = response.Response;
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetFilterAllSections(string filter = "")
        {
            // The filter defaults to an empty string, so a request without a filter also gets an
            // empty array. This keeps an empty search box from fetching every section.
            if (string.IsNullOrEmpty(filter))
                return Json(new List<SectionModel>(), JsonRequestBehavior.AllowGet);

            var response = await _apiWFService.GetFilterAllSections(filter);
            var model = response.Response;
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetDepartmentByCode(string code)
        {
            // Applies the same empty-code rule to departments.
            if (string.IsNullOrEmpty(code))
                return Json(new List<DepartmentModel>(), JsonRequestBehavior.AllowGet);

            var response = await _apiWFService.GetDepartmentByCode(code);
            var model = response.Response;
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetFilterAllDepartments(string filter = "")
        {
            // Applies the same empty-filter rule to departments.
            if (string.IsNullOrEmpty(filter))
                return Json(new List<DepartmentModel>(), JsonRequestBehavior.AllowGet);

            var response = await _apiWFService.GetFilterAllDepartments(filter);
            var model = response.Response;
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetDivisionByCode(string code)
        {
            // Applies the same empty-code rule to divisions.
            if (string.IsNullOrEmpty(code))
                return Json(new List<DivisionModel>(), JsonRequestBehavior.AllowGet);

            var response = await _apiWFService.GetDivisionByCode(code);
            var model = response.Response;
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetFilterAllDivisions(string filter = "")
        {
            // Applies the same empty-filter rule to divisions.
            if (string.IsNullOrEmpty(filter))
                return Json(new List<DivisionModel>(), JsonRequestBehavior.AllowGet);

            var response = await _apiWFService.GetFilterAllDivisions(filter);
            var model = response.Response;
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetAllBandSalary()
        {
            var response = await _apiWFService.GetAllBandSalary();
            var model = response.Response;
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetMaxRequestCountType()
        {
            var response = await _apiWFService.GetMaxRequestCountType();
            var model = response.Response;
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetCurrencies()
        {
            var response = await _apiWFService.GetCurrencies();
            var model = response.Response;
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetRelatedRequest()
        {
            var response = await _apiWFService.GetRelatedRequest();
            var model = response.Response;
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetScholarshipFor()
        {
            var response = await _apiWFService.GetScholarshipFor();
            var model = response.Response;
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetContracts()
        {
            var response = await _apiWFService.GetContracts();
            var model = response.Response;
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetCalculationNumber()
        {
            var response = await _apiWFService.GetCalculationNumber();
            var model = response.Response;
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetEmployeeInfo(int employeeCode)
        {
            // The result is cached for 60 seconds, so a request repeated within that window can be
            // served the cached employee info without a new service call.
            var response = await _apiWFService.GetEmployeeInfo(employeeCode);
            var model = response.Response;
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Unlike RequestSignatures, this action sets no header data. It passes the request id and
        /// request type id directly to the service and renders the _AllRequestSignatureStates
        /// partial with the Response, without checking IsSucceded.
        /// </summary>
        public async Task<ActionResult> CommonAllRequestSignatureStates(long id, int requestTypeId)
        {
            var response = await _apiWFService.GetCommonRequestSignatureState(id, requestTypeId);
            var requestSignatures = response.Response;
            return PartialView("_AllRequestSignatureStates", requestSignatures);
        }
    }
}
