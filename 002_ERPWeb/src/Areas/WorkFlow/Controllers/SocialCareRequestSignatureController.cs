/*
 * Handles signing of social care workflow requests by the signed-in user. Index loads the request
 * type's comment rules and renders the signing page. The read action feeds a Kendo grid with that
 * user's signatures through the workflow API. The GET Save action builds the form for one
 * encrypted signature id. The POST Save action submits a batch of decisions one row at a time and
 * folds the outcomes into a single JSON status. All API calls share the integration header set in
 * the constructor, and a TempData flag carries the track ordering state between requests.
 */
using BLL.Base;
using Kendo.Mvc.UI;
using Microsoft.CSharp.RuntimeBinder;
using Models.Base;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SSTArchitectureBase.Paging;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class SocialCareRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// Uses Peek so reading the flag does not mark the TempData entry for removal, and the
        /// value survives later requests; a missing entry reads as false.
        /// </summary>
        private bool SocialCareRequestTrackIsOrdered
        {
            get { return (bool?)TempData.Peek("SocialCareRequestTrackIsOrdered") ?? false; }
            set { TempData["SocialCareRequestTrackIsOrdered"] = value; }
        }
        private readonly IApiWorkFlowService _apiWorkFlowService;

        /// <summary>
        /// Fixes the request type for every API call, search filter and signature stamp in this
        /// controller.
        /// </summary>
        const RequestType RequestTypeEnum = RequestType.SocialCareRequest;
        const int RequestTypeInt = (int)RequestTypeEnum;

        public SocialCareRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // Sets the header on the service's integration manager once per controller instance,
            // so later calls carry the social care request type.
            _apiWorkFlowService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            // Stops here when the API gives no response, before Response is read.
            if (requestTypeResponse == null) return View(ApiResponseFailure);

            var requestType = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;

            SocialCareRequestTrackIsOrdered = false;

            // RequestId is put in ViewBag only when the caller passed one.
            if (requestId != null)
                ViewBag.RequestId = requestId;

            return View();
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> SocialCareRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            // Overwrites the user and type sent by the client, so the grid only lists the
            // signed-in user's social care signatures.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            var SocialCareSignaturesList = response.Response;
            // A null page becomes an empty PagingResult, so the grid receives an empty data set.
            if (SocialCareSignaturesList == null) SocialCareSignaturesList = new PagingResult<ApiMasterRequestsSignatureModel>();
            return Json(ConvertPagingResultToDataSourceResult(SocialCareSignaturesList), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted in the URL and are decrypted before conversion; a value
            // that cannot be decrypted or parsed throws here.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            int requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));
            ApiMasterRequestsSignatureModel model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var responseRequestDetail = await _apiWorkFlowService.GetSocialCareRequestDetails(requestId);
            var requestDetails = responseRequestDetail.Response;
            var request = requestDetails;

            ViewBag.PreviousMasterRequestsSignatureFiles = requestDetails.MasterRequestsSignatureFiles;

            var signature = requestDetails.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);

            // Falls back to step 0 when the request holds no signature with this code.
            model.StepNumber = signature?.StepNumber ?? 0;

            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            var employeeInfo = requestDetails.EmployeeInfo;
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);

            ViewBag.EmployeeModel = employeeInfo;
            ViewBag.RequestModel = requestDetails;
            ViewBag.SignatureRefusedComentMandatory = requestDetails.RequestTypeCodeNavigation.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestDetails.RequestTypeCodeNavigation.SignatureApprovedCommentMandatory;

            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel, float? cost)
        {
            bool status = false;
            string message = string.Empty;
            bool anyException = false;
            bool anySaved = false;

            var empRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            var trackRepo = new BLL.WorkFlow.TrackRepository(ConnectionString, CurrentLanguage);
            var requestTypeRepository = new BLL.WorkFlow.RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);

            // A row still at Approved 0 means no decision was picked, and it rejects the whole
            // batch before any row is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0)) return Json(new { status = false, message = Models.Base.Resources.ValidationMessageRes.SelectAnotherOption });
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    var getSocialCareresponse = await _apiWorkFlowService.GetSocialCareRequest(model.MasterRequestCode);
                    var request = getSocialCareresponse.Response;

                    // Approving a request whose MainType is not 1 needs a cost. The request must
                    // have a stored cost, or a non-zero cost must be posted. For example, cost 0
                    // with no stored cost breaks out of the loop, and rows saved before this one
                    // stay saved.
                    if (model.Approved == 1 && request.MainType != 1 && request.SocialCareRequestNavigations.Cost == null && (cost == null || cost == 0))
                    {
                        anyException = true;
                        message = Models.WorkFlow.Resources.SocialCareRequestRes.MsgCantSaveMustInsertCost;
                        break;
                    }

                    if (model.MasterRequestsSignatureFiles != null)
                    {
                        ERPWeb.Helper.LocalStorageManagement _localStorageManagement = new ERPWeb.Helper.LocalStorageManagement();
                        model.MasterRequestsSignatureFiles.ForEach(p =>
                        {
                            // Skips empty names, names that are only dots, and names with invalid
                            // file name characters such as path separators.
                            if (!IsPlainFileName(p.FileName)) return;
                            string fileLocation = GetWorkFlowSourceFileAttachment(p.FileName);
                            // Attachments whose file is not on disk are left without Filebase64.
                            if (System.IO.File.Exists(fileLocation))
                            {
                                var pdf = _localStorageManagement.ReadFile(fileLocation);
                                p.Filebase64 = Convert.ToBase64String(pdf, 0, pdf.Length);
                            }
                        });
                    }
                    int userId = 0;

                    DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
                    var hijriDate = Helper.DateUtilities.ConvertDateToHijri(clientDateTime);
                    // Stamps the row with the client's local time, its Hijri form and the current
                    // user code before it is sent.
                    model.SetFactorBeforeSaveSig(clientDateTime, hijriDate, CurrentUser.UserCode, RequestTypeInt);

                    model.UpdateRequestExtraProperty = new ApiUpdateRequestExtraPropertyModel();
                    // The single posted cost is attached to every row in the batch.
                    model.UpdateRequestExtraProperty.SocialCareRequestCost = cost;


                    var response = await _apiWorkFlowService.SaveSignature(model);
                    userId = response.Response;
                    status = response.IsSucceded;
                    // status only reflects the last row, while anySaved remembers whether any row
                    // succeeded; a failed row keeps the API message for the reply.
                    anySaved |= status;
                    if (!status)
                    {
                        anyException = true;
                        message = response.Message;
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and the loop moves to the next row; message is not
                    // set, so the reply may fall back to the generic failure text.
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save  Social Care Request Signature Error");
                }
            }

            // The reply depends on the batch outcome. If every attempted row failed, status is
            // false. If some rows saved and some failed, status is true with the partial-error
            // message. If no row failed, including an empty list, status is true with the normal
            // success message.
            if (anyException && !anySaved)
            {
                return Json(new { status = false, message = string.IsNullOrEmpty(message) ? Models.Base.Resources.ValidationMessageRes.SaveFailed : message });
            }
            else
            {
                // The workflow hub is started whenever the reply reports success.
                StartWorkFlowHub(RequestTypeEnum);
                if (anyException)
                {
                    return
                        Json(new { status = true, message = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
                }
                else
                {
                    return Json(new { status = true, message = Models.Base.Resources.ValidationMessageRes.SaveSuccessWithSendingEmail });
                }
            }
        }

        /// <summary>
        /// Returns true only for a non-blank name that contains no invalid file name characters and
        /// is not made only of dots.
        /// </summary>
        private static bool IsPlainFileName(string fileName)
        {
            return !string.IsNullOrWhiteSpace(fileName)
                && fileName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0
                && fileName.Trim('.').Length > 0;
        }
    }
}
