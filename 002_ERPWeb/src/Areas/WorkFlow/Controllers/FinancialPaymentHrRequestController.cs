/*
 * MVC controller for the financial payment HR request type of the workflow. Every read and write
 * goes through the injected IApiWorkFlowService, whose integration header the constructor stamps
 * with request type 31, so each later call on that service carries this type. Index loads the
 * print setting, the grid read action runs a search scoped to the current user, and the two Save
 * actions build a new or existing request and then post it to the add or edit endpoint. Delete and
 * Cancel change a request's state and call StartWorkFlowHub only when they succeed. The report
 * actions put a filter into ViewBag.Filter and return a partial view for AJAX requests or a full
 * view otherwise.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Microsoft.AspNet.SignalR;
using Models.Base;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Microsoft.CSharp.RuntimeBinder;
using SST.Integration;
using SSTArchitectureBase.Paging;
using Models.WorkFlow.Resources;

#endregion

using SST.Integration.Dto;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class FinancialPaymentHrRequestController : WorkFlowBaseController
    {
        /// <summary>
        /// The enum form of the request type is passed only to StartWorkFlowHub, while the integer
        /// below goes to service calls, search fields and model fields.
        /// </summary>
        private const global::Models.Base.RequestType RequestTypeEnum = global::Models.Base.RequestType.FinancialPaymentHr;
        private const int RequestTypeInt = 31;
        //API Service
        private readonly IApiWorkFlowService _apiWFService;

        public FinancialPaymentHrRequestController(IApiWorkFlowService apiWfService)
        {
            _apiWFService = apiWfService;
            // The header is set once per controller instance on the service's integration manager,
            // so every API call this controller makes afterwards carries request type 31.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #region Action Methods

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            var requestTypeResponse = await _apiWFService.GetRequestType(RequestTypeInt);
            // Only a null wrapper from the service sends the user to the failure view; otherwise
            // the print setting is read from its Response.
            if (requestTypeResponse == null) return View(ApiResponseFailure);
            var result = requestTypeResponse.Response;

            ViewBag.RequestTypeRepoPrint = result.RequsetPrint;

            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> FinancialPaymentHrRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // These assignments overwrite any user id, request type or paging that the client
            // sent, so the grid search is always limited to the current user and this request
            // type, with paging converted from the Kendo request.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            //Check if current user have authorization to view all requests.
            bool canViewAllRequests = CurrentUser.UserPrivileges.Any(p => p == 3974); //View All Requests

            WebApiResponse<PagingResult<FinancialPaymentHrRequestOutPutGridmodel>> response = await _apiWFService.GetSearchFinancialPaymentHRRequest(searchModel);
            var result = response.Response;
            // A missing result becomes an empty paging result, so the Kendo grid receives an empty
            // data set rather than a null.
            if (result == null)
            {
                result = new PagingResult<FinancialPaymentHrRequestOutPutGridmodel>();
            }
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // The client-local time and its Hijri conversion are computed once, so both dates
            // stamped on the model come from the same instant.
            var currentClientDateTime = GetClientDateTime(DateTime.UtcNow);

            ApiMasterRequestsModel model;
            if (id != null)
            {
                WebApiResponse<ApiMasterRequestsModel> requestResponse = await _apiWFService.GetFinancialPaymentHRRequest(id);
                model = requestResponse.Response;

                // For an existing request, the loaded model is stamped with the editing user, both
                // dates and the current language before it is shown.
                model.SetFactoryBeforeEdit(CurrentUser.UserCode, currentClientDateTime,
                    ERPWeb.Helper.DateUtilities.ConvertDateToHijri(currentClientDateTime), CurrentLanguage);

                // Id is known to be non-null in this branch, so this is simply id's value.
                model.FinancialPaymentHrRequestNavigations.MasterRequestCode = id ?? default;
                // The header-level cost center is copied from the first detail line of the loaded
                // request.
                model.FinancialPaymentHrRequestNavigations.CostCenterCode = model.FinancialPaymentHrRequestNavigations.FinancialPaymentHrRequestDetails.FirstOrDefault().CostCenterCode;
            }
            else
            {
                // A new request starts with the current user and employee as creator, an empty
                // navigation model, and this request type.
                model = ApiMasterRequestsModel.CreateFactory(CurrentUser.UserCode, CurrentUser.EmployeeCode, currentClientDateTime,
                     ERPWeb.Helper.DateUtilities.ConvertDateToHijri(currentClientDateTime));
                model.FinancialPaymentHrRequestNavigations = new FinancialPaymentHrRequestModel();
                model.RequestTypeCode = RequestTypeInt;
            }

            // Payment types for the form's drop-down are loaded in both the add and edit cases.
            WebApiResponse<List<FinancialPaymentTypeModel>> response = await _apiWFService.GetFinancialPaymentTypeRelatedForHr();
            var result = response.Response;
            ViewBag.FinancialPaymentTypes = result;

            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiMasterRequestsModel model)
        {
            // Edits are refused when the request already has any approval, has a MainType other
            // than 0, or was created by another user; a new request, whose MasterRequestCode is
            // null, skips this check.
            if (model.MasterRequestCode != null && (model.HaveAnyApproval || model.MainType != 0 || model.CreatedBy != CurrentUser.UserCode))
                return Json(new { status = false, message = WFCommonRes.MsgCantEditRequestHaveAction });

            if (!ModelState.IsValid) return Json(new { status = false, message = GetModelError() });
            var message = string.Empty;
            var success = false;

            // The request type is forced on the server, whatever the posted form contained.
            model.RequestTypeCode = RequestTypeInt;

            if (model.WfMasterRequestsFiles?.Any() == true)
            {
                ERPWeb.Helper.LocalStorageManagement _localStorageManagement = new ERPWeb.Helper.LocalStorageManagement();
                //Get files as its bytes and fill model property
                model.WfMasterRequestsFiles.ForEach(p =>
                {

                    // The posted file name is reduced to its last path segment with
                    // Path.GetFileName before it is resolved to a workflow attachment path. Only
                    // files that exist there get Filebase64 filled; any other entry is sent
                    // without bytes.
                    string srcFile = GetWorkFlowSourceFileAttachment(System.IO.Path.GetFileName(p.FileName));
                    if (System.IO.File.Exists(srcFile))
                    {
                        byte[] srcFileBytes = _localStorageManagement.ReadFile(srcFile);
                        p.Filebase64 = Convert.ToBase64String(srcFileBytes, 0, srcFileBytes.Length);
                    }

                });
            }

            //Send Request To Service
            var isAdd = model.MasterRequestCode == null;
            // On edit, each detail line is stamped with the master request code, so the edit call
            // sends details linked to the right request.
            if (!isAdd)
                model.FinancialPaymentHrRequestNavigations.FinancialPaymentHrRequestDetails.ForEach(p => p.MasterRequestCode = model.MasterRequestCode.Value);

            WebApiResponse<MasterRequestPostResponseModel> response;
            // A null MasterRequestCode selects the add endpoint; any value selects edit for that
            // code.
            if (model.MasterRequestCode != null)
            {

                response = await _apiWFService.EditFinancialPaymentHRRequest(model, model.MasterRequestCode);

            }
            else
            {
                response = await _apiWFService.AddFinancialPaymentHRRequest(model);
            }

            // This flag is assigned only after the add or edit call has returned.
            model.ProvideWorkflowAtAnyTime = CheckAuthorization((int)WorkFlowOperations.ChangeRequestWFAnyTime);
            success = response.IsSucceded;
            // The service's own message is preferred, and the resource default for success or
            // failure is used only when it is null or empty.
            if (success)
                message = string.IsNullOrEmpty(response.Message) ? global::Models.Base.Resources.ValidationMessageRes.SaveSuccess : response.Message;
            if (!success)
                message = string.IsNullOrEmpty(response.Message) ? global::Models.Base.Resources.ValidationMessageRes.SaveFailed : response.Message;
            // Unlike Delete and Cancel, Save calls the hub whether or not the service call
            // succeeded.
            StartWorkFlowHub(RequestTypeEnum);
            return Json(new { status = success, message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            var status = false;
            var message = string.Empty;

            try
            {
                // Success depends only on the service's IsSucceded. An exception is logged and
                // reported with the general error message instead of being thrown to the client.
                WebApiResponse<bool> response = await _apiWFService.RemoveFinancialPaymentHRRequest(id);

                if (response.IsSucceded)
                {
                    status = true;
                    message = string.IsNullOrEmpty(response.Message) ? global::Models.Base.Resources.ValidationMessageRes.DeleteSuccess : response.Message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(response.Message) ? global::Models.Base.Resources.ValidationMessageRes.DeleteFailed : response.Message;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = global::Models.Base.Resources.ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Delete Financial Payment HR Request Error");
            }
            // The hub is called only after a successful delete.
            if (status)
                StartWorkFlowHub(RequestTypeEnum);

            return Json(new { status, message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            var status = false;
            var message = string.Empty;
            var currentClientDateTime = GetClientDateTime(DateTime.UtcNow);
            try
            {
                ApiMasterRequestsModel financialPaymentHrRequest = new ApiMasterRequestsModel();

                // The cancel payload is a fresh model that CreateFactoryForCancelRequest fills
                // from the id, the user and both dates; the returned employee list is not used
                // here.
                financialPaymentHrRequest.CreateFactoryForCancelRequest(id, CurrentUser.UserCode,
                    currentClientDateTime, ERPWeb.Helper.DateUtilities.ConvertDateToHijri(currentClientDateTime));
                WebApiResponse<List<EmployeeModel>> response = await _apiWFService.CancelRequest(financialPaymentHrRequest);

                // When the service reports failure without throwing, status stays false and the
                // message stays an empty string.
                if (response.IsSucceded)
                {
                    message = WFCommonRes.RequestCancelSaveSuccessWithSendingEmail;
                    status = true;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = global::Models.Base.Resources.ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Cancel Financial Payment Hr Request Error");
            }
            if (status)
                StartWorkFlowHub(RequestTypeEnum);

            return Json(new { status, message });
        }

        public async Task<ActionResult> FinancialPaymentHrRequestSignatures(int id)
        {
            // The signature list from the service is handed to the partial view as it is, even if
            // it is null.
            WebApiResponse<List<ApiMasterRequestsSignatureModel>> response = await _apiWFService.GetMasterRequestsSignatures(id);
            var financialPaymentSignatures = response.Response;

            return PartialView(financialPaymentSignatures);
        }

        public async Task<ActionResult> Details(int id)
        {
            ApiMasterRequestsModel model = new ApiMasterRequestsModel();
            // Any exception in this block is swallowed, and the view gets whatever state model has
            // reached: the empty model if the call failed, or the loaded details if a later step
            // threw. In that second case the ViewBag entries may be unset.
            try
            {
                WebApiResponse<FinancialPaymentHRReqtCustomDetailsModel> response = await _apiWFService.GetFinancialPaymentHRRequestDetails(id);
                var responseResult = response.Response;

                model = responseResult.RequestDetails;

                ViewBag.FinancialPaymentTypes = responseResult.FinancialPaymentTypes;
                // The previous signature files are used when the list has entries; otherwise a new
                // empty list is supplied.
                ViewBag.MasterRequestsSignatureFiles = responseResult.PreviousMasterRequestsSignatureFiles.Any() ? responseResult.PreviousMasterRequestsSignatureFiles : new List<MasterRequestsSignatureFileModel>();

            }
            catch (Exception)
            {

            }
            return PartialView(model);
        }

        #endregion

        #region Reprots

        public ActionResult FinancialPaymentHrReport(RequestSearch searchModel)
        {
            // RequestNotForEmployee is set before GetFilterWfReport builds the filter, so the
            // report filter always includes that setting.
            searchModel.RequestNotForEmployee = true;
            var filter = GetFilterWfReport(searchModel);
            //***** set viewbag at any workflow
            ViewBag.Filter = filter;
            if (Request.IsAjaxRequest())
                return PartialView("HrReport", searchModel);

            return View("HrReport", searchModel);
        }

        public ActionResult FinancialPaymentHrByRequestReport(int masterRequestCode)
        {
            // The filter selects one master request; masterRequestCode is an int, so only its
            // number is placed into the clause.
            ViewBag.Filter = "where WF_MasterRequests.MasterRequestCode =" + masterRequestCode;
            if (Request.IsAjaxRequest())
                return PartialView("HrReportByRequest");

            return View("HrReportByRequest");
        }
        #endregion
    }
}
