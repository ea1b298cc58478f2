/*
 * Serves the signature screens for salary advance requests: a grid of the current user's
 * signatures, a page for one signature decision, a batch save of decisions, and a partial view of
 * a request's signature history. Every remote call goes through the injected workflow service. The
 * constructor fixes that service's integration header to the salary advance request type, so each
 * action reuses that setting. The POST Save loads any attached files from the workflow source
 * folder as base64 before saving each row. It reports success when at least one row was saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using BLL.WorkFlow;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using SSTArchitectureBase.Paging;
using System.IO;
using System.Threading.Tasks;
using ERPWeb.Helper;
using SST.Integration.Dto;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class SalaryAdvanceRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// Single request type used for the header, the searches and the hub notification, so every
        /// call in this controller targets salary advance requests.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.SalaryAdvanceRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;

        private readonly IApiWorkFlowService _apiWorkFlowService;

        /// <summary>
        /// Kept in TempData and read with Peek, so reading it does not mark the entry for removal
        /// and the value carries over to later requests; a missing entry reads as false.
        /// </summary>
        private bool SalaryAdvanceRequestTrackIsOrdered
        {
            get { return (bool?)TempData.Peek("SalaryAdvanceRequestTrackIsOrdered") ?? false; }
            set { TempData["SalaryAdvanceRequestTrackIsOrdered"] = value; }
        }

        public SalaryAdvanceRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // The header is set once per controller instance, before any action runs, so every
            // later service call carries this request type.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPrivilege.SalaryAdvanceRequest_Read })]
        public async Task<ActionResult> Index(int? requestId)
        {
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            // A null service response shows the failure view instead of the list page.
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);
            var result = requestTypeResponse.Response;

            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = result.SignatureApprovedCommentMandatory;
            // Opening the list page always resets the track-ordering flag to false.
            SalaryAdvanceRequestTrackIsOrdered = false;
            // RequestId is only put in the ViewBag when the caller supplied one.
            if (requestId.HasValue)
                ViewBag.RequestId = requestId;
            return View();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)SecurityPrivilege.SalaryAdvanceRequest_Read })]
        public async Task<ActionResult> SalaryAdvanceRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User and request type are overwritten on the server, so values the grid sends for
            // these two fields are ignored.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;

            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            // A null page is replaced with an empty PagingResult, so the grid receives an empty
            // data set rather than null.
            var salaryAdvanceSignaturesList = response.Response ?? new PagingResult<ApiMasterRequestsSignatureModel>();
            return Json(ConvertPagingResultToDataSourceResult(salaryAdvanceSignaturesList), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// تنفيذ عملية إرسال طلب سلفة راتب
        /// </summary>
        /// <param name="strId">الرقم التسلسلي</param>
        /// <param name="strRequestId">رقم الطلب</param>
        /// <returns></returns>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 15525 })]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both arguments are encrypted URL tokens; each is decrypted and then parsed with
            // Convert.ToInt32, which throws if the decrypted text is not an integer.
            int id = Convert.ToInt32(BLL.Base.EncryptionManager.DecryptUrl(strId)), requestId = Convert.ToInt32(BLL.Base.EncryptionManager.DecryptUrl(strRequestId));
            ApiMasterRequestsSignatureModel model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var response = await _apiWorkFlowService.GetSalaryAdvanceRequest(requestId);
            var result = response.Response;

            ApiMasterRequestsModel request = result.MasterRequest;
            ViewBag.RequestModel = request;
            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedCommentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = result.SignatureApprovedCommentMandatory;
            ViewBag.FollowRequestSalaryAdvance = result.FollowRequestSalaryAdvance;
            ViewBag.PreviousMasterRequestsSignatureFiles = result.MasterRequestsSignatureFiles;

            // Finds the signature row whose code equals the decrypted id; if none matches, the
            // step number falls back to 0.
            ApiMasterRequestsSignatureModel signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            model.StepNumber = signature?.StepNumber ?? 0;
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            // The last step is the one whose number equals the signature count. For example, 3
            // signatures and step 3 gives true, and step 2 gives false.
            ViewBag.IsLastStepNumber = request.WfMasterRequestsSignatures.Count == model.StepNumber;
            var employeeInfo = result.EmployeeInfoNavigations;
            // The employee image is fetched in a separate call and attached to the employee info
            // before it is passed to the view.
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;

            return View(model);
        }


        /// <summary>
        /// حفظ التوقيع
        /// </summary>
        /// <param name="lstRequestSignatureModel">حالة الطلب</param>
        /// <returns></returns>
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 15526 })]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            bool status = false;
            string message = string.Empty;
            bool anyException = false;
            bool anySaved = false;

            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);

            // The whole batch is rejected before any row is saved if any row still has no reply
            // selected.
            if (lstRequestSignatureModel.Any(p => p.Approved == (int)RequestSignatureReply.None))
                return Json(new { result = false, msg = ValidationMessageRes.SelectAnotherOption });

            foreach (ApiMasterRequestsSignatureModel model in lstRequestSignatureModel)
            {
                try
                {
                    int userId = 0;

                    // Client time is computed for each row and passed in both Gregorian and Hijri
                    // form.
                    var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                    model.SetFactorBeforeSaveSig(
                        clientDateTime,
                        DateUtilities.ConvertDateToHijri(clientDateTime),
                        CurrentUser.UserCode,
                        RequestTypeInt
                    );

                    /// نقل ملفات إضافية من الأرشيف
                    if (model.MasterRequestsSignatureFiles != null)
                    {
                        LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                        model.MasterRequestsSignatureFiles.ForEach(p => {
                            string srcFile = GetWorkFlowSourceFileAttachment(p.FileName);
                            // A file is only read when its resolved path lies inside the workflow
                            // source folder and exists; otherwise Filebase64 is left unchanged.
                            if (IsInWorkFlowSourceFolder(p.FileName, srcFile) && System.IO.File.Exists(srcFile))
                            {
                                var fileBytes = _localStorageManagement.ReadFile(srcFile);
                                p.Filebase64 = Convert.ToBase64String(fileBytes, 0, fileBytes.Length);
                            }
                        });
                    }

                    // Rows are saved one at a time; a failed or throwing row marks anyException
                    // and the loop continues with the next row.
                    var response = await _apiWorkFlowService.SaveSignature(model);
                    userId = response.Response;
                    status = response.IsSucceded;
                    // anySaved collects success across all rows, while status only holds the
                    // result of the most recent row.
                    anySaved |= status;

                    if (!status)
                    {
                        anyException = true;
                    }
                }
                catch (Exception ex)
                {
                    anyException = true;
                    BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error,
                           "Save Salary Advance  Request Signature Error");
                }
            }

            // With 3 rows and 1 failure, both flags are true, so the partial-success message is
            // returned. If every row fails, the result is false. An empty list sets neither flag,
            // so it returns the plain success message.
            if (anyException && !anySaved)
            {
                return Json(new { result = false, msg = ValidationMessageRes.SaveFailed });
            }
            else
            {
                // The hub is notified whenever at least one row saved, or when no row failed.
                StartWorkFlowHub((RequestType)RequestTypeInt);
                if (anyException)
                {
                    return Json(new { result = true, msg = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
                }
                else
                {
                    return Json(new { result = true, msg = ValidationMessageRes.SaveSuccessWithSendingEmail });
                }
            }
        }

        /// <summary>
        /// Builds the base folder by resolving only the bare file name through the same attachment
        /// helper. It then requires the full path of srcFile to start with that folder, compared
        /// case-insensitively. The appended separator stops a sibling folder that shares the same
        /// name prefix from matching. A name such as "..\x.pdf" resolves outside the base folder
        /// and is refused.
        /// </summary>
        private bool IsInWorkFlowSourceFolder(string fileName, string srcFile)
        {
            if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(srcFile))
                return false;
            string baseFolder = Path.GetDirectoryName(GetWorkFlowSourceFileAttachment(Path.GetFileName(fileName)));
            if (string.IsNullOrEmpty(baseFolder))
                return false;
            string basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(srcFile);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// عرض حالات التوقيع في طلب سلفة راتب
        /// </summary>
        /// <param name="id">رقم الطلب</param>
        /// <returns></returns>
        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            // The id is the request number; its signature list goes straight to the partial view
            // without a null check.
            var response = await _apiWorkFlowService.GetMasterRequestsSignatures(id);
            var requestSignatures = response.Response;

            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

    }
}
