/*
 * Handles approving or refusing the signature steps of contract-renewal workflow requests for one
 * fixed request type. Index prepares the page with the request type's comment rules and the
 * contract list, and a Kendo grid pulls the current user's signatures through the read action. The
 * GET Save decrypts the identifiers and loads the request, the signer's step, the employee and the
 * signature history into ViewBag. The POST Save submits each signature with the chosen contract
 * code and dates, then notifies the workflow hub. The constructor stamps the service's integration
 * header with the request type, so every later API call carries it.
 */
using BLL.Base;
using BLL.Logging;
using BLL.Personal;
using BLL.WorkFlow;
using BLL.AdminComm;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Net.Http;
using BLL.Common;
using Models.Common;
using SSTArchitectureBase.Paging;
using static BLL.Base.LogInterface;
using Models.Base;
using Models.Base.Resources;
using Models.ERP;


namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class RenewContractRequestSignatureController : WorkFlowBaseController
    {

        /// <summary>
        /// Enum form of the same request type, used only for the hub notification; C# constants may
        /// reference one another regardless of declaration order.
        /// </summary>
        private const RequestType RequestTypeEnum = (RequestType)RequestTypeInt;

        /// <summary>
        /// Single source of the request type for the header, API searches and repository lookups;
        /// changing it moves all of them together.
        /// </summary>
        private const int RequestTypeInt = 60;

        private readonly IApiWorkFlowService _apiWorkFlowService;

        /// <summary>
        /// Backed by TempData; Peek reads without marking the entry for removal, so the value
        /// survives later requests, and a missing entry reads as false.
        /// </summary>
        private bool RenewContractRequestTrackIsOrdered
        {
            get { return (bool?)TempData.Peek("RenewContractRequestTrackIsOrdered") ?? false; }
            set { TempData["RenewContractRequestTrackIsOrdered"] = value; }
        }
        public RenewContractRequestSignatureController (IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // Runs once per controller instance, before any action, so each API call made through
            // the service is tagged with this request type.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            // Only a null response is caught here; the cast below uses as and does not check its
            // own result.
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);

            var requesttype = requestTypeResponse.Response as ApiRequestTypeModel;
            ViewBag.SignatureRefusedComentMandatory = requesttype.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requesttype.SignatureApprovedCommentMandatory;
            // Each page load starts with the ordered-track flag cleared.
            RenewContractRequestTrackIsOrdered = false;
            if (requestId != null)
            {
                ViewBag.RequestId = requestId;
            }
            var responseContract = await _apiWorkFlowService.GetContracts();
            ViewBag.Contracts = responseContract.Response;
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> RenewContractRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User and type are overwritten server-side whatever the client posted, so the grid
            // only lists the current user's signatures of this type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            var RenewContractSignaturesList = response.Response as PagingResult<ApiMasterRequestsSignatureModel>;
            // A missing or differently typed payload becomes an empty page, so the grid renders
            // empty instead of failing.
            if (RenewContractSignaturesList == null)
                RenewContractSignaturesList = new PagingResult<ApiMasterRequestsSignatureModel>();

            return Json(this.ConvertPagingResultToDataSourceResult(RenewContractSignaturesList), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Identifiers arrive encrypted in the URL and are decrypted and parsed before use.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            int requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));
            ApiMasterRequestsSignatureModel model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);
            var getRenewContractresponse = await _apiWorkFlowService.GetRenewContractRequest(model.MasterRequestCode);
            var request = getRenewContractresponse.Response as ApiMasterRequestsModel;

            // Finds the signer's own step among the request's signatures; when none matches, the
            // step becomes 0 and IsRecommandOnly falls back to false.
            ApiMasterRequestsSignatureModel signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            model.StepNumber = signature == null ? 0 : signature.StepNumber;
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // A request with no employee code is looked up as employee 0.
            EmployeeModel employeeInfo = empRepository.GetEmployeeInfo(request.EmployeeCode ?? 0);

            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;

            ViewBag.RequestModel = request;
            ViewBag.MasterRequestsSignatureFiles = request.MasterRequestsSignatureFiles;


            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.IsRecommandOnly = signature?.IsRecommandOnly ?? false;
            var response = await _apiWorkFlowService.GetMasterRequestsSignatures(model.MasterRequestCode);
            ViewBag.RequestSignatures = response.Response;
            var responseRecommendation = await _apiWorkFlowService.GetRecommendationType();
            ViewBag.RecommendationTypes = responseRecommendation.Response.ToList();

            // True when the request's employee is in the current user's full-option employee list.
            ViewBag.IsFinancialPrivilege = CurrentUser.UserEmployeesFullOption.Contains(employeeInfo.EmployeeCode);

            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [ERPWeb.JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel, byte? contractCode, DateTime? contractFromDate, DateTime? contractToDate)
        {
            var status = false;
            var message = string.Empty;
            var anyException = false;
            var anySaved = false;
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);
            // One row with Approved equal to 0 rejects the whole batch before anything is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { success = false, message = ValidationMessageRes.SelectAnotherOption });

            foreach (ApiMasterRequestsSignatureModel model in lstRequestSignatureModel)
            {
                try
                {
                    // Attachments are read from local storage and base64-encoded into the model so
                    // the API receives their content; files missing on disk are sent without
                    // content.
                    if (model.MasterRequestsSignatureFiles != null)
                    {
                        LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                        model.MasterRequestsSignatureFiles.ForEach(p =>
                        {
                            string filePath = GetWorkFlowSourceFileAttachment(p.FileName);
                            if (System.IO.File.Exists(filePath))
                            {
                                var fileContent = _localStorageManagement.ReadFile(filePath);
                                p.Filebase64 = Convert.ToBase64String(fileContent, 0, fileContent.Length);
                            }
                        });
                    }
                    var userId = 0;

                    // Both the client-local time and its Hijri form are stamped on the signature.
                    var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                    model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime, 0), CurrentUser.UserCode, RequestTypeInt);
                    // Every signature in the batch gets the same contract code and dates from this
                    // post.
                    model.UpdateRequestExtraProperty = new ApiUpdateRequestExtraPropertyModel();
                    model.UpdateRequestExtraProperty.RenewContractRequestRenewContractCode = contractCode;
                    model.UpdateRequestExtraProperty.RenewContractRequestRenewContractFromDate = contractFromDate;
                    model.UpdateRequestExtraProperty.RenewContractRequestRenewContractToDate = contractToDate;
                    var response = await _apiWorkFlowService.SaveSignature(model);
                     userId = response.Response;
                    status = response.IsSucceded;
                    // anySaved stays true once any row succeeds; message keeps only the most
                    // recent failure text.
                    anySaved |= status;
                    if (!status)
                    {
                        anyException = true;
                        message = response.Message;
                    }

                }
                catch (Exception ex)
                {
                    // An exception marks the batch as partly failed, is logged, and the loop moves
                    // on to the next row.
                    anyException = true;
                    WriteLog(ex.ToString(), LogCategory.Exception, "Save  RenewContract Request Signature Error");
                }
            }
            // Example with three rows: if all three fail, this returns failure with the last API
            // message or the generic text; if one succeeds, execution continues and the
            // partial-success message is returned.
            if (anyException && !anySaved)
            {
                return Json(new { success = false, message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message });
            }

            // Reached once at least one row saved, and also for an empty list, which reports full
            // success.
            StartWorkFlowHub(RequestTypeEnum);
            if (anyException)
            {
                return Json(new { success = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            }
            else
            {
                return Json(new { success = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail });
            }


        }
    }
}
