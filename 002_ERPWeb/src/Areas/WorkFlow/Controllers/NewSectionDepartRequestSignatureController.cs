/*
 * Backs the signing screen for new section/department requests through the workflow API service.
 * The constructor stamps this request type's header data onto the shared service, so every later
 * call from the controller carries it. Index loads the type's comment-mandatory flags and checks
 * screen access. The read action pages the current user's signatures for the Kendo grid. GET Save
 * decrypts the signature and request ids and prepares the signing view. POST Save submits each
 * reply in turn and condenses the per-row outcomes into one JSON status and message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using BLL.Base;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class NewSectionDepartRequestSignatureController : WorkFlowBaseController
    {
        #region Fields

        /// <summary>
        /// The enum and int forms name the same request type; the int form goes to API calls, the
        /// search filter and repositories.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.NewSectionDepartRequest;
        private const int RequestTypeInt = (int)RequestType.NewSectionDepartRequest;
        private readonly IApiWorkFlowService _apiWorkFlowService;

        /// <summary>
        /// Stored in TempData and read with Peek, so the value is not marked for removal and
        /// outlives the next request; an absent entry reads as false.
        /// </summary>
        private bool NewSectionDepartRequestTrackIsOrdered
        {
            get { return (bool?)TempData.Peek("NewSectionDepartRequestTrackIsOrdered") ?? false; }
            set { TempData["NewSectionDepartRequestTrackIsOrdered"] = value; }
        }

        #endregion Fields

        #region Constructors

        public NewSectionDepartRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // Set once per controller instance, before any action can call the service.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #endregion Constructors

        #region Actions

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            // A null API reply shows the failure view before the authorization check runs.
            if (requestTypeResponse == null) return View(ApiResponseFailure);

            var requestType = requestTypeResponse.Response;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            // Each opening of the screen resets the track-ordering flag to false.
            NewSectionDepartRequestTrackIsOrdered = false;
            return CheckAuthorization((int)ScreenCode.NewSectionDepartRequestSignature) ? View() : View(UnAuthorized);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> NewSectionDepartRequestSignature_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User and request type are set on the server, replacing whatever the client sent, so
            // the grid only lists this user's signatures of this type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            var NewSectionDepartSignaturesList = response.Response;

            // A null page becomes an empty paging result, so the grid gets an empty data set.
            if (NewSectionDepartSignaturesList == null) NewSectionDepartSignaturesList = new SSTArchitectureBase.Paging.PagingResult<ApiMasterRequestsSignatureModel>();

            return Json(ConvertPagingResultToDataSourceResult<ApiMasterRequestsSignatureModel>(NewSectionDepartSignaturesList), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted in the URL and are decrypted before the signature model is
            // built from them.
            var id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            var requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var getNewSectionDepartresponse = await _apiWorkFlowService.GetNewSectionDepartRequest(model.MasterRequestCode);
            var request = getNewSectionDepartresponse.Response;
            if (request == null) return View(ApiResponseFailure);

            // A MainType above zero takes the section/department data from the parent request,
            // then clears the parent link so the view model carries only that data.
            if (request != null && request.MainType > 0)
            {
                request.NewSectionDepartRequest = request.ParentRequestNavigation.NewSectionDepartRequest;
                request.ParentRequestNavigation = null;
            }
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            // Falls back to step 0 when no signature on the request has the decrypted id.
            model.StepNumber = signature?.StepNumber ?? 0;

            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            ViewBag.RequestModel = request;

            // Here the comment-mandatory flags come from the local repository, while Index reads
            // them through the API.
            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestType = requestTypeRepository.GetById(RequestTypeInt);
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;

            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            var anyException = false;
            var anySaved = false;
            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            var requestTypes = requestTypeRepository.GetById(RequestTypeInt);
            var status = false;

            // One row with the reply None rejects the whole batch before anything is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == (int)RequestSignatureReply.None))
                return Json(new { status = false, message = ValidationMessageRes.SelectAnotherOption });

            // Each row is saved on its own; a failed or throwing row is recorded, and the loop
            // moves on to the rest.
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    // The timestamp is taken per row in client time and passed with its Hijri form
                    // into the model before saving.
                    var currentDateTime = GetClientDateTime(DateTime.UtcNow);
                    model.SetFactorBeforeSaveSig(currentDateTime, DateUtilities.ConvertDateToHijri(currentDateTime), CurrentUser.UserCode, RequestTypeInt);

                    var response = await _apiWorkFlowService.SaveSignature(model);
                    status = response.IsSucceded;
                    // anySaved stays true once any row succeeds, while anyException records any
                    // failure.
                    anySaved |= status;
                    if (status)
                    {
                        var currentEmployee = empRepository.GetEmployeeByUserType(0, (int)UserTypes.Employee, CurrentUser.UserCode);
                        var getRequestResponse = await _apiWorkFlowService.GetNewSectionDepartRequest(model.MasterRequestCode);
                        var request = getRequestResponse.Response;
                    }
                    else
                    {
                        anyException = true;
                    }
                }
                catch (Exception ex)
                {
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save  NewSection Depart Request Signature Error");
                }
            }
            // Only a batch with failures and no success returns SaveFailed; in every other case
            // the workflow hub is started. An empty list takes the success path.
            if (anyException && !anySaved)
            {
                return Json(new { status = false, message = ValidationMessageRes.SaveFailed });
            }
            else
            {
                StartWorkFlowHub((RequestType)RequestTypeInt);
            }
            // With at least one saved row, any failure gives the partial-success message, and no
            // failures give the full-success message.
            if (anyException)
            {
                return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            }
            else
            {
                return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail });
            }
        }

        #endregion Actions
    }
}
