/*
 * Controller for the residence-request signature screens, working through the workflow API
 * service. Index prepares the page with comment-mandatory flags and resets an ordered-track flag
 * kept in TempData. ResidenceRequest_Read fills a Kendo grid with one server-side page of the
 * current user's signatures. The GET Save loads one request's details, the signer's step and
 * employee data for the signing form. The POST Save sends each submitted signature to the API,
 * with client-local timestamps and embedded attachment contents, and starts the workflow hub when
 * at least one row was saved.
 */
#region Namespace Region
using BLL.Base;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SSTArchitectureBase.Paging;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Web.Mvc;
#endregion

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ResidenceRequestSignatureController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.ResidenceRequest;
        private const int RequestTypeInt = (int)RequestType.ResidenceRequest;

        private readonly IApiWorkFlowService _apiWFService;

        /// <summary>
        /// Peek reads the entry without marking it for removal, so the value stays available to
        /// later requests; it reads as false when no entry exists yet.
        /// </summary>
        private bool ResidenceRequestTrackIsOrdered
        {
            get { return (bool)(TempData.Peek("ResidenceRequestTrackIsOrdered") ?? false); }
            set { TempData["ResidenceRequestTrackIsOrdered"] = value; }
        }

        public ResidenceRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;

            // Sets the header data on the injected service's integration manager once per
            // controller instance, using the residence request type number.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #region Request Sign

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            WebApiResponse<ApiRequestTypeModel> requestTypeResponse = await _apiWFService.GetRequestType(RequestTypeInt);
            // Only a null response is checked here; that case renders the view with
            // ApiResponseFailure as its model.
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);
            ApiRequestTypeModel result = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = result.SignatureApprovedCommentMandatory;
            if (requestId.HasValue)
                ViewBag.RequestId = requestId;

            // Opening the page resets the ordered-track flag to false.
            ResidenceRequestTrackIsOrdered = false;

            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ResidenceRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The user code and request type come from the session and the controller constant,
            // replacing whatever the client sent in the search model.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;

            WebApiResponse<PagingResult<ApiMasterRequestsSignatureModel>> response = await _apiWFService.GetRequestSignaturesByUser(searchModel);

            PagingResult<ApiMasterRequestsSignatureModel> ResidenceRequestSignaturesList = response.Response;
            // An empty PagingResult stands in for a missing payload, so the conversion below
            // always receives an object.
            if (ResidenceRequestSignaturesList == null)
                ResidenceRequestSignaturesList = new PagingResult<ApiMasterRequestsSignatureModel>();
            return Json(ToDataSourceResultPaging(ResidenceRequestSignaturesList, request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Turns one page already cut by the API into a Kendo result, keeping the API's total
        /// count.
        /// </summary>
        public DataSourceResult ToDataSourceResultPaging(PagingResult<ApiMasterRequestsSignatureModel> pagingResult, DataSourceRequest request)
        {
            if (pagingResult.Items == null)
                return new DataSourceResult();
            else
            {
                List<ApiMasterRequestsSignatureModel> items = pagingResult.Items.ToList();
                // The API has already returned only the requested page, so Kendo paging must not
                // run again. For example, page 3 of size 10 arrives as 10 items; with Page left at
                // 3, ToDataSourceResult would skip 20 items and show none.
                request.Page = 1;
                DataSourceResult dataSouceResult = items.ToDataSourceResult(request);
                // Total is replaced by the server count, so 45 matching rows give the grid 5 pages
                // of 10 rather than 1.
                dataSouceResult.Total = pagingResult.Count;
                return dataSouceResult;
            }
        }
        #endregion

        #region Save
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted in the URL and are decrypted before conversion to int.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            int requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));

            ApiMasterRequestsSignatureModel model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            WebApiResponse<ApiMasterRequestsModel> residenceRequestRequestDetailsresponse = await _apiWFService.GetResidenceRequestDetails(requestId);
            ApiMasterRequestsModel residenceRequestRequestDetails = residenceRequestRequestDetailsresponse.Response;

            ApiMasterRequestsModel allRequestDetailsForSign = residenceRequestRequestDetails;
            ApiMasterRequestsModel request = allRequestDetailsForSign;

            // Finds the signature row matching the decrypted id; when there is none, the step
            // number falls back to 0.
            ApiMasterRequestsSignatureModel signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            model.StepNumber = signature?.StepNumber ?? 0;

            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            ViewBag.StepNumber = signature?.StepNumber ?? 0;
            ViewBag.MasterRequestsSignatureFiles = allRequestDetailsForSign.MasterRequestsSignatureFiles;

            // The creator's display name follows the current language, Arabic name or otherwise
            // Name.
            request.CreatedByUser = CurrentLanguage == Languages.Arabic ? request.CreatedByNavigation.Arabic_Name : request.CreatedByNavigation.Name;
            ViewBag.RequestModel = request;

            EmployeeModel employeeInfo = allRequestDetailsForSign.EmployeeInfo;
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;
            // The residency fees are kept in TempData for the following request.
            TempData["TypeResidencyFees"] = allRequestDetailsForSign.ResidencyFees;

            // Here the comment-mandatory flags come from the local repository through the
            // connection string, while Index reads them from the API.
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);

            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;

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

            // A single row with Approved equal to 0 rejects the whole batch before any row is
            // sent.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { data = false, message = ValidationMessageRes.SelectAnotherOption });

            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    // Each attachment is read from the workflow attachment folder and embedded as
                    // base64. A file that fails the folder check or does not exist is sent without
                    // content.
                    if (model.MasterRequestsSignatureFiles != null)
                    {
                        LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                        model.MasterRequestsSignatureFiles.ForEach(p =>
                        {
                            string workFlowSrcPath = GetWorkFlowAttachmentPathInFolder(p.FileName);
                            if (workFlowSrcPath != null && System.IO.File.Exists(workFlowSrcPath))
                            {
                                byte[] fileBytes = _localStorageManagement.ReadFile(workFlowSrcPath);
                                p.Filebase64 = Convert.ToBase64String(fileBytes, 0, fileBytes.Length);

                            }
                        });
                    }
                    // One timestamp, converted from UTC to client time, supplies the date, the
                    // 24-hour time text and the Hijri date, so all three agree.
                    DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
                    model.SignatureDate = clientDateTime;
                    model.SignatureTime = clientDateTime.ToString("HH:mm:ss");
                    model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                    model.UserCode = CurrentUser.UserCode;
                    model.Turn = 1;
                    model.RequestTypeCode = RequestTypeInt;

                    WebApiResponse<int> response = await _apiWFService.SaveSignature(model);
                    // Status and message are overwritten on each row, so the message reported is
                    // the last row's.
                    status = response.IsSucceded;
                    anySaved |= status;
                    message = response.Message;

                    if (!status)
                        anyException = true;
                }
                catch (Exception ex)
                {
                    // A row that throws is logged and marked as failed, and the loop goes on with
                    // the next row.
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Residence Request Signature Error");
                }
            }
            // With no signature saved the failure is reported directly with the service message;
            // with some rows saved, the response still reports success.
            if (anyException && !anySaved)
                return Json(new { data = false, message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message });

            // The hub is started only when at least one signature was saved, since the all-failed
            // case returned above.
            StartWorkFlowHub(RequestTypeEnum);

            // Some rows failed while others were saved, so the result is still reported as success
            // with the partial-error message.
            if (anyException)
                return Json(new { data = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });

            return Json(new { data = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail });
        }

        /// <summary>
        /// Returns the resolved attachment path only when it lies inside the folder that the bare
        /// file name resolves to. A name whose directory parts climb out of that folder yields
        /// null.
        /// </summary>
        private string GetWorkFlowAttachmentPathInFolder(string fileName)
        {
            string fullPath = Path.GetFullPath(GetWorkFlowSourceFileAttachment(fileName));
            // The folder is computed from the file name without its directory parts, giving the
            // reference directory for the check.
            string folder = Path.GetDirectoryName(Path.GetFullPath(GetWorkFlowSourceFileAttachment(Path.GetFileName(fileName))));
            if (folder == null)
                return null;
            // The trailing separator stops a sibling folder sharing the prefix from passing
            // StartsWith. For example, "Files2\x" would otherwise match a folder "Files".
            folder = folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(folder, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }
        #endregion
    }
}
