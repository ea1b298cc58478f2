/*
 * Serves the signing screen for client task force requests through the workflow API. The
 * constructor stamps this request type into the service's integration header before any action
 * runs. Index puts the type's comment-mandatory flags into ViewBag. The grid read action lists
 * signatures for the signed-in user only. GET Save decrypts the ids from the URL and renders one
 * signature as a partial view. POST Save submits a batch of signatures row by row, tallies
 * successes and failures, and notifies the workflow hub unless nothing was saved.
 */
using BLL.Base;
using BLL.Personal;
using BLL.WorkFlow;
using Kendo.Mvc;
using Kendo.Mvc.UI;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.ClientRequestsDto;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using static Models.Base.Resources.ValidationMessageRes;
using Models.Base;
using Models.Base.Resources;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class ClientTaskForceRequestSignatureController : WorkFlowBaseController
    {
        

        #region Properties
        /// <summary>
        /// The request type is fixed per controller; RequestTypeInt is its integer form, used as
        /// the API search filter, the header value and the save argument.
        /// </summary>
        const Models.Base.RequestType RequestTypeEnum = Models.Base.RequestType.ClientTaskForceRequest;
        const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWorkFlowService;

        /// <summary>
        /// Read with TempData.Peek, so the value is not marked for removal and survives into later
        /// requests; a missing entry reads as false.
        /// </summary>
        private bool ClientTaskForceRequestTrackIsOrdered
        {
            get
            {
                return (bool?)this.TempData.Peek("ClientTaskForceRequestTrackIsOrdered") ?? false;
            }
            set
            {
                this.TempData["ClientTaskForceRequestTrackIsOrdered"] = value;
            }
        }

        /// <summary>
        /// Same TempData pattern; when the entry is missing, each read returns a new empty list
        /// that is not stored unless assigned back.
        /// </summary>
        private List<ApiClientMasterRequestsSignatureModel> ClientMatserRequestSignaturesList
        {
            get
            {
                return (List<ApiClientMasterRequestsSignatureModel>)this.TempData.Peek("ClientMatserRequestSignaturesList") ?? new List<ApiClientMasterRequestsSignatureModel>();
            }
            set
            {
                this.TempData["ClientMatserRequestSignaturesList"] = value;
            }
        }
        #endregion

        #region Constructors
        public ClientTaskForceRequestSignatureController(IApiWorkFlowService apiWFService) : base()
        {
            _apiWorkFlowService = apiWFService;
            // The header lives on the injected service, so every API call this controller makes
            // through it carries this request type.
            _apiWorkFlowService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
        }
        #endregion

        #region Public Functions
        // GET: WorkFlow/ClientTaskForceRequestSignature
        public async Task<ActionResult> Index(int? requestId)
        {
            // Get Current Request Type Details 
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);

            // A null response renders the failure view; otherwise the two comment-mandatory flags
            // are passed to the view through ViewBag.
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);

            var requestType = requestTypeResponse.Response;

            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            // Each visit to Index resets the ordered-track flag to false.
            ClientTaskForceRequestTrackIsOrdered = false;

            if (requestId.HasValue)
                ViewBag.RequestId = requestId;

            return View();

        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ClientTaskForceRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User and request type are overwritten on the server, so the grid lists only this
            // user's signatures for this request type, whatever the client sends.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;

            var response = await _apiWorkFlowService.GetClientRequestSignaturesByUser(searchModel);

            var result = response.Response;

            // A null Response becomes an empty list, so ToDataSourceResult returns an empty grid
            // page instead of throwing.
            if (result == null)
            {
                result = new List<ApiClientMasterRequestsSignatureModel>();
            }

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        //TaskForceRequest = 63
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted in the URL; Convert.ToInt32 turns a null decrypted string
            // into 0 and throws FormatException on non-numeric text.
            var id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            var requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));
            var model = ApiClientMasterRequestsSignatureModel.CreateFactory(id, requestId);

            // MasterRequestCode set by the factory selects which request's details are loaded.
            var clientTransferRequest = await _apiWorkFlowService.GetClientTaskForceRequestDetails(model.MasterRequestCode);

            var request = clientTransferRequest.Response;

            // Picks the signature row whose code matches the decrypted id; when none matches,
            // StepNumber falls back to 0.
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);

            model.StepNumber = signature?.StepNumber ?? 0;

            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            ViewBag.EmployeeModel = request.EmployeeCodeNavigation;
            ViewBag.RequestModel = request;

            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            // Here the comment-mandatory flags come from the repository by id 62 rather than from
            // the API call used in Index.
            var requestTypes = requestTypeRepository.GetById(62);


            ViewBag.SignatureApprovedCommentMandatory = requestTypes.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestTypes.SignatureRefusedComentMandatory;


            return PartialView(model);
        }

        //TaskForceRequest = 63
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiClientMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiClientMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            bool status = false;
            string message = string.Empty;
            bool anyException = false;
            bool anySaved = false;


            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestTypes = requestTypeRepository.GetById(62);
           
            // A single row with Approved == 0 rejects the whole batch before anything is sent.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { status = false, message = ValidationMessageRes.SelectAnotherOption });




            // Rows are saved one at a time; a failed response or an exception marks the batch and
            // the loop moves on to the next row.
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    int? userId = 0;

                    // The timestamp is taken per row in client time, and its Hijri form is passed
                    // along with the current user and request type.
                    var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                    model.SetFactorBeforeSaveSig(
                        clientDateTime,
                        DateUtilities.ConvertDateToHijri(clientDateTime, 0),
                        CurrentUser.UserCode,
                        RequestTypeInt);

                   

                    var response = await _apiWorkFlowService.SaveClientMasterRequestSignature(model);

                    userId = response.Response;

                    status = response.IsSucceded;
                    // anySaved records whether any row succeeded; status only holds the last row's
                    // result.
                    anySaved |= status;
                    if (!status)
                    {
                        anyException = true;
                    }

                }
                catch (Exception ex)
                {
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Employee Task Force Signature Error");
                }
            }


            // A batch where no row was saved reports failure and skips the hub notification. A
            // batch with some rows saved notifies the hub and reports success.
            if (anyException && !anySaved)
            {
                return Json(new { status = false, message = ValidationMessageRes.SaveFailed });
            }
            else
            {
                // Worked case: three rows, one throws and two succeed, so anyException and
                // anySaved are both true; the hub is notified and the partial-error message is
                // returned. An empty list runs no iterations and reports plain success.
                StartWorkFlowHub((Models.Base.RequestType)RequestTypeInt);
                if (anyException)
                {
                    return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
                }
                else
                {
                    return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail });
                }
            }
        }

        #endregion
    }
}
