/*
 * Serves the new-hire request screens of the workflow area by passing each action to an API
 * workflow service and shaping what comes back for Kendo grids, Razor views or JSON replies. The
 * constructor sets header data for this request type on the service's integration manager, so
 * every later call made through that service carries it. Grid reads either hand Kendo paging to
 * the service or page a returned list in memory, and a null list becomes an empty one. Save,
 * delete and cancel answer with a status and message object and start the workflow hub only on
 * success. Save first attaches base64 copies of previously uploaded files found in local storage.
 */
using BLL.Base;
using BLL.Common;
using BLL.WorkFlow;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using ERPWeb.Hubs;
using ERPWeb.Helper;
using ERPWeb.Areas.WorkFlow.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using SSTArchitectureBase.Paging;
using SST.Integration.Dto;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class NewHireRequestApiController : WorkFlowBaseController
    {
        /// <summary>
        /// Both constants come from one enum value, so the header data and the hub notifications
        /// always name the same request type.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.NewHireRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;

        private readonly IApiWorkFlowService _apiWFService;
        public NewHireRequestApiController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Runs before any action can use the service, so every service call made by this
            // controller goes out with the new-hire header data.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);

        }

        [Audit()]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async System.Threading.Tasks.Task<ActionResult> NewHireRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The search is always narrowed to the signed-in user's codes, which overwrites any
            // values the client posted in these two fields.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchEmployeeId = CurrentUser.EmployeeCode;
            // Paging, sorting and filtering are done by the service. The paged result is converted
            // back into the shape the Kendo grid expects.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var requestsResponses = await _apiWFService.GetSearchNewHireRequest(searchModel);
            PagingResult<ApiNewHireRequestModel> result = requestsResponses.Response;
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        public async System.Threading.Tasks.Task<ActionResult> gridKeeping_Read([DataSourceRequest] DataSourceRequest request, int? newHireRequestCode)
        {
            // A null code is passed on unchanged. Unlike the main grid, this list is paged and
            // sorted in memory by ToDataSourceResult after the whole list has been fetched.
            var response = await _apiWFService.GetNewHireRequestKeeping(newHireRequestCode);
            List<KeepingModel> result = response.Response;

            if (result == null)
                result = new List<KeepingModel>();

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public async System.Threading.Tasks.Task<ActionResult> gridDocumentsFiles_Read([DataSourceRequest] DataSourceRequest request, int? newHireRequestCode)
        {
            // The grid read passes false and the detail read passes true. The detail read also
            // needs a non-null code.
            var response = await _apiWFService.GetNewHireDocumentsFiles(newHireRequestCode, false);
            List<NewHireRequestFilesModel> result = response.Response;

            if (result == null)
                result = new List<NewHireRequestFilesModel>();

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public async System.Threading.Tasks.Task<ActionResult> gridDocumentsFilesDetail_Read([DataSourceRequest] DataSourceRequest request, int newHireRequestCode)
        {
            var response = await _apiWFService.GetNewHireDocumentsFiles(newHireRequestCode, true);
            List<NewHireRequestFilesModel> result = response.Response;

            if (result == null)
                result = new List<NewHireRequestFilesModel>();

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public async System.Threading.Tasks.Task<ActionResult> gridPositionCondition_Read([DataSourceRequest] DataSourceRequest request, string positionCode, int? newHireRequestCode)
        {
            // Without a position code the service is not called, and the grid receives a JSON null
            // instead of a data source result.
            if (string.IsNullOrEmpty(positionCode))
                return Json(null, JsonRequestBehavior.AllowGet);

            var response = await _apiWFService.GetNewHirePositionCondition(positionCode, newHireRequestCode);
            List<NewHireRequestConditionModel> result = response.Response;

            if (result == null)
                result = new List<NewHireRequestConditionModel>();

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        [SSTAuthorizationActionFilterBefore()]
        public async System.Threading.Tasks.Task<ActionResult> Save(int? id, string pageRef)
        {
            // A user without a location code is sent as location 0.
            var response = await _apiWFService.GetNewHireRequestPrepareSave(id, (byte)CurrentUser.LocationCode.GetValueOrDefault());
            var result = response.Response;
            var model = result.NewHireRequest;
            // An empty or missing pageRef falls back to "R". Details applies the same rule.
            ViewBag.PageRef = string.IsNullOrEmpty(pageRef) ? "R" : pageRef;
            ViewBag.Basis = result.BasisList;
            ViewBag.CurriencesRates = result.CurrenciesRateList;
            ViewBag.Curriences = result.CurrencyList;
            ViewBag.ConditionCategory = result.ConditionCategoryList;
            ViewBag.DocumentsTypes = result.DocumentsTypesList;
            ViewBag.MinHiringDate = result.MinHiringDate;
            ViewBag.ResidenceType = result.ResidenceTypeList;

            //Requset Lookups
            var responseNewHireRequestLookups = await _apiWFService.GetNewHireRequestLookups();
            var requestLookups = responseNewHireRequestLookups.Response;
            ViewBag.RequestLookups = requestLookups;

            // For a new request, the birth date from the prepare call is cleared so the form opens
            // without one.
            if (!id.HasValue)
            {
                model.BirthDate = null;
            }
            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore()]
        public async System.Threading.Tasks.Task<ActionResult> SaveRequest(ApiNewHireRequestModel model)
        {
            string message = string.Empty;
            // Only the file name of the posted path is used. It is resolved against the workflow
            // attachment folder, and if no file is there the image is skipped without an error.
            if (!string.IsNullOrEmpty(model.EmployeeImage))
            {
                LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                var sourceFile = GetWorkFlowSourceFileAttachment(Path.GetFileName(model.EmployeeImage));
                if (System.IO.File.Exists(sourceFile))
                {
                    byte[] bytes = _localStorageManagement.ReadFile(sourceFile);
                    model.EmployeeImageFilebase64 = Convert.ToBase64String(bytes, 0, bytes.Length);
                }
            }

            if (model.WF_NewHireRequestFiles != null && model.WF_NewHireRequestFiles.Count > 0)
            {
                LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                foreach (var item in model.WF_NewHireRequestFiles)
                {
                    // The stored name has the document type code inserted before the extension.
                    // For example, "cv.pdf" with type code 3 is looked up as "cv_3.pdf". A file
                    // that is not found keeps Filebase64 unset.
                    string sourceFileName = Path.GetFileNameWithoutExtension(item.FileName) + "_" + item.DocumentsTypeCode.ToString() + Path.GetExtension(item.FileName);
                    var sourceFile = GetWorkFlowSourceFileAttachment(sourceFileName);
                    if (System.IO.File.Exists(sourceFile))
                    {
                        byte[] bytes = _localStorageManagement.ReadFile(sourceFile);
                        item.Filebase64 = Convert.ToBase64String(bytes, 0, bytes.Length);
                    }
                }
            }

            WebApiResponse<ApiNewHireRequestModel> response;
            // Having a NewHireRequestCode means the request is an edit; without one the request is
            // added as new.
            if (model.NewHireRequestCode.HasValue)
            {
                response = await _apiWFService.EditNewHireRequest(model, model.NewHireRequestCode);
            }
            else
            {
                response = await _apiWFService.AddNewHireRequest(model);
            }

            // On failure the service's own message is returned and the hub is not started.
            if (!response.IsSucceded)
                return Json(new { status = false, message = response.Message });

            StartWorkFlowHub(RequestType.NewHireRequest);
            message = ValidationMessageRes.SaveSuccessWithSendingEmail;
            return Json(new { status = response.IsSucceded, message = message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore()]
        public async System.Threading.Tasks.Task<ActionResult> Delete(int id)
        {
            bool status;
            var message = string.Empty;
            try
            {
                // Any exception from the service is caught below and turned into the general error
                // message with status false, so a failed delete never triggers the hub.
                var response = await _apiWFService.RemoveNewHireRequest(id);
                status = response.IsSucceded;
                message = status ? ValidationMessageRes.DeleteSuccess : ValidationMessageRes.DeleteFailed;
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;

                // The full exception text is logged under the error category; the client sees only
                // the generic message.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete New Hire Request Error");
            }
            if (status)
                StartWorkFlowHub(RequestType.NewHireRequest);
            return Json(new { status = status, message = message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore()]
        public async System.Threading.Tasks.Task<ActionResult> Cancel(int id)
        {
            bool status;
            var message = string.Empty;
            try
            {
                var cancelResponse = await _apiWFService.CancelNewHireRequest(id);
                var cancelResult = cancelResponse.Response;
                status = cancelResponse.IsSucceded;
                // On success a fixed resource text is shown. On failure the service's own message
                // is passed through instead of a generic delete-style message.
                message = status ? NewEmployeesRequestRes.CancelNewEmployeesSuccess : cancelResponse.Message;
            }
            catch (Exception ex)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;

                // Logged the same way as in Delete but under its own title, so the two failures
                // can be told apart in the log.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Cancel New Hire Request Error");
            }
            if (status)
                StartWorkFlowHub(RequestType.NewHireRequest);
            return Json(new { status = status, message = message });
        }

        public async System.Threading.Tasks.Task<ActionResult> NewHireRequestSignatures(int id)
        {
            var response = await _apiWFService.GetNewHireRequestSignatures(id);
            var requestSignatures = response.Response;
            // The same signature data is rendered as a partial view for AJAX calls and as a full
            // page otherwise.
            if (Request.IsAjaxRequest())
                return PartialView(requestSignatures);
            return View(requestSignatures);
        }

        public async System.Threading.Tasks.Task<ActionResult> Details(int id, string pageRef)
        {
            var response = await _apiWFService.GetNewHireRequestDetails(id);
            var requestDetails = response.Response;
            var model = requestDetails.NewHireRequest;
            ViewBag.Basis = requestDetails.Basis;
            // Lookups for the read-only page come from the details response rather than from the
            // prepare-save call that Save uses.
            ViewBag.PageRef = string.IsNullOrEmpty(pageRef) ? "R" : pageRef;
            ViewBag.ConditionCategory = requestDetails.ConditionCategory;
            ViewBag.CurriencesRates = requestDetails.CurrenciesRate;
            ViewBag.Curriences = requestDetails.Currency;
            ViewBag.SecurityUsers = requestDetails.SecurityUser;

            //Requset Lookups
            var responseNewHireRequestLookups = await _apiWFService.GetNewHireRequestLookups();
            var requestLookups = responseNewHireRequestLookups.Response;
            ViewBag.RequestLookups = requestLookups;

            return View(model);
        }

        public ActionResult NewHireRequestDetails(long id)
        {
            // The configuration value is read on every call. Convert.ToInt32 throws if the
            // configured text is not a whole number.
            var reportTypeConfig = CommonHelper.GetConfigParameter("WFNewHirePrintReportForm");
            var reportType = Convert.ToInt32(reportTypeConfig.ConfigValue);
            if (Request.IsAjaxRequest())
            {
                // Only the configured value 81 selects the "Report" partial, which gets the bare
                // id. Any other value selects "ReportTwo".
                if (reportType == 81)
                {
                    ViewBag.NewHireRequestRequestCode = id;
                    return PartialView("Report");
                }
                else
                {
                    // The id is embedded in a filter string. For example, id 42 gives "?where
                    // [WF_NewHireRequest].NewHireRequestCode=42".
                    ViewBag.NewHireRequestRequestCode = "?where [WF_NewHireRequest].NewHireRequestCode=" + id.ToString();
                    return PartialView("ReportTwo");
                }
            }
            else
                return View("Report");
        }

        /// <summary>
        /// Responses are output-cached for 60 seconds, so contracts changed within that window may
        /// not show for the same project code until the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetContracts(int? projectCode)
        {
            // Contracts are read directly through a LookupRepository using the controller's
            // connection string and current language, not through the API workflow service.
            LookupRepository _lookupRepo = new LookupRepository(ConnectionString, CurrentLanguage);
            var contracts = _lookupRepo.GetNewHireContracts(projectCode);
            return Json(contracts, JsonRequestBehavior.AllowGet);
        }
    }
}
