/*
 * Serves the web screens for monthly effects workflow requests: a search grid, create and edit
 * forms, delete, cancel and details, plus lookups for employee data, period dates and currency.
 * Almost every action forwards to the injected IApiWorkFlowService and unwraps the Response or
 * IsSucceded of the result into Kendo grid JSON, a partial view or a status and message JSON. The
 * constructor sets the service's integration header before any action runs, so every call carries
 * this request type. Save, Delete and Cancel call StartWorkFlowHub afterwards.
 */
namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    using global::Models.WorkFlow.ApiDto;
    using global::Models.Personal;
    using global::Models.WorkFlow;
    using System.Collections.Generic;
    using System.Web.Mvc;
    using System;
    using Kendo.Mvc.UI;
    using SSTArchitectureBase.Paging;
    using SST.Integration.Dto;
    using Kendo.Mvc.Extensions;
    using System.Linq;
    using System.IO;
    using static System.Convert;
    using System.Threading.Tasks;
    using BLL.WorkFlow;

    public class MonthlyEffectsRequestApiController : WorkFlowBaseController
    {
        private const Models.Base.RequestType RequestTypeEnum = Models.Base.RequestType.MonthlyEffectsRequest;
        /// <summary>
        /// The integer form is what the search model, the integration header and the saved model
        /// carry, so it always matches RequestTypeEnum.
        /// </summary>
        private const int RequestTypeInt = (int)RequestTypeEnum;

        private readonly IApiWorkFlowService _apiWFService;
        public MonthlyEffectsRequestApiController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Runs once per controller instance, before any action, so every later service call
            // goes out with the monthly effects request type in its header.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> MonthlyEffectsRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // These values overwrite whatever the client posted, so the grid search always uses
            // the current user and this request type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFService.GetSearchMonthlyEffectsRequest(searchModel);
            // A null payload becomes an empty paging result, so the grid receives an empty page.
            PagingResult<WfMonthlyEffectsRequestOutPutGridModel> result = response.Response ?? new PagingResult<WfMonthlyEffectsRequestOutPutGridModel>();
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id, bool addEmployees = false)
        {
            // Client time is taken once, so the Gregorian and Hijri dates handed to the factory
            // describe the same moment.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;
            if (id.HasValue)
            {
                var response = await _apiWFService.GetMonthlyEffectsRequest(id.GetValueOrDefault());
                model = response.Response;
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, Helper.DateUtilities.ConvertDateToHijri(clientDateTime), CurrentLanguage);
            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime, Helper.DateUtilities.ConvertDateToHijri(clientDateTime));
                // A new request gets an empty navigation object so the form has monthly effects
                // fields to bind to.
                model.MonthlyEffectsRequestNavigations = new MonthlyEffectsRequestModel();
                if (CurrentUser.EmployeeCode != null)
                {
                    // The employee code is read from the model the factory just built; a null
                    // there is sent as 0.
                    var employeetrack = await _apiWFService.GetEmployeeTrackAndCostCenter(model.EmployeeCode ?? 0, RequestTypeInt);
                    var result = employeetrack.Response;
                    if (result != null)
                    {
                        // The Arabic track name is shown for Arabic users and the English one for
                        // all other languages; a null TrackId becomes 0.
                        model.TrackName = CurrentLanguage == Models.Base.Languages.Arabic ? result.TrackName : result.TrackNameEn;
                        model.TrackCode = result.TrackId ?? 0;
                        model.CostCenter = result.CostCenter;
                    }
                }
            }
            
            // The same model is rendered in the employee-adding partial instead of the default
            // Save view.
            if (addEmployees)
                return PartialView("AddMonthlyEffectsEmployees", model);

            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);

            // An existing request can be saved only when it has no approval, its MainType is 0 and
            // the current user created it. For example, code 5 with no approval and MainType 0 but
            // CreatedBy another user is rejected before model validation runs.
            if (model.MasterRequestCode != null && ((model.HaveAnyApproval || model.MainType != 0) || model.CreatedBy != CurrentUser.UserCode))
                return Json(new { status = false, message = Models.WorkFlow.Resources.WFCommonRes.MsgCantEditRequestHaveAction });

            if (!ModelState.IsValid) return Json(new { status = false, message = GetModelError() });

            String message = String.Empty;

            // The request type is set on the server, whatever the form posted.
            model.RequestTypeCode = RequestTypeInt;

            #region Files

            if (model.WfMasterRequestsFiles?.Any() == true)
            {
                var _localStorageManagement = new Helper.LocalStorageManagement();
                model.WfMasterRequestsFiles.ForEach(p =>
                {
                    // Only names passing IsPlainFileName are looked up in the attachment folder;
                    // others keep no file content.
                    if (!IsPlainFileName(p.FileName))
                        return;
                    var filePath = GetWorkFlowSourceFileAttachment(p.FileName);
                    // A file that isn't found is left without Filebase64, and the request is still
                    // sent.
                    if (System.IO.File.Exists(filePath))
                    {
                        var cont = _localStorageManagement.ReadFile(filePath);
                        p.Filebase64 = Convert.ToBase64String(cont, 0, cont.Length);
                    }
                });
            }

            #endregion Files

            WebApiResponse<MasterRequestPostResponseModel> response;
            
            // A null MasterRequestCode means a new request and goes to Add; otherwise the code is
            // passed to Edit.
            if (model.MasterRequestCode != null)
                response = await _apiWFService.EditMonthlyEffectsRequest(model, model.MasterRequestCode);
            else //Add
                response = await _apiWFService.AddMonthlyEffectsRequest(model);

            // On failure the service message is returned as is, and the hub is not started.
            if (!response.IsSucceded)
                return Json(new { status = false, message = response.Message});

            // The success text says emails are sent; the status in the reply always comes from
            // response.IsSucceded.
            message = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithSendingEmail;

            StartWorkFlowHub((Models.Base.RequestType)RequestTypeInt);

            return Json(new { status = response.IsSucceded, message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;
            try
            {
                // A failed response passes the service message back. Any thrown exception is
                // logged and replaced by the general error text.
                var response = await _apiWFService.RemoveMonthlyEffectsRequest(id);
                if (response.IsSucceded)
                {
                    status = true;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess;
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
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Debug, "Delete Monthly Effects Request Error");
            }
            // This runs on success, on failure and after a caught exception alike.
            StartWorkFlowHub((Models.Base.RequestType)RequestTypeInt);
            return Json(new { status, message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            // Status starts false. A response that does not succeed leaves the message empty,
            // because only the success and exception branches set it.
            var status = false;
            var message = string.Empty;
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {
                var monthlyEffectsRequest = new ApiMasterRequestsModel();
                // The factory fills the cancel model from the request id, the user and both forms
                // of the client date.
                monthlyEffectsRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, Helper.DateUtilities.ConvertDateToHijri(clientDateTime));
                var response = await _apiWFService.CancelRequest(monthlyEffectsRequest);
                if (response.IsSucceded)
                {
                    message = Models.WorkFlow.Resources.WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    status = true;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Debug, "Cancel Monthly Effects Request Error");
            }
            StartWorkFlowHub((Models.Base.RequestType)RequestTypeInt);

            return Json(new { status, message }, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> Details(int id)
        {
            var response = await _apiWFService.GetMonthlyEffectsRequestDetails(id);
            var model = response.Response;
            return PartialView(model);
        }
        
        public async Task<JsonResult> GetEmployeeInfo(int employeeCode)
        {
            var employeeResponse = await _apiWFService.GetEmployeeInfo(employeeCode);
            var employee = employeeResponse.Response;
            
            // A null HiringDate formats as DateTime.MinValue, giving 01/01/0001; the slashes
            // follow the current culture's date separator.
            return Json(new
            {
                jobTitle = employee.PositionName,
                hiringDate = employee.HiringDate.GetValueOrDefault().ToString("dd/MM/yyyy"),
                hiringDateHijri = employee.HiringDateHijri,
                nationality = employee.NationalityName,
                costCenter = employee.CostCenter
            }, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetEmployeesMonthlyEffects([DataSourceRequest] DataSourceRequest request,
            List<int> employeeCodes)
        {
            List<MonthlyEffectEmployeesModel> employees = new List<MonthlyEffectEmployeesModel>();
            // A null code list skips the service and returns an empty grid. ToDataSourceResult
            // then applies the grid's paging, sorting and filtering in memory.
            if (employeeCodes != null)
            {
                var response = await _apiWFService.GetEmployeesMonthlyEffects(employeeCodes);
                employees = response.Response;
                if (employees == null) employees = new List<MonthlyEffectEmployeesModel>();
            }
            
            return Json(employees.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetFromAndToDate(int year, int period)
        {
            // The period start setting is read from configuration on each call. ToInt32 throws if
            // the value is not numeric and returns 0 for null.
            var datePeriodTransaction = ToInt32(Helper.CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue);
            // The start date is returned, and the end date comes back through the out parameter;
            // both are computed from year, period and the configured start value.
            var dateFrom = BLL.Base.CommonFunctions.GetFromToDateByYearAndPeriod(year, period, datePeriodTransaction, out var dateTo);

            return Json(new { dateFrom = dateFrom, dateTo = dateTo }, JsonRequestBehavior.AllowGet);
        }


        public JsonResult GetMonthlyEffectsRequestCurrency(int? monthlyEffectTypeCode)
        {
            // Unlike the other actions, this reads straight from a repository built on the
            // connection string and current language, not through the workflow service.
            var monthlyEffectsRequestRepository = new MonthlyEffectsRequestRepository(ConnectionString, CurrentLanguage);
            var currency = monthlyEffectsRequestRepository.GetMonthlyEffectsRequestCurrency(monthlyEffectTypeCode);

            return Json(new { currency = currency }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Accepts only a bare file name. For example, "report.pdf" passes. A name containing a
        /// directory separator such as "a\\b.txt" fails the invalid character check, and "..."
        /// fails because trimming dots leaves nothing.
        /// </summary>
        private static bool IsPlainFileName(string fileName)
        {
            return !string.IsNullOrWhiteSpace(fileName)
                && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && fileName.Trim('.').Length > 0;
        }
    }
}
