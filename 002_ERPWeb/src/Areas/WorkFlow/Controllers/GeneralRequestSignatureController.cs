/*
 * Serves the pages and JSON endpoints through which the current user reviews and signs general
 * requests in the workflow. Index loads the request type's comment rules and resets a TempData
 * flag before showing the list, and GeneralRequest_Read fills its grid with the user's signatures,
 * paged from the Kendo request. The GET Save decrypts the signature and request ids from the URL
 * and loads the request, its employee and the type settings for the signing form. The POST Save
 * sends each selected signature to the workflow API and starts the workflow hub once if at least
 * one was saved.
 */
namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Web.Mvc;
    using BLL.Base;
    using BLL.Personal;
    using BLL.WorkFlow;
    using ERPWeb.Helper;
    using Kendo.Mvc;
    using Kendo.Mvc.UI;
    using global::Models.Base;
    using global::Models.Base.Resources;
    using global::Models.Common;
    using global::Models.Personal;
    using global::Models.WorkFlow;
    using global::Models.WorkFlow.ApiDto;
    using SSTArchitectureBase.Paging;

    /// <summary>
    /// Controller class for GeneralRequest signature
    /// </summary>
    public class GeneralRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// Both constants name the same request type; the int form is what the API service and
        /// repositories take.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.GeneralRequest;

        private const int RequestTypeInt = (int)RequestType.GeneralRequest;
        private readonly IApiWorkFlowService _apiWorkFlowService;

        /// <summary>
        /// Kept in TempData under a fixed key; Peek reads without marking the entry for removal, so
        /// the value lasts into later requests, and a missing entry reads as false.
        /// </summary>
        private bool GeneralRequestTrackIsOrdered
        {
            get => (bool?)TempData.Peek("GeneralRequestTrackIsOrdered") ?? false;
            set => TempData["GeneralRequestTrackIsOrdered"] = value;
        }
        public GeneralRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            // Setting the header data here, at construction, ties every later API call made
            // through this service to the general request type.
            _apiWorkFlowService = apiWFService;
            //init header data
            _apiWorkFlowService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
        }

        /// <summary>
        /// Returns view for general request signature
        /// </summary>
        /// <param name="requestId">Request Id</param>
        /// <returns>MVC view</returns>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {

            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            // A null response ends the action with the failure view before any ViewBag value is
            // set.
            if (requestTypeResponse == null) return View(ApiResponseFailure);
            var result = requestTypeResponse.Response;

            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = result.SignatureApprovedCommentMandatory;

            // Each visit to Index resets the flag to false.
            GeneralRequestTrackIsOrdered = false;

            if (requestId != null)
            {
                ViewBag.RequestId = requestId;
            }

            // Authorization is checked only after the API call, so an unauthorized user still
            // triggers that call but gets the UnAuthorized view.
            return CheckAuthorization(3349) ? View() : View(UnAuthorized);
        }

        /// <summary>
        /// Returns the signatures of the current user for the grid
        /// </summary>
        /// <returns>ActionResult (Json)</returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> GeneralRequest_Read([Kendo.Mvc.UI.DataSourceRequestAttribute] Kendo.Mvc.UI.DataSourceRequest request, RequestSearch searchModel)
        {
            // These overwrite whatever user and type the client posted, so the grid only ever
            // lists the current user's general request signatures.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);

            var GeneralRequestSignaturesList = response.Response;
            // A null result becomes an empty paging result, so the grid gets an empty data set
            // instead of a null.
            GeneralRequestSignaturesList = GeneralRequestSignaturesList ?? new PagingResult<ApiMasterRequestsSignatureModel>();
            return Json(ConvertPagingResultToDataSourceResult(GeneralRequestSignaturesList), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns view for signing a general request
        /// </summary>
        /// <param name="strId">Signature Id (encrypted)</param>
        /// <param name="strRequestId">Request Id (encrypted)</param>
        /// <returns>MVC view</returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // The decrypted text must be numeric, or Convert.ToInt32 throws before any data is
            // loaded.
            var id = Convert.ToInt32(BLL.Base.EncryptionManager.DecryptUrl(strId));
            var requestId = Convert.ToInt32(BLL.Base.EncryptionManager.DecryptUrl(strRequestId));
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var getGeneralresponse = await _apiWorkFlowService.GetGeneralRequest(model.MasterRequestCode);
            var request = getGeneralresponse.Response;
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            // If the request holds no signature with this id, the step number falls back to 0.
            model.StepNumber = signature?.StepNumber ?? 0;

            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

            // A null employee code on the request becomes 0 through GetValueOrDefault.
            var employeeInfo = empRepository.GetEmployeeInfo(request.EmployeeCode.GetValueOrDefault());
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;
            ViewBag.RequestModel = request;

            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestType = requestTypeRepository.GetById((int)RequestTypeEnum);
            // Unlike Index, which reads these flags through the API service, this action reads
            // them from the local request type repository.
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;

            return View(model);
        }

        /// <summary>
        /// Saves the signatures and notifies the workflow hub
        /// </summary>
        /// <param name="lstRequestSignatureModel">List of signature objects</param>
        /// <returns>ActionResult (Json)</returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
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
            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);

            // A single entry with Approved equal to 0 rejects the whole batch before anything is
            // saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { IsSucceded = false, msg = ValidationMessageRes.SelectAnotherOption });
            // The client time is taken once, so every signature in the batch gets the same
            // timestamp and the same Hijri date string.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            //multiselect approve
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    int userId = 0;

                    // Stamps the model with the date, Hijri date, current user and request type
                    // before it is sent.
                    model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime, (int)DateFormatOutput.String), CurrentUser.UserCode, RequestTypeInt);

                    var response = await _apiWorkFlowService.SaveSignature(model);
                        userId = response.Response;
                        status = response.IsSucceded;
                        // status is overwritten on each pass, while anySaved keeps any success;
                        // with results true, false, true, anySaved ends true and anyException ends
                        // true.
                        anySaved |= status;

                        if (!status)
                        {
                            anyException = true;
                        }
                    

                }
                catch (Exception ex)
                {
                    // The error is logged and the loop goes on with the next signature, so one
                    // failure does not stop the rest.
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save General Request Signature Error", false);
                }
            }
            // A save with no row saved reports failure and skips the hub; with some rows saved,
            // any failure still counts as success overall, with a partial-error message.
            if (anyException && !anySaved)
            {
                return Json(new { IsSucceded = false, msg = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message });
            }
             // The hub is started once for the whole batch, only after at least one signature has
             // been saved.
             StartWorkFlowHub(RequestTypeEnum);
            if (anyException)
            {
                return Json(new { IsSucceded = true, msg = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            }
            // Reached only when every signature in the batch was saved without error.
            return Json(new { IsSucceded = true, msg = ValidationMessageRes.SaveSuccessWithSendingEmail });
        }

    }
}
