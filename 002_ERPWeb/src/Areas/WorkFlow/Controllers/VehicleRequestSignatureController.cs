/*
 * Serves the approver side of vehicle requests. It provides a page listing the signatures assigned
 * to the current user, a partial form for one signature, and a batch POST that saves several
 * signature replies at once. The constructor tags the injected workflow service with the vehicle
 * request type before any action runs. The comment-mandatory flags for approval and refusal are
 * passed to views through ViewBag: Index reads them from the API, and the form action reads them
 * from RequestTypeRepository. The batch save handles signatures one at a time, keeps going after a
 * failure, and reports full success, partial success or failure from two flags.
 */
using BLL.Base;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using NodaTime;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class VehicleRequestSignatureController : WorkFlowBaseController
    {
        #region Properties

        private const global::Models.Base.RequestType RequestTypeEnum = global::Models.Base.RequestType.VehicleRequest;
        private const int RequestTypeInt = (int)VehicleRequestSignatureController.RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWorkFlowService;

        #endregion

        #region Constructors

        public VehicleRequestSignatureController(IApiWorkFlowService apiWFService)
        {

            _apiWorkFlowService = apiWFService;
            // Every later call from this controller is tagged with the vehicle request type
            // through the service's integration manager.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }
        #endregion
        #region General functions 
        // GET: WorkFlow/VehicleRequestSignature
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            // A missing API response shows the failure view before any mandatory-comment flag is
            // read.
            if (requestTypeResponse == null) return View(ApiResponseFailure);
            var requestType = requestTypeResponse.Response;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            #region Requestsearch

            if (requestId.HasValue)
            {
                // ViewBag.RequestId is only set when a request id is supplied; otherwise it stays
                // unset for the view.
                ViewBag.RequestId = requestId;
            }
            #endregion
            // check for permission //
            return CheckAuthorization((int)SecurityPrivilege.WFVehicleRequestSignature) ? View() : View(UnAuthorized);

        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> VehicleRequest_Read([DataSourceRequest] DataSourceRequest request, global::Models.WorkFlow.RequestSearch searchModel)
        {
            // The client's filters are overwritten, so the grid only lists vehicle-request
            // signatures belonging to the current user.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            PagingResult<ApiMasterRequestsSignatureModel> VehicleRequestSignaturesList = response.Response;
            // A null result becomes an empty page, so the grid still receives a valid data set.
            if (VehicleRequestSignaturesList == null) VehicleRequestSignaturesList = new PagingResult<ApiMasterRequestsSignatureModel>();
            return Json(ConvertPagingResultToDataSourceResult(VehicleRequestSignaturesList), JsonRequestBehavior.AllowGet);
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            // The factory builds the signature model from the signature id and request id, and its
            // MasterRequestCode is then used to load the full vehicle request.
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);
            var getVehicleresponse = await _apiWorkFlowService.GetVehicleRequest(model.MasterRequestCode);
            var request = getVehicleresponse.Response;
            // Finds this signature among the request's signatures by its code. If it is not found,
            // StepNumber falls back to 0.
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);

            model.StepNumber = signature?.StepNumber ?? 0;
            // Tells the view whether the request's track is ordered, taken from the loaded track
            // navigation.
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            #region Employee Info

            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);


            // A null employee code on the request is passed as 0. The employee's image is then
            // fetched separately and attached to the returned info.
            var employeeInfo = empRepository.GetEmployeeInfo(request.EmployeeCode.GetValueOrDefault());
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            #endregion
            ViewBag.EmployeeModel = employeeInfo;
            ViewBag.RequestModel = request;

            #region Signature Comment Mandatory
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            #endregion
            return PartialView(model);
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = nameof(lstRequestSignatureModel), JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel, double? vehicleCost)
        {
            // Saving needs its own privilege, separate from the one checked when the list page is
            // opened.
            if (!CheckAuthorization((int)SecurityPrivilege.WFVehicleRequestSignatureSave)) return View(UnAuthorized);

            var message = string.Empty;
            var status = false;
            var anyException = false;
            var anySaved = false;


            EmployeeRepository empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            TrackRepository trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);

            #region Signature Comment Mandatory
            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);
            #endregion
            // If any row still has the reply None, the whole batch is rejected before anything is
            // saved. For example, with three rows and one of them None, nothing is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == (int)RequestSignatureReply.None)) return Json(new { status = false, message = ValidationMessageRes.SelectAnotherOption });
            foreach (var requestSignatureModel in lstRequestSignatureModel)
            {
                try
                {
                    if (requestSignatureModel.Approved == (int)RequestSignatureReply.None) continue;
                    int userId = 0;
                    // The client time is taken per row, so each signature is stamped when it is
                    // processed.
                    DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
                    requestSignatureModel.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);

                    // The same vehicle cost from the form is attached to every signature in the
                    // batch through a new extra-property object for each row.
                    requestSignatureModel.UpdateRequestExtraProperty = new ApiUpdateRequestExtraPropertyModel();
                    requestSignatureModel.UpdateRequestExtraProperty.VehicleRequestVehicleCost = vehicleCost;
                    var response = await _apiWorkFlowService.SaveSignature(requestSignatureModel);

                    userId = response.Response;
                    status = response.IsSucceded;
                    // anySaved records whether at least one row succeeded. anyException is set by
                    // either an unsuccessful response or a thrown exception, so one bad row does
                    // not stop the rest.
                    anySaved |= status;
                    if (!status)
                        anyException = true;

                }
                catch (Exception ex)
                {
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.WorkFlow, "Save Vehicle Request Signature Error");
                }
            }
            // Only a batch where every row failed returns SaveFailed, and it skips the hub call.
            // For example, with three rows and one failure, the result is status true with the
            // partial-success message.
            if (anyException && !anySaved)
            {
                return Json(new { status = false, message = ValidationMessageRes.SaveFailed });
            }
            // An empty list reaches this point with both flags false, so it calls the hub and
            // returns the full success message.
            StartWorkFlowHub((RequestType)RequestTypeInt);

            if (anyException)
            {
                return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows }); ;
            }
            else
            {
                return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail }); ;
            }

        }


        #endregion
    }
}
