/*
 * Handles signing of HR financial-payment workflow requests for the current user. The read action
 * fills a Kendo grid with that user's pending signatures and keeps the result in TempData so later
 * grid pages can reuse it. The GET Save builds the signing form from request details fetched by
 * the decrypted ids. The POST Save stamps each submitted signature, embeds its attached files as
 * base64 and sends it to the workflow API, then reports full, partial or failed success. The
 * constructor sets the integration header data for this request type before any action calls the
 * service.
 */
using BLL.Base;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SSTArchitectureBase.Paging;
using SST.Integration;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class FinancialPaymentHrRequestSignatureController : WorkFlowBaseController
    {

        #region private Members,Properties
        private const RequestType RequestTypeEnum = RequestType.FinancialPaymentHr;
        private const int RequestTypeInt = (int)RequestType.FinancialPaymentHr;
        private readonly IApiWorkFlowService _apiWFServies;
        private readonly IIntegrationManager _integrationManager;

        /// <summary>
        /// Backed by TempData and read with Peek, so the stored grid result is not consumed by a
        /// read and survives across requests; when nothing is stored it yields an empty result.
        /// </summary>
        private PagingResult<ApiMasterRequestsSignatureModel> FinancialPaymentHrRequestSignaturesList
        {
            get { return (PagingResult<ApiMasterRequestsSignatureModel>)TempData.Peek("FinancialPaymentHrRequestSignaturesList") ?? new PagingResult<ApiMasterRequestsSignatureModel>(); }
            set { TempData["FinancialPaymentHrRequestSignaturesList"] = value; }
        }

        #endregion


        #region Constructor(s)
        public FinancialPaymentHrRequestSignatureController(IApiWorkFlowService apiWFServies, IIntegrationManager integrationManager) : base()
        {
            _apiWFServies = apiWFServies;
            // Every later call through the service uses this header, so it must be set here before
            // any action runs.
            _apiWFServies._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }
        #endregion

        #region Actions Methods
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            WebApiResponse<ApiRequestTypeModel> requestTypeResponse = await _apiWFServies.GetRequestType(RequestTypeInt);
            // Only a null response object falls back to the failure view.
            if (requestTypeResponse == null) return View(ApiResponseFailure);
            ApiRequestTypeModel request = requestTypeResponse.Response;

            ViewBag.SignatureRefusedComentMandatory = request.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = request.SignatureApprovedCommentMandatory;
            if (requestId != null)
            {
                ViewBag.RequestId = requestId;
            }

            return View();
        }
       

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> FinancialPaymentHrRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            // The API is queried only for page 1 or an explicit search and the result is cached;
            // any other page request, for example page 2 without isSearch, returns the cached
            // result unchanged.
            if (request.Page == 1 || isSearch == true)
            {
                // User and request type are overwritten on the server, so values sent by the
                // client for them are ignored.
                searchModel.SrchUserId = CurrentUser.UserCode;
                searchModel.SrchRequestType = RequestTypeInt;
                searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
                WebApiResponse<PagingResult<ApiMasterRequestsSignatureModel>> requestSignatureResponse = await _apiWFServies.GetRequestSignaturesByUser(searchModel);
                FinancialPaymentHrRequestSignaturesList = requestSignatureResponse.Response;
            }
            return Json(ConvertPagingResultToDataSourceResult(FinancialPaymentHrRequestSignaturesList), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted in the URL; a value that does not decrypt to a number
            // makes Convert.ToInt32 throw here, outside the try block below.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            int requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));

            ApiMasterRequestsSignatureModel model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            // Any failure while loading details is swallowed, so the form still renders with
            // whatever ViewBag entries were set before the failure and with StepNumber left at its
            // current value.
            try
            {
                WebApiResponse<FinancialPaymentReqtCustomDetailsSignModel> financialPaymentRequestDetailsresponse = await _apiWFServies.GetFinancialPaymentHRRequestDetailsForSign(id, requestId);
                FinancialPaymentReqtCustomDetailsSignModel allRequestDetailsForSign = financialPaymentRequestDetailsresponse.Response;
                ApiMasterRequestsModel request = allRequestDetailsForSign.RequestDetails;

                ViewBag.FinancialPaymentSignatures = request.WfMasterRequestsSignatures;
                var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
                // The step comes from the signature whose code matches the decrypted id; when none
                // matches it stays 0.
                model.StepNumber = signature?.StepNumber ?? 0;

                ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
                ViewBag.PreviousMasterRequestsSignatureFiles = allRequestDetailsForSign.PreviousMasterRequestsSignatureFiles;

                // The creator's display name is taken from the Arabic or default name field
                // depending on the current UI language.
                request.CreatedByUser = CurrentLanguage == Languages.Arabic ? request.CreatedByNavigation.Arabic_Name : request.CreatedByNavigation.Name;
                ViewBag.RequestModel = request;

                ViewBag.SignatureRefusedComentMandatory = allRequestDetailsForSign.SignatureRefusedComentMandatory;
                ViewBag.SignatureApprovedCommentMandatory = allRequestDetailsForSign.SignatureApprovedCommentMandatory;

                WebApiResponse<List<FinancialPaymentTypeModel>> FinancialPaymentTypesResponse = await _apiWFServies.GetFinancialPaymentType();
                ViewBag.FinancialPaymentTypes = FinancialPaymentTypesResponse.Response;
            }
            catch (Exception)
            {
            }
            // Ajax callers get the form as a partial view for embedding; direct navigation gets
            // the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {

            bool anyException = false;
            bool anySaved = false;
            string message = string.Empty;

            // A single entry with Approved equal to 0 rejects the whole batch before any row is
            // saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { success = false, message = ValidationMessageRes.SelectAnotherOption });

            // One client-local timestamp is taken once and shared by every row in the batch.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    // Each attachment is read from the workflow source folder and sent inline as
                    // base64; a file that no longer exists is skipped and keeps no content.
                    if (model.MasterRequestsSignatureFiles != null)
                    {
                        LocalStorageManagement _localStorageManagement = new LocalStorageManagement();

                        model.MasterRequestsSignatureFiles.ForEach(p =>
                        {
                            string filePath = base.GetWorkFlowSourceFileAttachment(p.FileName);
                            if (System.IO.File.Exists(filePath))
                            {
                                byte[] fileBytesContent = _localStorageManagement.ReadFile(filePath);
                                p.Filebase64 = Convert.ToBase64String(fileBytesContent, 0, fileBytesContent.Length);
                            }
                        });
                    }

                    model.SignatureDate = clientDateTime;
                    model.SignatureTime = clientDateTime.ToString("HH:mm:ss");
                    model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime, (int)DateFormatOutput.String);
                    model.UserCode = CurrentUser.UserCode;
                    model.Turn = 1;
                    model.RequestTypeCode = RequestTypeInt;

                    WebApiResponse<int> SaveResponse = await _apiWFServies.SaveSignature(model);
                    // Overwritten on every row, so only the last response's message is reported.
                    message = SaveResponse.Message;

                    // Example: three rows where the second fails leave anySaved and anyException
                    // both true, giving a success result with the partial-error message; if all
                    // three fail, the failure result uses the last message or SaveFailed.
                    anySaved |= SaveResponse.IsSucceded;
                    if (!SaveResponse.IsSucceded) anyException = true;
                }
                catch (Exception ex)
                {
                    anyException = true;
                    // A thrown error marks this row as failed and the loop carries on with the
                    // next row.
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Financial Payment HR Request Signature Error");
                }
            }
            if (anyException && !anySaved)
                return Json(new { success = false, message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message });

            // Reached only when at least one row was saved or the list was empty, so the hub is
            // notified only in those cases.
            StartWorkFlowHub((RequestType)RequestTypeInt);
            if (anyException) return Json(new { success = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });

            return Json(new { success = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail });
        }

        public ActionResult ShowRequstFile(int code, string filePath)
        {
            try
            {
                // The folder is the branch workflow folder, then the request type as three digits,
                // then the code padded to seven digits, for example code 42 becomes 0000042.
                string serverRootRequestPath = System.IO.Path.Combine(Server.MapPath(string.Format("{0}/{1:000}//", CommonHelper.SelectedBranch.WorkFlowFolder, RequestTypeInt)), code.ToString("0000000"));
                string filePathCompined = System.IO.Path.GetFullPath(System.IO.Path.Combine(serverRootRequestPath, filePath));
                string rootFullPath = System.IO.Path.GetFullPath(serverRootRequestPath);
                // The trailing separator makes the prefix check below match whole folder names, so
                // a sibling folder whose name starts with the same digits does not pass.
                if (!rootFullPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                    rootFullPath += System.IO.Path.DirectorySeparatorChar;
                // A filePath that resolves outside the request folder, for example through ..,
                // gets empty content instead of a file.
                if (!filePathCompined.StartsWith(rootFullPath, StringComparison.OrdinalIgnoreCase))
                    return Content(String.Empty);
                // The file is shown inline in the browser, and its MIME type is inferred from the
                // extension of filePath.
                Response.AppendHeader("content-disposition", "inline; filename=" + filePath);

                return new FileContentResult(System.IO.File.ReadAllBytes(filePathCompined),
                                                   System.Web.MimeMapping.GetMimeMapping(filePath));
            }
            catch (Exception ex)
            {
                // Read errors such as a missing file are logged and end with the same empty
                // content as a rejected path.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Show Financial Payment Hr Request  File Error");
            }
            return Content(String.Empty);
        }
        #endregion
    }
}
