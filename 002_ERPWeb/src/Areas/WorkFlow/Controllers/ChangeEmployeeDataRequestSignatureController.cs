/*
 * Lets the current user list and sign change-employee-data workflow requests through a workflow
 * API service. The constructor sets header data on that service's integration manager before any
 * action calls it. Index and the GET Save pass the request type's comment-mandatory flags to
 * views. The grid read action fixes the search to the current user and this request type. The GET
 * Save decrypts ids and gathers the request, signature step and employee details; the POST Save
 * sends each submitted signature and reduces the outcomes to one JSON result.
 */
using BLL.Base;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ChangeEmployeeDataRequestSignatureController : WorkFlowBaseController
    {
        #region Field
        /// <summary>
        /// Every read and save in this controller goes through this service.
        /// </summary>
        private readonly IApiWorkFlowService _apiWorkFlowService;
        private const RequestType RequestTypeEnum = RequestType.ChangeEmployeeDataRequest;

        /// <summary>
        /// Numeric request type id sent in the header and in every request-type-specific API call.
        /// </summary>
        private const int RequestTypeInt = 42;
        #endregion
        #region Constructors

        public ChangeEmployeeDataRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // Runs once per controller instance, so the header is in place before any action makes
            // an API call.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #endregion

        // GET: WorkFlow/ChangeEmployeeDataRequestSignature
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            // The view reads this response's two flags to decide whether approving or refusing
            // must carry a comment.
            WebApiResponse<ApiRequestTypeModel> requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);

            // A missing response or a response without a request type shows the failure view.
            if (requestTypeResponse?.Response == null)
                return View(ApiResponseFailure);

            var result = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = result.SignatureApprovedCommentMandatory;
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ChangeEmployeeDataRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            // Overwrites whatever user and request type the client posted, so the grid only lists
            // the current user's signatures for this request type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            // Turns the grid's page, sort and filter state into the API's paging form.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            WebApiResponse<PagingResult<ApiMasterRequestsSignatureModel>> response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            PagingResult<ApiMasterRequestsSignatureModel> changeEmployeeDataRequestSignatures = response?.Response;
            // A null response becomes an empty page, so the grid still receives a result.
            if (response == null)
                changeEmployeeDataRequestSignatures = new PagingResult<ApiMasterRequestsSignatureModel>();

            return Json(this.ConvertPagingResultToDataSourceResult(changeEmployeeDataRequestSignatures), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted in the URL; decrypted text that is not numeric makes
            // Convert.ToInt32 throw FormatException.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            int requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));

            ApiMasterRequestsSignatureModel model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            WebApiResponse<ApiMasterRequestsModel> requestresponse = await _apiWorkFlowService.GetChangeEmployeeDataRequest(requestId);
            ApiMasterRequestsModel request = requestresponse?.Response;
            if (request == null)
                return View(ApiResponseFailure);
            // Finds the signature row whose code matches the decrypted id within the loaded
            // request.
            ApiMasterRequestsSignatureModel signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);

            // With no matching signature the step number falls back to 0.
            model.StepNumber = signature?.StepNumber ?? 0;

            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            ViewBag.RequestModel = request;

            // A null employee code is sent as 0.
            WebApiResponse<EmployeeModel> employeeResponse = await _apiWorkFlowService.GetEmployeeInfo(request.EmployeeCode.GetValueOrDefault());
            EmployeeModel employeeInfo = employeeResponse?.Response;
            if (employeeInfo == null)
                return View(ApiResponseFailure);
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;

            WebApiResponse<List<EmployeeDataTypeModel>> employeedataTypeResponse = await _apiWorkFlowService.GetEmployeeDataType();
            // List of employee data types that the view uses to show the requested changes.
            ViewBag.EmployeeDataType = employeedataTypeResponse.Response;

            WebApiResponse<ApiRequestTypeModel> requestTyperesponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            ApiRequestTypeModel requestType = requestTyperesponse.Response;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;

            // Ajax calls get only the partial markup, for example when the form is loaded into a
            // dialog; other calls get the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        [HttpPost]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            bool anyException = false;
            bool anySaved = false;
            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);
            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            string message = string.Empty;
            bool status = false;
            BLL.Personal.EmployeeRepository empRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            // If any row still has Approved equal to 0, the whole batch is rejected before
            // anything is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { success = false, message = ValidationMessageRes.SelectAnotherOption });

            foreach (ApiMasterRequestsSignatureModel model in lstRequestSignatureModel)
            {
                try
                {
                    // Client time is taken per row, so each signature carries its own Gregorian
                    // and Hijri timestamp along with the signer's code.
                    DateTime clientTime = GetClientDateTime(DateTime.UtcNow);
                    model.SetFactorBeforeSaveSig(clientTime, DateUtilities.ConvertDateToHijri(clientTime), CurrentUser.UserCode, RequestTypeInt);

                    WebApiResponse<int> response = await _apiWorkFlowService.SaveSignature(model);
                    int userId = 0;
                    userId = response.Response;
                    status = response.IsSucceded;
                    // Stays true once any row saves. For example, with three rows where only the
                    // second succeeds, anySaved ends true and anyException ends true.
                    anySaved |= status;
                    if (status)
                    {
                        WebApiResponse<ApiMasterRequestsModel> getRequestResponse = await _apiWorkFlowService.GetChangeEmployeeDataRequest(model.MasterRequestCode);
                        ApiMasterRequestsModel request = getRequestResponse.Response;


                    }
                    // A save the API reports as unsuccessful counts the same as a thrown
                    // exception.
                    if (!status) anyException = true;

                }
                catch (Exception ex)
                {
                    anyException = true;
                    // The error is logged and the loop moves on, so one bad row does not stop the
                    // remaining rows.
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Change Employee Data Request Signature Error");
                }
            }
            // A failure with no row saved reports failure; with some rows saved any failure still
            // reports success, naming the rows that failed.
            if (anyException && !anySaved)
            {
                // The generic save-failed text is used whenever message is empty.
                return Json(new { success = false, message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message });
            }
            else if (anyException)
            {
                // Mixed outcome: the three-row example above lands here.
                return Json(new { success = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            }
            else
            {
                // Every row saved without error.
                return Json(new { success = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail }); ;
            }
        }
    }
}
