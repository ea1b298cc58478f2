/*
 * Handles the signing of client transfer requests, working with the workflow API and local
 * repositories. Index puts the request type's comment-mandatory settings into ViewBag and resets
 * an ordered-track flag kept in TempData. The grid read action lists signatures for the current
 * user. The GET Save decrypts URL identifiers and builds a partial view around one signature. The
 * POST Save sends a batch of signature replies row by row, combines the outcomes into one JSON
 * message and notifies the workflow hub. Every call is tied to one constant request type, which is
 * also written into the integration header when the controller is constructed.
 */
using BLL.Base;
using BLL.Common;
using BLL.Logging;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Microsoft.AspNet.SignalR;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.Recruitment;
using Models.WorkFlow;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Models.WorkFlow.ClientRequestsDto;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ClientTransferRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// Single request type used for API calls, repository lookups, the integration header and
        /// the hub notification; RequestTypeInt is its integer form for those calls.
        /// </summary>
        const RequestType RequestTypeEnum = RequestType.ClientTransferRequest;
        const int RequestTypeInt = (int)RequestTypeEnum;

        private readonly IApiWorkFlowService _apiWorkFlowService;

        #region Properties

        /// <summary>
        /// Backed by TempData and read with Peek, so the value survives later requests. It reads as
        /// false when it was never set.
        /// </summary>
        private bool ClientTransferRequestTrackIsOrdered
        {
            set { TempData["ClientTransferRequestTrackIsOrdered"] = value; }
            get { return (bool?)TempData.Peek("ClientTransferRequestTrackIsOrdered") ?? false; }
        }

        /// <summary>
        /// Read with Peek from TempData. When the entry is absent, a new empty list is returned
        /// rather than null.
        /// </summary>
        private List<ApiClientMasterRequestsSignatureModel> ClientMatserRequestSignaturesList
        {
            set { TempData["ClientMatserRequestSignaturesList"] = value; }
            get { return (List<ApiClientMasterRequestsSignatureModel>)TempData.Peek("ClientMatserRequestSignaturesList") ?? new List<ApiClientMasterRequestsSignatureModel>(); }
        }

        #endregion

      
        public ClientTransferRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // The integration header carries the client transfer request type for every call this service
            // makes from this controller.
            _apiWorkFlowService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #region
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);

            // A null API response shows the failure view before any ViewBag setting is touched.
            if (requestTypeResponse == null) return View(ApiResponseFailure);

            var requestType = requestTypeResponse.Response;

            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;

            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;

            // Cleared on every page load, so an earlier visit's value does not carry over.
            ClientTransferRequestTrackIsOrdered = false;

            // Passed to the view only when supplied, so the page can focus on one request.
            if (requestId.HasValue)
                ViewBag.RequestId = requestId;

            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ClientTransferRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // Overwrites any user or type sent by the grid, so results always belong to the
            // signed-in user and this request type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;

            var response = await _apiWorkFlowService.GetClientRequestSignaturesByUser(searchModel);
            var responseResult = response.Response;
            // A null result becomes an empty list so ToDataSourceResult still returns a valid
            // empty grid payload.
            if (responseResult == null)
            {
                responseResult = new List<ApiClientMasterRequestsSignatureModel>();
            }
            return Json(responseResult.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both identifiers arrive encrypted in the URL and must decrypt to integer text, or
            // Convert.ToInt32 throws.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            int requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));

            var model = ApiClientMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var clientTransferRequest = await _apiWorkFlowService.GetClientTransferRequestDetails(model.MasterRequestCode);
            var request = clientTransferRequest.Response;
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            // The step comes from the request's signature whose code matches id. If none matches,
            // it falls back to 0.
            model.StepNumber = signature?.StepNumber ?? 0;

            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            ViewBag.EmployeeModel = request.EmployeeCodeNavigation;
            ViewBag.RequestModel = request;

            // This action reads the mandatory-comment settings from the local repository, while
            // Index reads them from the API.
            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestType = requestTypeRepository.GetById(RequestTypeInt);

            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            return PartialView(model);
        }

        #endregion

        #region Save/Update

        #region SaveOrUpdate

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiClientMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiClientMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            bool status = false;
            string message = string.Empty;
            bool anyException = false;
            bool anySaved = false;

            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);

            // The whole batch is rejected before anything is saved if any row still has the None
            // reply.
            if (lstRequestSignatureModel.Any(p => p.Approved == (int)RequestSignatureReply.None))
                return Json(new { isSucceded = false, message = ValidationMessageRes.SelectAnotherOption });

            // Each row is saved on its own, so a failure or exception on one row does not stop the
            // rest.
            foreach (var model in lstRequestSignatureModel)
            {

                try
                {
                    int userId = 0;
                    // Client time is worked out per row, and its Hijri form is stored with it by
                    // SetFactorBeforeSaveSig.
                    var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                    model.SetFactorBeforeSaveSig(clientDateTime,
                     DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);

                    var response = await _apiWorkFlowService.SaveClientMasterRequestSignature(model);
                    userId = response.Response;
                    status = response.IsSucceded;
                    // Example: with three rows where two succeed and one fails, anySaved and
                    // anyException both end true, which leads to the partial-success message.
                    anySaved |= status;

                    if (!status)
                        anyException = true;
                }
                catch (Exception ex)
                {
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Employee Transfer Signature Error", false);
                }
            }

            // Only when rows failed and none saved does the action report failure and skip the hub
            // notification.
            if (anyException && !anySaved)
            {
                return Json(new { isSucceded = false, message = ValidationMessageRes.SaveFailed });
            }
            // The hub is notified once per batch. An empty list reaches this point too, and it
            // reports full success.
            StartWorkFlowHub(RequestTypeEnum);
            if (anyException)
            {
                return Json(new { isSucceded = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            }
            else
            {
                return Json(new { isSucceded = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail });
            }
        }

        #endregion 

        #endregion
 

    }
}
