/*
 * Serves the maintenance-request signature screen. Index sets the page flags,
 * MaintenanceRequest_Read fills a paged grid of the current user's signatures, the GET Save shows
 * one signature form, and the POST Save submits the decisions. Every workflow API call carries
 * header data built in the constructor for the maintenance request type. The POST Save signs each
 * row separately and keeps going past rows that fail. It reports failure only when something went
 * wrong and no row was saved; otherwise it starts the workflow hub before it replies.
 */
using BLL.Base;
using Kendo.Mvc.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Helper;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using static BLL.Base.LogInterface;
using BLL.Personal;
using BLL.WorkFlow;
using Models.Personal;
using SSTArchitectureBase.Paging;
using Kendo.Mvc.Extensions;
using SST.Integration.Dto;
using SSTArchitectureBase.Classes;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;

    public class MaintenanceRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// Kept in TempData so it survives across requests. Peek reads the value without marking
        /// the entry for removal, and a missing entry reads as false.
        /// </summary>
        private bool MaintenanceRequestTrackIsOrdered
        {
            set { TempData["MaintenanceRequestTrackIsOrdered"] = value; }
            get { return (bool)(TempData.Peek("MaintenanceRequestTrackIsOrdered") ?? false); }
        }

        private const RequestType RequestTypeEnum = RequestType.MaintenanceRequest;
        /// <summary>
        /// Integer form of the request type, used for API filters, the header data and the
        /// repository lookups.
        /// </summary>
        private const int RequestTypeInt = (int)RequestTypeEnum;

        private readonly IApiWorkFlowService _apiWorkFlowService;

        public MaintenanceRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // Sets header data on the service's integration manager once per controller instance,
            // so each later API call from this controller is tagged with the maintenance request
            // type.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [SSTAuthorizationActionFilterBefore]
        [Audit]
        public async Task<ActionResult> Index(int? requestId)
        {
            // Fetches the request type's settings to learn whether a comment is mandatory when a
            // signature is refused or approved; a null response shows the failure view instead.
            var requestTyperesponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            if (requestTyperesponse == null)
                return View(ApiResponseFailure);

            var requestType = requestTyperesponse.Response;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;

            // Reset on every visit to the page so a value stored by an earlier request is not
            // carried over.
            MaintenanceRequestTrackIsOrdered = false;
            if (requestId.HasValue)
                ViewBag.RequestId = requestId;

            // The screen permission is checked after the view flags are set; without permission
            // the unauthorized view is returned.
            if (!CheckAuthorization((int)ScreenCode.MaintenanceRequestSignature))
                return View(UnAuthorized);

            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> MaintenanceRequest_Read([DataSourceRequest] DataSourceRequest request, Models.WorkFlow.RequestSearch searchModel)
        {
            // User and request type are set on the server, replacing whatever the client sent, so
            // the grid lists only maintenance signatures for the signed-in user.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;

            // Kendo paging, sorting and filtering are translated into the API's paging request,
            // and the result is translated back to a DataSourceResult below.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            var MaintenanceRequestSignaturesList = response.Response;
            // A null payload becomes an empty paging result, so the grid receives an empty data
            // set rather than failing.
            if (MaintenanceRequestSignaturesList == null)
                MaintenanceRequestSignaturesList = new PagingResult<ApiMasterRequestsSignatureModel>();


            return Json(ConvertPagingResultToDataSourceResult(MaintenanceRequestSignaturesList), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            if (!CheckAuthorization((int)ScreenCode.MaintenanceRequestSignatureSave))
                return View(UnAuthorized);

            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var GetMaintenanceRequest = await _apiWorkFlowService.GetMaintenanceRequest(requestId);
            var request = GetMaintenanceRequest.Response;
            // Picks the signature whose code equals id from the request's signatures. When none
            // matches, the step number falls back to 0 and the inverse comment to null.
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            model.StepNumber = signature?.StepNumber ?? default(int);
            model.SignatureCommentInverse = signature?.SignatureCommentInverse;
            ViewBag.RequestModel = request;
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            // Here the comment-mandatory flags come straight from the repository, not from the API
            // call that Index uses.
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);

            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            if (!CheckAuthorization((int)ScreenCode.MaintenanceRequestSignatureSaveDone))
                return View(UnAuthorized);

            // Any row with Approved equal to 0 rejects the whole batch before anything is saved,
            // so every row needs an option picked.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { Success = false, Msg = ValidationMessageRes.SelectAnotherOption });

            // anyException records a row that failed or threw, and anySaved records at least one
            // success; together they choose among the three replies at the end.
            bool anyException = false;
            bool anySaved = false;
            bool status = false;
            string message = string.Empty;

            var oldSignatures = new List<MasterRequestsSignatureModel>();

            EmployeeRepository empRepository = new EmployeeRepository(connectionString: ConnectionString, language: CurrentLanguage);
            TrackRepository trackRepo = new TrackRepository(connectionString: ConnectionString, language: CurrentLanguage);
            MaintenancesRequestRepository repository = new MaintenancesRequestRepository(connectionString: ConnectionString, language: CurrentLanguage);
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);

            // When auditing is on, the existing signature data for the submitted request codes is
            // loaded before any row is saved.
            if (AppSettings.AuditingDataEnabled)
                oldSignatures
                    .AddRange(repository.GetAllByIdz(lstRequestSignatureModel.Select(x => x.MasterRequestCode).ToList()));
            foreach (var requestSignatureModel in lstRequestSignatureModel)
            {
                try
                {
                    if (requestSignatureModel.Approved != 0)
                    {
                        int userId = 0;

                        // One client-local time per row feeds the date, the time text and the
                        // Hijri date, so all three agree; for example, 14:05:09 client time is
                        // stored as "14:05:09".
                        DateTime now = GetClientDateTime(DateTime.UtcNow);

                        requestSignatureModel.SignatureDate = now;
                        requestSignatureModel.SignatureTime = now.ToString("HH:mm:ss");
                        requestSignatureModel.SignatureDateHijri = now.ConvertDateToHijri();
                        requestSignatureModel.UserCode = CurrentUser.UserCode;
                        requestSignatureModel.Turn = 1;
                        requestSignatureModel.RequestTypeCode = RequestTypeInt;
                        // Each row is saved by its own API call; a failure response sets
                        // anyException but does not stop the loop.
                        var response = await _apiWorkFlowService.SaveSignature(requestSignatureModel);
                        userId = response.Response;
                        status = response.IsSucceded;
                        anySaved |= status;

                        if (!status)
                            anyException = true;
                    }
                }
                catch (Exception ex)
                {
                    // A thrown exception is logged and the loop moves on to the next row.
                    anyException = true;

                    WriteLog(ex.ToString(), LogCategory.Error, "Save Maintenance Request Signature Error");
                    // log error and continue the process
                }
            }

            // Fails only when an error occurred and nothing was saved. For example, 0 saved and 3
            // failed gives failure, while 1 saved and 2 failed falls through to the
            // partial-success reply. An empty list passes every check and ends in the plain
            // success reply.
            if (anyException && !anySaved)
                return Json(new { Success = false, Msg = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message });

            // Reached when at least one row was saved or no row reported an error.
            StartWorkFlowHub(RequestTypeEnum);

            if (anyException)
            {
                return Json(new { Success = true, Msg = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            }

            return Json(new { Success = true, Msg = ValidationMessageRes.SaveSuccessWithSendingEmail });

        }
    }
}
