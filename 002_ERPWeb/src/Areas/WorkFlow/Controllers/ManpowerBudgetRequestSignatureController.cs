/*
 * Serves the signing screen for manpower budget requests. The grid lists the signed-in user's
 * signatures, the GET Save builds the signing form for one signature, and the POST Save submits
 * one or more decisions. Calls carry this request type through the constants and through a header
 * set on the injected workflow service. Request data, signatures and recommendation types come
 * from the API service, while the comment-mandatory flags come from the API in Index and from a
 * repository in Save. After at least one decision is saved, the workflow hub is started and a JSON
 * status and message pair is returned.
 */
using BLL.AdminComm;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using ERPWeb.Models;
using Kendo.Mvc.UI;
using Microsoft.AspNet.SignalR;
using Models.AdminComm;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using BLL.Base;
using static BLL.Base.LogInterface;
using System.Net.Http;
using System.Web;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using BLL.Dashboard;
using BLL.Logging;
using System.Security.Cryptography;
using System.Web.Configuration;
using System.Transactions;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ManpowerBudgetRequestSignatureController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.ManpowerBudgetRequest;
        private const int RequestTypeInt = (int)RequestType.ManpowerBudgetRequest;

        private readonly IApiWorkFlowService _apiWorkFlowService;

        #region Properties
        /// <summary>
        /// Kept in TempData and read with Peek, so reading does not consume it and it survives into
        /// later requests. It reads as false when no value is stored.
        /// </summary>
        private bool ManpowerBudgetRequestTrackIsOrdered
        {
            get { return (bool)(TempData.Peek(nameof(ManpowerBudgetRequestTrackIsOrdered)) ?? false); }
            set { TempData[nameof(ManpowerBudgetRequestTrackIsOrdered)] = value; }
        }
        #endregion

        public ManpowerBudgetRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // Sets the header on the service's integration manager, so the API calls made by this
            // controller are tagged with the manpower budget request type.
            _apiWorkFlowService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #region Signature

        [Audit, SSTAuthorizationActionFilterBefore]
        [HttpGet]
        public async Task<ActionResult> Index(int? requestId)
        {
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            // Only a null response is handled here, and it shows the failure view instead of the
            // page.
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);

            var requesttype = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = requesttype.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requesttype.SignatureApprovedCommentMandatory;

            // Reset on every page load, so a value left in TempData from an earlier visit is
            // cleared.
            ManpowerBudgetRequestTrackIsOrdered = false;

            // The request id is optional and is passed to the view only when it is supplied.
            if (requestId.HasValue)
                ViewBag.RequestId = requestId;
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public async Task<ActionResult> ManpowerBudgetRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // The user and request type are overwritten here, so any values posted for them are
            // ignored.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            PagingResult<ApiMasterRequestsSignatureModel> ManpowerBudgetRequestsList = response.Response;

            // An empty paging result replaces null, so the grid is still sent an empty data set.
            if (ManpowerBudgetRequestsList == null)
                ManpowerBudgetRequestsList = new PagingResult<ApiMasterRequestsSignatureModel>();

            return Json(ConvertPagingResultToDataSourceResult(ManpowerBudgetRequestsList), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        [HttpGet]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted in the URL and are decrypted before being converted to
            // integers.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            int requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));

            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var getManpowerBudgetresponse = await _apiWorkFlowService.GetManpowerBudgetRequest(model.MasterRequestCode);
            ApiMasterRequestsModel request = getManpowerBudgetresponse.Response;
            // Looks for the signature whose code matches the decrypted id among the request's
            // signatures. If none is found, StepNumber falls back to 0.
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);

            model.StepNumber = signature?.StepNumber ?? 0;

            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            ViewBag.RequestModel = request;

            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);

            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.IsRecommandOnly = signature.IsRecommandOnly;

            var response = await _apiWorkFlowService.GetMasterRequestsSignatures(model.MasterRequestCode);
            ViewBag.RequestSignatures = response.Response;

            var responseRecommendation = await _apiWorkFlowService.GetRecommendationType();
            ViewBag.RecommendationTypes = responseRecommendation.Response.ToList();

            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel, byte? contractCode, DateTime? contractFromDate, DateTime? contractToDate)
        {
            bool status = false;
            string message = string.Empty;
            bool anyException = false;
            bool anySaved = false;
            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);
            // If any entry has Approved equal to 0, the whole batch is rejected before anything is
            // saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { status = false, message = ValidationMessageRes.SelectAnotherOption });
            foreach (ApiMasterRequestsSignatureModel model in lstRequestSignatureModel)
            {
                try
                {
                    int userId = 0;

                    // Each signature is stamped with the client-local time and its Hijri
                    // counterpart before it is sent.
                    var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                    model.SetFactorBeforeSaveSig(clientDateTime, ERPWeb.Helper.DateUtilities.ConvertDateToHijri(clientDateTime, 0), CurrentUser.UserCode, RequestTypeInt);
                    var response = await _apiWorkFlowService.SaveSignature(model);
                    userId = response.Response;
                    status = response.IsSucceded;
                    // anySaved records whether any save succeeded, and message keeps the text of
                    // the last failed save.
                    anySaved |= status;

                    if (!status)
                    {
                        anyException = true;
                        message = response.Message;
                    }
                }
                catch (Exception ex)
                {
                    // An exception is logged and counted as a failure, and the loop moves on to
                    // the next signature.
                    anyException = true;
                    WriteLog(ex.ToString(), LogCategory.Exception, "Save  Manpower Budget Request Signature Error");
                }

            }
            // The batch fails when a single-item batch failed or when no item saved. For example,
            // 3 items with 1 failure continue to the partial-success reply, while 3 items that all
            // fail return this failure. An empty message, as when only exceptions occurred,
            // becomes SaveFailed.
            if (anyException && (lstRequestSignatureModel.Count == 1 || !anySaved))
            {
                return Json(new { status = false, message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message });
            }

            // Reached only when at least one signature was saved.
            StartWorkFlowHub((global::Models.Base.RequestType)RequestTypeInt);


            // A partial success: some rows failed, but others were saved.
            if (anyException)
                return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });

            return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail });
        }

        #endregion Signature
    }
}
