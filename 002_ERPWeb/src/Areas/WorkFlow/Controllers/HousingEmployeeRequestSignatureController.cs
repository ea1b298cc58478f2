/*
 * An MVC controller that lets the signed-in user review and sign housing employee workflow
 * requests. Index puts the request type's comment-mandatory flags into ViewBag and resets an
 * ordering flag kept in TempData. The Kendo grid then calls the read action, which pins the search
 * to the current user and this request type and pages the results. The GET Save decrypts the
 * signature and request ids and builds a partial view with the request, employee and step details.
 * The POST Save signs a batch of requests, attaching building, room type and room number data, and
 * reports whether all, some or none were saved.
 */
using BLL.Base;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using Newtonsoft.Json;
using SSTArchitectureBase.Paging;
using SST.Integration.Dto;
using SSTWebClients;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using BLL.Personal;
using Models.Personal;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class HousingEmployeeRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// This one request type scopes every API call, the integration header and the repository
        /// lookups in this controller.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.HousingEmployeeRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWorkFlowService;
        #region Properties
        private bool HousingEmployeeRequestTrackIsOrdered
        {
            // Peek reads the value without marking it for removal, so it lasts across requests;
            // when nothing is stored, it reads as false.
            get => (bool?)TempData.Peek("HousingEmployeeRequestTrackIsOrdered") ?? false;
            set => TempData["HousingEmployeeRequestTrackIsOrdered"] = value;
        }

        #endregion
        #region CTOR
        public HousingEmployeeRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // The header is set once on the service's integration manager when the controller is
            // built, so every later API call carries this request type.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }
        #endregion

        #region Methods

        [Audit()]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            // A null response shows the failure view before any ViewBag data is set.
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);

            var requestType = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;

            // Each load of the index page resets the ordering flag to false.
            HousingEmployeeRequestTrackIsOrdered = false;

            // The request id goes to the view only when the caller supplied one.
            if (requestId.HasValue)
                ViewBag.RequestId = requestId;

            return View();
        }
        #endregion

        #region Json Request

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> HousingEmployeeRequestSignature_Read([DataSourceRequest]DataSourceRequest request
            , RequestSearch searchModel)
        {
            // User and type are overwritten whatever the client sent, so the grid can only list
            // signatures for the signed-in user and this request type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);

            // A null API response becomes an empty paging result, so the grid gets an empty set.
            var HousingEmployeeSignaturesList = response.Response ?? new PagingResult<ApiMasterRequestsSignatureModel>();

            return Json(ConvertPagingResultToDataSourceResult(HousingEmployeeSignaturesList)
                , JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Save
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            
            // Both ids arrive encrypted in the URL and are decrypted, then converted to integers.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            int requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            var getHousingEmployeeresponse = await _apiWorkFlowService.GetHousingEmployeeRequest(model.MasterRequestCode);

            var request = getHousingEmployeeresponse.Response;

            // The step number comes from the signature whose code matches the decrypted id; with
            // no match it stays 0.
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);

            model.StepNumber = signature?.StepNumber ?? 0;

            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;


            var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);

            // A request without an employee code looks up employee 0.
            EmployeeModel employeeInfo = empRepository.GetEmployeeInfo(request.EmployeeCode.GetValueOrDefault());
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);

            ViewBag.EmployeeModel = employeeInfo;
            ViewBag.RequestModel = request;

            var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);

            // These flags are read from the repository here, while Index gets them through the
            // API.
            RequestTypeModel requestType = requestTypeRepository.GetById(RequestTypeInt);
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;


            return PartialView(model);
        }
        #endregion
        #region Save list
        /// <summary>
        /// The JsonFilter builds the signature list parameter from JSON in the request body.
        /// </summary>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel,string BuildingCode,string RoomTypeCode,string RoomNumber)
        {
                var status = false;
                var message = string.Empty;
                var anyException = false;
                var anySaved = false;

                var empRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                var trackRepo = new TrackRepository(ConnectionString, CurrentLanguage);
                var requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);

                // One row with Approved equal to 0 rejects the whole batch before anything is
                // saved.
                if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                {
                    return Json(new { status = false, errorText = ValidationMessageRes.SelectAnotherOption });
                }
                
                foreach (var model in lstRequestSignatureModel)
                {
                // Each row is saved on its own, so a failure or exception in one row is counted
                // and the loop goes on to the next.
                try
                    {
                    var userId = 0;
                    // The client time is taken for each row and stamped on it with its Hijri form,
                    // the user code and the request type.
                    var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                    model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime, 0),
                        CurrentUser.UserCode, RequestTypeInt);
                     
                    model.UpdateRequestExtraProperty = new ApiUpdateRequestExtraPropertyModel();

                    model.UpdateRequestExtraProperty.HousingEmployeeRequestBuildingCode = BuildingCode;
                    model.UpdateRequestExtraProperty.HousingEmployeeRequestRoomStaffTypeCode = RoomTypeCode;
                    model.UpdateRequestExtraProperty.HousingEmployeeRequestRoomNumber = RoomNumber;
                    
                    // Housing data is required only while the request has no completed,
                    // non-canceled signature. When it is missing, the method returns at once, and
                    // rows saved earlier in the loop stay saved.
                    var checkHaveAnySignatureDone = await _apiWorkFlowService.CheckHaveAnySignatureDoneAndNotCanceled(model.MasterRequestCode);

                    var isHaveAnySignatureDone = checkHaveAnySignatureDone.Response;
                    if (!isHaveAnySignatureDone)
                    {
                        if (!(BuildingCode != null && RoomTypeCode != null && RoomNumber != null))
                        {
                            return Json(new { status = false, errorText = HousingEmployeeRequestRes.HousingEmployeeDataRequired });
                        }
                    }

                        var response = await _apiWorkFlowService.SaveSignature(model);

                        userId = response.Response;

                        status = response.IsSucceded;
                        // Example with three rows where the second fails: anyException and
                        // anySaved both end true, so the reply reports success with errors in some
                        // rows.
                        anySaved |= status;

                        if (!status)
                        {
                            anyException = true;
                            continue;
                        }
                        
                    }
                    catch (Exception exc)
                    {
                        anyException = true;
                        // The exception is logged and swallowed, so it only changes which message
                        // is returned.
                        LogInterface.WriteLog(exc.ToString(), LogInterface.LogCategory.Error,
                            "Save  Introduction Letter Request Signature Error");

                    }
                }

                //in case all process failed
                if (anyException && !anySaved)
                {
                    // Only a batch where at least one row failed and none was saved gets here. An
                    // empty list has no failure and no save, so it skips this and returns the
                    // full-success message.
                    return Json(new { status = false, errorText = ValidationMessageRes.SaveFailed });
                }

                //Start hub for workflow
                StartWorkFlowHub(RequestTypeEnum);
                //in case of all process success \ any ex
                if (anyException) return Json(new { status = true, errorText = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
                else return Json(new { status = true, errorText = ValidationMessageRes.SaveSuccessWithSendingEmail });

        }
        #endregion
    }
}
