/*
 * Provides the signing screens for introduction letter requests. Index loads the request type's
 * mandatory-comment flags for the page. The grid read action pages the current user's signatures
 * of this type. The GET Save builds the signing partial from the request, the employee and the
 * request type. The POST Save submits a batch of signature decisions row by row. The workflow API
 * service gets this request type's header data at construction, and the workflow hub is started
 * after any batch that is not reported as failed.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using ERPWeb.Helper;
using BLL.Base;
using BLL.Personal;
using BLL.WorkFlow;
using Models.Base;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using ERPWeb.Helper;
using System;
using System.IO;
using Models.WorkFlow.Resources;
using SST.Integration.Dto;
using Models.Base.Resources;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class IntroductionLetterRequestSignatureController : WorkFlowBaseController
    {
        private readonly IApiWorkFlowService _apiWorkFlowService;
        private const RequestType RequestTypeEnum = RequestType.IntroductionLetterRequest;
        /// <summary>
        /// Integer form of the request type, used in API searches, header data and repository
        /// lookups.
        /// </summary>
        private const int RequestTypeInt = (int)RequestType.IntroductionLetterRequest;
        /// <summary>
        /// Kept in TempData and read with Peek, so the value is not marked for removal and survives
        /// later requests; when no value is stored it reads as false.
        /// </summary>
        private bool IntroductionLetterRequestTrackIsOrdered
        {
            get { return (bool?)TempData.Peek("IntroductionLetterRequestTrackIsOrdered") ?? false; }
            set { TempData["IntroductionLetterRequestTrackIsOrdered"] = value; }
        }
        public IntroductionLetterRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // The header is set once on the service's integration manager, before any action runs,
            // so later API calls from this controller are built for this request type.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }
        #region MasterRequest
        [Audit, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            // Only a null wrapper is checked here; in that case the view gets ApiResponseFailure
            // as its model.
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);

            var result = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = result.SignatureApprovedCommentMandatory;
            // Every visit to the page resets the ordered-track flag to false.
            IntroductionLetterRequestTrackIsOrdered = false;

            if (requestId.HasValue)
                ViewBag.RequestId = requestId;

            return View();
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> IntroductionLetterRequestSignature_Read(
            [DataSourceRequest] DataSourceRequest request,
            RequestSearch searchModel)
        {
            // User and request type are overwritten on the server, so whatever the client sends,
            // the search covers only the current user's signatures of this type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);

            var IntroductionLetterSignaturesList = response.Response;
            // A null page becomes an empty paging result, so the grid receives empty data instead
            // of null.
            if (IntroductionLetterSignaturesList == null)
                IntroductionLetterSignaturesList = new SSTArchitectureBase.Paging.PagingResult<ApiMasterRequestsSignatureModel>();

            return Json(ConvertPagingResultToDataSourceResult(IntroductionLetterSignaturesList), JsonRequestBehavior.AllowGet);
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            //id = MasterRequestsSignatureCode Primary Key
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);
            var getIntroductionLetterresponse = await _apiWorkFlowService.GetIntroductionLetterRequest(model.MasterRequestCode);
            var request = getIntroductionLetterresponse.Response;
            // The step number comes from the signature row whose code equals id; if no such row
            // exists, StepNumber falls back to 0.
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            model.StepNumber = signature?.StepNumber ?? 0;
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            #region Details
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // A null employee code is passed as 0 by GetValueOrDefault.
            var employeeInfo = empRepository.GetEmployeeInfo(request.EmployeeCode.GetValueOrDefault());
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;
            ViewBag.RequestModel = request;
            ViewBag.MasterRequestsSignatureFiles = request.MasterRequestsSignatureFiles;

            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);

            // Here the mandatory-comment flags come from the repository, while Index reads them
            // from the API response.
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;

            #endregion Details
            return PartialView(model);
        }
        [HttpPost, SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            bool status = false;
            string message = string.Empty;
            bool anyException = false;
            bool anySaved = false;
            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);
            // One row left with Approved at 0 (no status chosen) rejects the whole batch before
            // anything is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))//لم يتم اختيار الحالة
            {
                return Json(new { status = false, message = ValidationMessageRes.SelectAnotherOption }, JsonRequestBehavior.AllowGet);
            }

            // Shared by every row's file check; once it turns false, the method returns at once.
            bool correctFile = true;
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    
                    if (model.MasterRequestsSignatureFiles != null)
                    {
                        LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                        model.MasterRequestsSignatureFiles.ForEach(p =>
                        {
                            // Only bare file names go on: "docs/a.docx" differs from its
                            // GetFileName result "a.docx", so that entry is skipped and gets no
                            // content.
                            if (!string.Equals(Path.GetFileName(p.FileName), p.FileName, StringComparison.Ordinal))
                                return;
                            string path = GetWorkFlowSourceFileAttachment(p.FileName);
                            // If the file does not exist, the entry is skipped and its Filebase64
                            // keeps whatever value it already had.
                            if (System.IO.File.Exists(path))
                            {
                                byte[] fileContent = _localStorageManagement.ReadFile(path);
                                string filebase64 = Convert.ToBase64String(fileContent, 0, fileContent.Length);
                                string extension = Path.GetExtension(p.FileName);
                                // Empty content fails only for .doc and .docx, and the comparison
                                // is case-sensitive. A zero-byte "letter.docx" gives an empty
                                // string and fails. An empty .pdf simply gets an empty Filebase64.
                                if (string.IsNullOrEmpty(filebase64) && (extension == ".docx" || extension == ".doc") )
                                {
                                    correctFile = false;
                                    message = string.Format(IntroductionLetterRequestRes.CheckContentFile, p.FileName);
                                }
                                p.Filebase64 = filebase64;
                            }
                        });
                        if (!correctFile)
                        {
                            // Rows earlier in the list have already been saved by this point and
                            // stay saved; the hub is not started on this path.
                            return Json(new { status = false, message }, JsonRequestBehavior.AllowGet);
                        }
                    }
                    
                    int UserId = 0;

                    #region save request signature
                    // The signature is stamped with the client's local time and its Hijri
                    // equivalent, together with the current user's code.
                    DateTime dateTimeNow = GetClientDateTime(DateTime.UtcNow);
                    model.SetFactorBeforeSaveSig(dateTimeNow, DateUtilities.ConvertDateToHijri(dateTimeNow),
                        CurrentUser.UserCode, RequestTypeInt);

                    var response = await _apiWorkFlowService.SaveSignature(model);
                    UserId = response.Response;
                    status = response.IsSucceded;
                    // A failed save marks the batch and moves on to the next row without stopping.
                    if (!status)
                    {
                        anyException = true;
                        continue;
                    }
                    anySaved = true;
                    #endregion save request signature
                }
                catch (Exception ex)
                {
                    //add Exception
                    anyException = true;
                    // The exception is logged and the loop continues, so one bad row does not
                    // block the rows after it.
                    BLL.Base.LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save  Introduction Letter Request Signature Error");
                }
            }
            // A single failing row, or a batch where every row failed, is reported as a failure. In a
            // batch of several with some rows saved, failures give status true with the partial-error message.
            if (anyException && (lstRequestSignatureModel.Count() == 1 || !anySaved))
            {
                return Json(new { status = false, message = ValidationMessageRes.SaveFailed },
                            JsonRequestBehavior.AllowGet);
            }
            //start Hub
            StartWorkFlowHub(RequestType.IntroductionLetterRequest);
            // Reached when every row saved, or when a batch of several rows had at least one
            // success. For example, three rows with one failure return status true with the
            // partial-error message below.
            if (!anyException)
            {
                return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail },
                          JsonRequestBehavior.AllowGet);
            }
            return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows },
                           JsonRequestBehavior.AllowGet);
        }
        #endregion MasterRequest
    }
}
