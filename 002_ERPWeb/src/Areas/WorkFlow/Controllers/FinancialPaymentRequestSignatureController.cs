/*
 * An MVC controller that lets the current user view, open and sign financial payment workflow
 * requests, with every data call going through the injected workflow API service. The constructor
 * tags that service's integration header with this request type, so later calls carry it. Index
 * loads the request type's comment rules for the grid page, and the grid read action pages the
 * user's own signatures. The GET Save builds a signature model from encrypted ids and fills
 * ViewBag with the request, its signatures, files and employee data. The POST Save stamps each
 * submitted signature with the user and client time, embeds attached files as base64, saves it
 * through the API and starts the workflow hub when the batch counts as saved.
 */
using BLL.Base;
using BLL.WorkFlow;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.WorkFlow;
using SSTArchitectureBase.Paging;
using ERPWeb.Helper;
using SSTWebClients;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json.Linq;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using ERPWeb.Helper;


namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class FinancialPaymentRequestSignatureController : WorkFlowBaseController
    {
        #region "Variables"

        private const RequestType RequestTypeEnum = RequestType.FinancialPaymentRequest;
        /// <summary>
        /// Integer form of the request type, sent to the API in header data, queries and each saved
        /// signature.
        /// </summary>
        private const int RequestTypeInt = (int)RequestType.FinancialPaymentRequest;

        private readonly IApiWorkFlowService _apiWFService;

        #endregion

        #region "Constructor"

        public FinancialPaymentRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Runs once per controller instance, before any action, so every API call made from it
            // carries this request type.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #endregion

        #region "Read"

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {

            var requestTypeResponse = await _apiWFService.GetRequestType(RequestTypeInt);
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);

            ApiRequestTypeModel result = requestTypeResponse.Response;
            // These flags tell the view whether a comment must be entered when refusing or
            // approving.
            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = result.SignatureApprovedCommentMandatory;

            // The id is passed only when supplied, so the view can open one request directly.
            if (requestId != null)
                ViewBag.RequestId = requestId; //لتقوم بالرجوع عليها في الكنترول عبر رابط آخر

            return View();
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> FinancialPaymentRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User code and request type are always overwritten here, whatever the client sent;
            // the Srch date filters are copied into the request-date fields of the same model.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            // Kendo page, size and sort settings are converted into the paging request the service
            // takes.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            searchModel.FromRequestDate = searchModel.SrchFromDate;
            searchModel.ToRequestDate = searchModel.SrchToDate;

            var response = await _apiWFService.GetRequestSignaturesByUser(searchModel);
            PagingResult<ApiMasterRequestsSignatureModel> FinancialPaymentRequestSignaturesList = response.Response;

            return Json(ConvertPagingResultToDataSourceResult(FinancialPaymentRequestSignaturesList), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region "Save"

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids come encrypted from the URL; these conversions sit outside the try, so a
            // value that does not decrypt to a number ends the action with an exception.
            var id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            var requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));

            
            ApiMasterRequestsSignatureModel model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId); 
            // Any failure while loading details is swallowed, and the view still gets the model
            // with only its ids and whatever ViewBag entries were set before the failure.
            try
            {
                var financialPaymentRequestDetailsresponse = await _apiWFService.GetFinancialPaymentRequestDetails(requestId);
                ApiMasterRequestsModel request = financialPaymentRequestDetailsresponse.Response;


                ViewBag.FinancialPaymentSignatures = request.WfMasterRequestsSignatures;
                var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
                // If no signature has this code, the step number falls back to 0.
                model.StepNumber = signature?.StepNumber ?? 0;

                
                ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
                ViewBag.StepNumber = model.StepNumber;
                ViewBag.PreviousMasterRequestsSignatureFiles = request.MasterRequestsSignatureFiles;
               
                
                // The creator's display name follows the current UI language.
                request.CreatedByUser = CurrentLanguage == Languages.Arabic ? request.CreatedByNavigation.Arabic_Name : request.CreatedByNavigation.Name;

                ViewBag.RequestModel = request;

                var employeeInfo = request.EmployeeInfo;        
                employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
                ViewBag.EmployeeModel = employeeInfo;               
 
                ViewBag.SignatureRefusedComentMandatory = request.RequestTypeCodeNavigation.SignatureRefusedComentMandatory;
                ViewBag.SignatureApprovedCommentMandatory = request.RequestTypeCodeNavigation.SignatureApprovedCommentMandatory;
            }
            catch (Exception)
            {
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
            string message = string.Empty;
            bool status = false;

            // One row with Approved equal to 0 rejects the whole batch before anything is saved.
            if(lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { IsSucceed = false, Message = ValidationMessageRes.SelectAnotherOption });

            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    if (model.MasterRequestsSignatureFiles != null)
                    {
                        LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                        model.MasterRequestsSignatureFiles.ForEach((p) =>
                        {
                            var filePath = GetWorkFlowSourceFileAttachment(p.FileName);

                            // The resolved path is read only if it lies under the attachment
                            // folder and exists; otherwise the file keeps no base64 content.
                            if (IsInsideAttachmentFolder(filePath) && System.IO.File.Exists(filePath))
                            {
                                byte[] file = _localStorageManagement.ReadFile(filePath);
                                p.Filebase64 = Convert.ToBase64String(file, 0, file.Length);
                            }
                        });
                    }

                    // Date, HH:mm:ss time and Hijri date all come from one client-time instant, so
                    // they always agree.
                    DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
                    model.SignatureDate = clientDateTime;
                    model.SignatureTime = clientDateTime.ToString("HH:mm:ss");
                    model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                    model.UserCode = CurrentUser.UserCode;
                    model.Turn = 1; //تكون بالزيادة 1
                    model.RequestTypeCode = RequestTypeInt;

                    var response = await _apiWFService.SaveSignature(model);

                    // Status and message are overwritten on each row and reflect only the last
                    // one, while anySaved keeps whether any row succeeded.
                    status = response.IsSucceded;
                    anySaved |= status;
                    message = response.Message;

                    if (!status)
                        anyException = true;
                }

                catch (Exception ex)
                {
                    // The error is logged and the loop moves to the next row; status and message
                    // keep the previous row's values.
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database, "Save Financial Payment Request Signature Error");
                }
            }

            // Example: with three rows where the first two save and the last fails with a message,
            // this returns failure although two rows were saved.
            if (!status && !string.IsNullOrEmpty(message))
                return Json(new { IsSucceed = false, Message = message });

            // Reached when no row saved; the last message is used if there is one, else the
            // generic failure text.
            if (anyException && !anySaved)
                return Json(new { IsSucceed = false, Message = string.IsNullOrEmpty(message) ?
                    ValidationMessageRes.SaveFailed : message });


            // Reached when at least one row saved, and also for an empty list, which then returns
            // the full success message.
            StartWorkFlowHub(RequestTypeEnum);


            // Some rows failed but at least one saved, so success is reported with a partial-error
            // message.
            if (anyException)
                return Json(new { IsSucceed = true, Message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });

            return Json(new { IsSucceed = true, Message = ValidationMessageRes.SaveSuccessWithSendingEmail });
        }

        /// <summary>
        /// Checks that a path resolves inside the workflow attachment folder. The folder is found
        /// by resolving an empty file name, and an empty result means the current directory.
        /// GetFullPath collapses ".." segments, so a name that climbs out of the folder fails. A
        /// trailing separator is added so a base of C:\Att does not match C:\Att2\a.pdf. The
        /// comparison ignores case.
        /// </summary>
        private bool IsInsideAttachmentFolder(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return false;

            var baseFolder = GetWorkFlowSourceFileAttachment(string.Empty);
            var baseFullPath = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!baseFullPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) &&
                !baseFullPath.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
                baseFullPath += System.IO.Path.DirectorySeparatorChar;

            var fullPath = System.IO.Path.GetFullPath(filePath);
            return fullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region "Details"

        /// <summary>
        /// Loads request, employee and earlier signature files in one API call by request id and
        /// renders them as a partial view.
        /// </summary>
        public async Task<ActionResult> Details(int id)
        {
            var financialPaymentRequestDetailsresponse = await _apiWFService.GetFinancialPaymentRequestDetailsForSignByReqId(id);
            FinancialPaymentReqtCustomDetailsSignModel allRequestDetailsForSign = financialPaymentRequestDetailsresponse.Response;
            ApiMasterRequestsModel request = allRequestDetailsForSign.RequestDetails;
            ViewBag.FinancialPaymentSignatures = request.WfMasterRequestsSignatures;
            // The earlier files go under masterRequestsSignatureFiles, a key separate from the
            // PreviousMasterRequestsSignatureFiles entry set by the GET Save.
            ViewBag.masterRequestsSignatureFiles = allRequestDetailsForSign.PreviousMasterRequestsSignatureFiles;

            request.CreatedByUser = CurrentLanguage == Languages.Arabic ? request.CreatedByNavigation.Arabic_Name : request.CreatedByNavigation.Name;
            ViewBag.RequestModel = request;

            var employeeInfo = allRequestDetailsForSign.EmployeeInfo;            
            // The employee photo is fetched separately by employee code and attached before the
            // model goes to the view.
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;          

            return PartialView();
        }
        #endregion

    }
}
