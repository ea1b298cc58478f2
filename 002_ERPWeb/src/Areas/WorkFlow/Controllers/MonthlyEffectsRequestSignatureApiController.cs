/*
 * Serves the signing side of monthly effects requests: a landing page, a paged Kendo grid of the
 * current user's signatures, a form for one signature, and a bulk post that records decisions.
 * Every backend call goes through the injected workflow service, whose integration header is set
 * in the constructor for the monthly effects request type. The single-signature form decrypts its
 * ids from the URL and fills ViewBag from the request details. The post saves each row on its own,
 * counts successes and failures, and skips the workflow hub notice when rows were tried and none
 * was saved.
 */
using BLL.Personal;
using BLL.WorkFlow;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Hosting;
using System.Web.Mvc;
using SST.Integration.Dto;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class MonthlyEffectsRequestSignatureApiController : WorkFlowBaseController
    {
        #region Attributes
        private readonly IApiWorkFlowService _apiWorkFlowService; 
        private const RequestType RequestTypeEnum = Models.Base.RequestType.MonthlyEffectsRequest;
        /// <summary>
        /// Integer form of the request type, used for service calls, the header data and the search
        /// model.
        /// </summary>
        private const int RequestTypeInt = (int)Models.Base.RequestType.MonthlyEffectsRequest;

        #endregion

        #region Properties

        /// <summary>
        /// Kept in TempData; Peek reads without marking the entry for removal, so the value
        /// outlives the next request, and a missing entry reads as false.
        /// </summary>
        private bool MonthlyEffectsRequestTrackIsOrdered
        {
            get => (bool?)TempData.Peek("MonthlyEffectsRequestTrackIsOrdered") ?? false;
            set => TempData["MonthlyEffectsRequestTrackIsOrdered"] = value;
        }
        #endregion

        public MonthlyEffectsRequestSignatureApiController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // Runs before any action, so the header is in place for every later service call made
            // through this controller.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #region Index
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            // A missing response wrapper shows the failure view; the comment-mandatory flags below
            // are read only when the wrapper exists.
            if (requestTypeResponse is null) return View(ApiResponseFailure);

            var requestType = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;

            // Each visit to the index resets the ordered-track flag to false.
            MonthlyEffectsRequestTrackIsOrdered = false;

            // RequestId is put in ViewBag only when given, so the view gets no value otherwise.
            if (requestId != null)
                ViewBag.RequestId = requestId;

            return View();
        }

        #endregion Index

        #region KendoGrid
        #region Read
        public async Task<ActionResult> MonthlyEffectsRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User and request type are set on the server, replacing anything the client sent for
            // these fields.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            // A null result becomes an empty paging result, so the grid gets an empty data set.
            var MonthlyEffectsSignaturesList = response.Response ?? new();
            return Json(ConvertPagingResultToDataSourceResult(MonthlyEffectsSignaturesList), JsonRequestBehavior.AllowGet);
        }
        #endregion
        #endregion
        #region Save
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted in the URL; the decrypted text must be numeric or
            // Convert.ToInt32 throws.
            var id = System.Convert.ToInt32(BLL.Base.EncryptionManager.DecryptUrl(strId));
            var requestId = System.Convert.ToInt32(BLL.Base.EncryptionManager.DecryptUrl(strRequestId));
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var responseRequestDetail = await _apiWorkFlowService.GetMonthlyEffectsRequestDetails(requestId);
            var requestDetails = responseRequestDetail.Response;
            var request = requestDetails;

            ViewBag.PreviousMasterRequestsSignatureFiles = requestDetails.MasterRequestsSignatureFiles;
            // Looks up the signature being opened within the request's signatures; if none
            // matches, the step number falls back to 0.
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            model.StepNumber = signature?.StepNumber ?? 0;
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            var employeeInfo = requestDetails.EmployeeInfo;
            // The employee image is fetched separately and attached to the employee info before it
            // goes to the view.
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;
            ViewBag.RequestModel = request;
            ViewBag.SignatureRefusedComentMandatory = requestDetails.RequestTypeCodeNavigation.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestDetails.RequestTypeCodeNavigation.SignatureApprovedCommentMandatory;
            return View(model);
        }
        #region SaveAll

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        [JsonFilter(Param = "monthlyEffectsHistory", JsonDataType = typeof(MonthlyEffectsHistoryModel))]

        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel, MonthlyEffectsHistoryModel monthlyEffectsHistory, bool fromSaveIndex)
        {
            bool status = false;
            string message = string.Empty;
            bool anyException = false;
            bool anySaved = false;

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);
            // A single row with Approved equal to 0 rejects the whole batch before any signature
            // is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { status = false, message = ValidationMessageRes.SelectAnotherOption });
            bool canChangeMonthlyEffectsRequest = Helper.CommonHelper.CheckAuthorization(3994);

            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    var getMonthlyEffectsresponse = await _apiWorkFlowService.GetMonthlyEffectsRequest(model.MasterRequestCode);
                    var request = getMonthlyEffectsresponse.Response;

                    int userId = 0;
                    // The client-local time is computed per row and stamped on the model in both
                    // Gregorian and Hijri form, together with the current user and the request
                    // type.
                    var clientDateTime = GetClientDateTime(System.DateTime.UtcNow);
                    model.SetFactorBeforeSaveSig(clientDateTime, ERPWeb.Helper.DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);

                    // A fresh extra-property object per row; it carries no monthly-effect changes
                    // when the call is not from the index and the user lacks privilege 3994.
                    model.UpdateRequestExtraProperty = new ApiUpdateRequestExtraPropertyModel();
                    //if called from Save Index => request form will not be shown => update monthlyEffectsRequest
                    if (fromSaveIndex)
                    {
                        // From the index only the creation date and creator are sent; amount, cost
                        // center and period fields are left unset.
                        model.UpdateRequestExtraProperty.UpdateMonthlyEffectReqProperty = new ApiUpdateMonthlyEffectReqPropertyModel()
                        {
                            CreationDate = model.SignatureDate ?? default,
                            CreatedBy = model.UserCode,
                            fromSaveIndex = fromSaveIndex
                        };
                    }
                    else
                    {
                        // Privilege 3994 is checked against the current user's privilege list for
                        // each row.
                        bool ChangeMonthlyEffectsRequest = Helper.CommonHelper.CurrentUser.UserPrivileges.Any(p => p == 3994);
                        //update monthlyEffectsRequest if user has Privilege
                        if (ChangeMonthlyEffectsRequest)
                        {
                            model.UpdateRequestExtraProperty.UpdateMonthlyEffectReqProperty = new ApiUpdateMonthlyEffectReqPropertyModel()
                            {
                                Amount = monthlyEffectsHistory.Amount,
                                CostCenter = monthlyEffectsHistory.CostCenter == "" ? null : monthlyEffectsHistory.CostCenter,
                                ClosingNumber = monthlyEffectsHistory.ClosingNumber,
                                Period = monthlyEffectsHistory.Period,
                                PYEAR = monthlyEffectsHistory.PYEAR,
                                CreationDate = model.SignatureDate ?? default,
                                CreatedBy = model.UserCode,
                                fromSaveIndex = fromSaveIndex
                            };
                        }
                    }
                    var response = await _apiWorkFlowService.SaveSignature(model);
                    userId = response.Response;
                    status = response.IsSucceded;
                    // anySaved stays true once any row succeeds; on a failed row the service
                    // message is kept, and a later failure overwrites an earlier one.
                    anySaved |= status;
                    if (!status)
                    {
                        anyException = true;
                        message = response.Message;
                    }
                } catch (System.Exception ex)
                {
                    anyException = true;
                    // A thrown exception is logged and the loop moves to the next row; it marks a
                    // failure but leaves the message unchanged.
                    BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save  Monthly Effects Request Signature Error");
                }
            }
            // A failure is reported as a failure only when no signature was saved; with some
            // saved, partial failure still returns status true with a mixed-result message, so
            // callers must read the message to learn that some rows failed.
            if (anyException && !anySaved)
            {
                // Example: three rows all rejected by the service return the last rejection
                // message; three rows that all throw leave the message empty, so SaveFailed is
                // returned.
                return Json(new { status = false, message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message });
            }
            // Reached when at least one row saved or nothing failed, which includes an empty list.
            StartWorkFlowHub(RequestType.MonthlyEffectsRequest);
            if (anyException)
            {
                // Example: two rows saved and one failed give status true with the mixed-result
                // message.
                return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            }
            return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail });
        }
        #endregion
        #endregion        
    }
}
