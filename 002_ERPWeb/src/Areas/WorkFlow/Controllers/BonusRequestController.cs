/*
 * Serves the bonus workflow request screens: a grid read, a create or edit form, save, delete,
 * cancel, signatures, details, bonus-type lookups and a bulk insert from appraisal results. Most
 * actions call IApiWorkFlowService, whose integration manager is given header data for the bonus
 * request type in the constructor. Posted actions answer JSON with success and errors fields. Save
 * posts once per employee when a comma-separated list of employee codes is given, looking up each
 * employee's track before posting. The appraisal bulk insert instead goes straight to
 * BonusRequestRepository through SaveBonusRequest, and for each saved row it can queue an audit
 * record on a background thread.
 */
using Models.Base;
using BLL.Base;
using BLL.WorkFlow;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Mvc;
using Models.WorkFlow;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Models.Base.Resources;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using Models.Personal;
using Microsoft.Web.Administration;
using SST.Integration.Dto;
using SST.Integration;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// RequestTypeEnum and RequestTypeInt tie every call, grid filter and saved model in this
    /// controller to RequestType.Bonuses.
    /// </summary>
    public class BonusRequestController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.Bonuses;
        private const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWFService;
        public BonusRequestController(IApiWorkFlowService apiWfService)
        {
            _apiWFService = apiWfService;
            // Runs once per controller instance, before any action, so every call made through
            // _apiWFService carries header data for the bonus request type.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #region Index
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }
        #endregion

        #region BonusRequest_Read
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> BonusRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // Both search fields are overwritten on the server, so the grid lists bonus requests
            // only for the signed-in user's code, whatever the client posted.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;

            // Kendo's paging and sorting are translated into the API's paging request, so paging
            // happens on the API side and the result is converted back to a DataSourceResult
            // below.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFService.GetSearchBonusRequest(searchModel);
            // A null API response becomes an empty paging result, so the grid shows no rows
            // instead of failing.
            var result = response.Response ?? new SSTArchitectureBase.Paging.PagingResult<BonusRequestOutPutGridModel>();
            // AllowGet is required because ASP.NET MVC refuses to return JSON to GET requests by
            // default.
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);

        }
        #endregion

        #region Save Page
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id, bool addEmployees = false)
        {
            // The client-local time drives both the Gregorian and the Hijri dates put on the
            // model.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            ApiMasterRequestsModel model;
            // With an id, the stored request is loaded and prepared for editing by the current
            // user; without one, a new request is built for the current user and employee.
            if (id.HasValue)
            {
                var response = await _apiWFService.GetBonusRequest(id.GetValueOrDefault());
                model = response.Response;
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime, 0), CurrentLanguage);
            }
            else
            {
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime, 0));
                // A new request gets an empty bonus section so the form has fields to bind to.
                model.BonusesRequestNavigations = new BonusesRequestModel();
                // Track and cost center are prefilled only when the signed-in user has an employee
                // code; otherwise the form starts without them.
                if (CurrentUser.EmployeeCode.HasValue)
                {
                    var employeetrack = await _apiWFService.GetEmployeeTrackAndCostCenter(model.EmployeeCode.GetValueOrDefault(), RequestTypeInt);
                    var result = employeetrack.Response;
                    if (result != null)
                    {
                        // The Arabic UI shows the Arabic track name; every other language shows
                        // the English one.
                        model.TrackName = CurrentLanguage == Languages.Arabic ? result.TrackName : result.TrackNameEn;
                        model.TrackCode = result.TrackId.GetValueOrDefault();
                        model.CostCenter = result.CostCenter;
                    }
                }
            }
            // addEmployees selects the AddBonusEmployees partial view over the same model instead
            // of the default Save view.
            if (addEmployees)
                return PartialView("AddBonusEmployees", model);
            return PartialView(model);
        }
        #endregion

        #region Save
        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            if (!ModelState.IsValid)
                return Json(new { success = false, errors = GetModelError() });

            var message = string.Empty;
            // Captured before the loop, because in the multi-employee path MasterRequestCode is
            // cleared on every pass when adding, which keeps each pass on the add branch so every
            // employee gets a new request.
            var isAdd = !model.MasterRequestCode.HasValue;
            model.RequestTypeCode = RequestTypeInt;

            #region Fill Source File
            // When a file name is posted and that file exists in the workflow attachment location,
            // its bytes are sent inline as Base64; a missing file is skipped without an error.
            if (!string.IsNullOrEmpty(model.FileName))
            {
                var sourceFile = GetWorkFlowSourceFileAttachment(model.FileName);
                if (System.IO.File.Exists(sourceFile))
                {
                    LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                    byte[] bytes = _localStorageManagement.ReadFile(sourceFile);
                    model.Filebase64 = Convert.ToBase64String(bytes, 0, bytes.Length);
                }
            }
            #endregion

            List<int> employeeCodeLst = new List<int>();
            bool success = false;
            bool isFromListEmp = false;
            bool getCostCenterForEmployee = false;
            var response = new WebApiResponse<MasterRequestPostResponseModel>();
            // EmployeeCodes is a comma-separated list such as "12,15", which gives one save per
            // code, each preceded by its own track lookup. Without it, the single EmployeeCode is
            // saved once, as 0 when it is null.
            if (!string.IsNullOrEmpty(model.EmployeeCodes))
            {
                isFromListEmp = true;
                employeeCodeLst = model.EmployeeCodes.Split(',').Select(int.Parse).ToList();
                // A posted cost center applies to every employee in the list; only when it is
                // blank is each employee's own cost center taken from the track lookup.
                if (string.IsNullOrEmpty(model.CostCenter))
                {
                    getCostCenterForEmployee = true;
                }
            }
            else
            {
                employeeCodeLst.Add(model.EmployeeCode.GetValueOrDefault());
            }
            try
            {
                foreach (int employeeCode in employeeCodeLst)
                {
                    if (isFromListEmp)
                    {

                        if (isAdd)
                            model.MasterRequestCode = null;
                        model.EmployeeCode = employeeCode;
                        var employeetrack = await _apiWFService.GetEmployeeTrackAndCostCenter(model.EmployeeCode.GetValueOrDefault(), RequestTypeInt);
                        var result = employeetrack.Response;
                        if (result != null)
                        {
                            model.TrackName = CurrentLanguage == Languages.Arabic ? result.TrackName : result.TrackNameEn;
                            model.TrackCode = result.TrackId.GetValueOrDefault();
                        }
                        else
                            model.TrackCode = 0;
                        if (getCostCenterForEmployee && result != null)
                            model.CostCenter = result.CostCenter;

                        if (model.TrackCode == 0)
                            return Json(new { success = false, errors = string.Format(WFCommonRes.MsgEmployeeDontHavetrack, employeeCode) });
                    }
                    // Bonus month and year come from the request date. The casts hold because
                    // Month is 1 to 12 and Year at most 9999. A null RequestDate throws here and
                    // ends in the general error.
                    model.BonusesRequestNavigations.BonusMonth = (byte)model.RequestDate.Value.Month;
                    model.BonusesRequestNavigations.BonusYear = (short)model.RequestDate.Value.Year;

                    // Edits when the model carries a request code and adds otherwise. The first
                    // failing call returns its API message, or the general error when the message
                    // is empty, and the remaining employees are skipped.
                    if (model.MasterRequestCode.HasValue)
                    {
                        response = await _apiWFService.EditBonusRequest(model, model.MasterRequestCode);
                        success = response.IsSucceded;
                        message = response.Message;
                    }
                    else
                    {
                        response = await _apiWFService.AddBonusRequest(model);
                        success = response.IsSucceded;
                        message = response.Message;
                    }
                    if (!success)
                        return Json(new { success = success, errors = !string.IsNullOrEmpty(response.Message) ? message : ValidationMessageRes.GeneralError });
                }

                if (!success)
                {
                    return Json(new { success = success, errors = !string.IsNullOrEmpty(response.Message) ? message : ValidationMessageRes.GeneralError });
                }


            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save  Bonus Request Error");
                return Json(new { success = false, errors = ValidationMessageRes.GeneralError });
            }

            // Reached only when every pass succeeded, because it sits after the try block and
            // every failure or exception returns before it.
            StartWorkFlowHub(RequestTypeEnum);


            // The message shown is the last API response's message, falling back to the
            // save-with-email text when that message is empty.
            return Json(new { success = success, errors = !string.IsNullOrEmpty(response.Message) ? message : ValidationMessageRes.SaveSuccessWithSendingEmail });
        }
        #endregion

        #region Delete
        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            bool status;
            string message;

            try
            {
                // Any unsuccessful reply maps to DeleteFailed; an exception is logged and maps to
                // the general error.
                var response = await _apiWFService.RemoveBonusRequest(id);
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
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Bonus Request Error");
            }
            // Runs after success, failure or exception alike, unlike in Cancel.
            StartWorkFlowHub(RequestTypeEnum);
            return Json(new { success = status, errors = message });
        }

        #endregion

        #region Cancel
        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            bool status = false;
            var message = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {

                ApiMasterRequestsModel bonusRequest = new ApiMasterRequestsModel();
                // The cancel model is built from the request id, the current user and the client
                // time in both calendars before being posted.
                bonusRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode, clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime, 0));
                var response = await _apiWFService.CancelRequest(bonusRequest);
                // An unsuccessful reply without an exception leaves status false and the message
                // empty.
                if (response.IsSucceded)
                {
                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    status = true;

                }

            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Cancel Bonus Request Error");
            }

            // Only a successful cancel calls StartWorkFlowHub.
            if (status)
                StartWorkFlowHub(RequestTypeEnum);
            return Json(new { success = status, errors = message });
        }
        #endregion

        #region BonusRequestSignatures
        public async Task<ActionResult> BonusRequestSignatures(int id)
        {
            var response = await _apiWFService.GetMasterRequestsSignatures(id);
            var requestSignatures = response.Response;

            // Ajax callers get the partial view and direct navigation gets the full page; Details
            // does the same.
            if (Request.IsAjaxRequest())
                return PartialView(requestSignatures);
            return View(requestSignatures);
        }
        #endregion

        #region Details
        [Audit]
        public async Task<ActionResult> Details(int id)
        {
            var response = await _apiWFService.GetBonusRequestDetails(id);
            var model = response.Response;

            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }
        #endregion

        #region GetBonusTypes
        public async Task<JsonResult> GetBonusTypes()
        {
            var response = await _apiWFService.GetBonusTypes();
            // The API payload is returned as JSON without reshaping.
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region GetBonusTypeByCode
        public async Task<JsonResult> GetBonusTypeByCode(int bonusTypeCode)
        {
            var response = await _apiWFService.GetBonusTypeByCode(bonusTypeCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region AddBonusCalculatedFromAppraisal
        /// <summary>
        /// Turns each appraisal incentive row into an original, draft bonus request for the given
        /// track. Each row uses the bonus type the repository links to appraisal and is saved on
        /// its own.
        /// </summary>
        [HttpPost]
        public ActionResult AddBonusCalculatedFromAppraisal(BonusCalculatedFromAppraisalModel bonusCalculatedFromAppraisalModel)
        {
            #region Loop for all employees in bonusCalculatedFromAppraisalModel to convert it to bonus requests and save
            var trackCode = bonusCalculatedFromAppraisalModel.TrackCode;
            var ListCalcAnnualWorkIncentive = bonusCalculatedFromAppraisalModel.ListCalcAnnualWorkIncentive;
            // The reply always has success = true; this flag only switches the message to the
            // saved-with-errors-in-some-rows text.
            bool oneInsertingHasError = false;
            try
            {
                BonusTypeRepository _bonsTypeRepo = new BonusTypeRepository(ConnectionString, CurrentLanguage);
                var bonusTypeCode = _bonsTypeRepo.GetBonusTypeCodeRelatedToAppraisal();
                DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
                string dateHijri = DateUtilities.ConvertDateToHijri(clientDateTime, 0);
                foreach (BonusCalculatedFromAppraisalModel item in ListCalcAnnualWorkIncentive)
                {
                    var bonusRequest = new MasterRequestsModel
                    {
                        MainType = (byte)MainRequestType.OriginalRequest,
                        DepartmentApproval = (byte)DepartmentApproval.Draft,
                        CreatedBy = CurrentUser.UserCode,
                        CreationDate = clientDateTime,
                        CreationDateHijri = dateHijri,
                        RequestDate = clientDateTime.Date,
                        RequestDateHijri = dateHijri,
                        RequestTypeCode = RequestTypeInt,
                        EmployeeCode = item.EmployeeCode,
                        TrackCode = trackCode,
                        WF_BonusesRequest =

                            new BonusesRequestModel
                            {
                                BonusAmount = item.NewIncentiveValue,
                                BonusTypeCode = bonusTypeCode,
                                IsFromAppraisal = true
                            }
                    };
                    // ProvideWorkflowAtAnyTime is set from the caller's authorization for the
                    // CalcEmpTotalBonuses menu.
                    bonusRequest.ProvideWorkflowAtAnyTime = CheckAuthorization((int)SystemMenus.CalcEmpTotalBonuses);
                    string errorMessage = string.Empty;
                    List<EmployeeModel> lstMailAddresses = new List<EmployeeModel>();
                    List<int> userIdz = new List<int>();
                    // A failed row is flagged and the loop goes on with the next one. Audit
                    // logging runs only for saved rows, and only when AuditingDataEnabled is set.
                    if (SaveBonusRequest(bonusRequest, ref errorMessage, ref lstMailAddresses, ref userIdz))
                    {
                        if (AppSettings.AuditingDataEnabled)
                            LogDataSave(bonusRequest, null);
                    }
                    else
                        oneInsertingHasError = true;
                }


            }
            catch (Exception)
            {
                // An exception stops the rows that remain, while rows already saved stay saved; it
                // is not logged here.
                oneInsertingHasError = true;
            }
            if (oneInsertingHasError)
            {
                return Json(new { success = true, errors = ValidationMessageRes.SaveSuccessWithErrorinSomeRows });
            }

            return Json(new { success = true, errors = ValidationMessageRes.SaveSuccess });
            #endregion
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Adds or edits through a repository opened and disposed per call. Returns true only when
        /// OperationResult is above 0. On an exception it logs, sets errorMessage to the general
        /// error and returns false.
        /// </summary>
        private bool SaveBonusRequest(MasterRequestsModel model, ref string errorMessage, ref List<EmployeeModel> lstMailAddresses, ref List<int> userIdz)
        {
            try
            {
                using (var _repository = new BonusRequestRepository(ConnectionString, CurrentLanguage))
                {
                    model.RequestTypeCode = RequestTypeInt;
                    // The bonus row takes the master code, which is 0 for a new request and the
                    // existing code for an edit.
                    model.WF_BonusesRequest.MasterRequestCode = model.MasterRequestCode.GetValueOrDefault();
                    model.WF_BonusesRequest.BonusMonth = (byte)model.RequestDate.Value.Month;
                    model.WF_BonusesRequest.BonusYear = (short)model.RequestDate.Value.Year;
                    if (model.MasterRequestCode.HasValue)
                        _repository.Edit(model, ref errorMessage, ref lstMailAddresses, ref userIdz);
                    else
                        _repository.Add(model, ref errorMessage, ref lstMailAddresses, ref userIdz);

                    if (_repository.OperationResult > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Bonus Request Error");
                errorMessage = Models.Base.Resources.ValidationMessageRes.GeneralError;
                return false;
            }
        }

        /// <summary>
        /// Writes the audit entry on a separate thread so the save does not wait for logging. A
        /// null oldEntity marks an insertion and any other value a modification, with English and
        /// Arabic remarks that name the employee code.
        /// </summary>
        private void LogDataSave(MasterRequestsModel newEntity, MasterRequestsModel oldEntity)
        {
            // The request, user code and connection strings are read here on the request thread
            // and captured by the delegate, so the thread does not read controller state after the
            // action returns.
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            ThreadStart LogDataThread = delegate
            {
                var loggingModel = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? string.Format("Inserting Bonus request for Employee {0}", newEntity.EmployeeCode) : string.Format("Updating Bonus request for Employee {0}", newEntity.EmployeeCode),
                    RemarksAr = oldEntity == null ? string.Format("إضافة طلب علاوة للموظف {0}", newEntity.EmployeeCode) : string.Format("تعديل طلب علاوة للموظف {0}", newEntity.EmployeeCode),
                    AuditType = oldEntity == null ? AuditTypes.Insertion : AuditTypes.Modification,
                };
                LogAsync(request, userCode, SystemMenus.CalcEmpTotalBonuses, new List<LoggingModel> { loggingModel }, connectionString, loggingConnectionString);
            };
            Thread NewLogDataThread = new Thread(LogDataThread);
            // As a background thread it does not keep the process alive at shutdown.
            NewLogDataThread.IsBackground = true;
            NewLogDataThread.Start();
        }

        #endregion

    }
}
