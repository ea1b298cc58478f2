/*
 * Handles the signature step of finger-area employee requests over a remote workflow API. Index
 * loads the request type's comment rules into ViewBag, and a Kendo grid then reads the current
 * user's pending signatures page by page. The GET Save builds the partial view for signing one
 * request. The POST Save submits a batch of decisions and then notifies the workflow hub. Every
 * remote call goes through the injected service, whose integration header the constructor fixes to
 * this request type, so the header stays correct for every action.
 */
using BLL.WorkFlow;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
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
using System.Threading.Tasks;
using System.Web.Mvc;
using ApiDto = Models.WorkFlow.ApiDto;
using static BLL.Base.LogInterface;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class FingerAreaEmployeeRequestSignatureController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.FingerAreaEmployee;
        private const int RequestTypeInt = (int)RequestType.FingerAreaEmployee;
        private readonly IApiWorkFlowService _apiWorkFlowService;

        /// <summary>
        /// Kept in TempData rather than a field because a new controller is built per request. Peek
        /// reads it without marking it for removal, and a missing entry reads as false.
        /// </summary>
        private bool FingerAreaEmployeeRequestTrackIsOrdered
        {
            get => (bool)(TempData.Peek("FingerAreaEmployeeRequestTrackIsOrdered") ?? false);
            set => TempData["FingerAreaEmployeeRequestTrackIsOrdered"] = value;
        }

        public FingerAreaEmployeeRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWorkFlowService = apiWFService;
            // This sets the header on the service's shared integration manager, so every later
            // call from this controller carries this request type.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            #region ViewBag
            WebApiResponse<ApiRequestTypeModel> requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            // Stops here when the service gives no response, before Response is dereferenced.
            if (requestTypeResponse == null) return View(ApiResponseFailure);
            
            var result = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = result.SignatureApprovedCommentMandatory;
            // Each visit to Index resets the ordering flag to false.
            FingerAreaEmployeeRequestTrackIsOrdered = false;

            if (requestId != null)
                ViewBag.RequestId = requestId;
            #endregion

            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> FingerAreaEmployeeRequestSignature_Read(
            [DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // These three fields are overwritten whatever the client posted. The grid therefore
            // only ever queries the logged-in user's signatures for this request type, paged by
            // the grid's own request.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            WebApiResponse<PagingResult<ApiMasterRequestsSignatureModel>> response =
                await _apiWorkFlowService.GetRequestSignaturesByUser(searchModel);
            PagingResult<ApiMasterRequestsSignatureModel> FingerAreaEmployeeSignaturesList = response.Response;


            // A null page becomes an empty PagingResult, so the grid receives an empty data set
            // rather than a null.
            if (FingerAreaEmployeeSignaturesList == null)
                FingerAreaEmployeeSignaturesList = new PagingResult<ApiMasterRequestsSignatureModel>();

            return Json(ConvertPagingResultToDataSourceResult(FingerAreaEmployeeSignaturesList), JsonRequestBehavior.AllowGet);
        }
        
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);
            WebApiResponse<PrepareForFingerAreaEmployeeSignatureSaveModel> response = 
                await _apiWorkFlowService.GetFingerAreaEmployeeRequest(requestId);
            PrepareForFingerAreaEmployeeSignatureSaveModel result = response.Response;
            ApiMasterRequestsModel request = result.MasterRequest;

            ViewBag.RequestModel = request;
            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedCommentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = result.SignatureApprovedCommentMandatory;
            // The step comes from the request's signature whose code matches id. If none matches,
            // StepNumber is 0.
            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            model.StepNumber = signature?.StepNumber ?? 0;
            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            // The signature is treated as the last step when the number of signatures equals its
            // step. For example, with 3 signatures and StepNumber 3 this is true. With an
            // unmatched id (step 0) it is true only when the request has no signatures.
            ViewBag.IsLastStepNumber = request.WfMasterRequestsSignatures.Count == model.StepNumber;

            EmployeeModel employeeInfo = result.EmployeeInfoNavigations;
            // The employee image is fetched in a separate call and attached to the employee model
            // before it goes to the view.
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;


            return PartialView(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel,
            int? projectCode , int? unitCode , string positionTaskCode , bool addEmployeeToFingerArea)
        {
            bool status = false;
            string message = string.Empty;
            bool anyException = false;
            bool anySuccess = false;


            RequestTypeRepository requestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
            RequestTypeModel requestTypes = requestTypeRepository.GetById(RequestTypeInt);


            // A single entry with Approved equal to 0 rejects the whole batch before anything is
            // saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { status = false, message = ValidationMessageRes.SelectAnotherOption });

            // Each signature is saved on its own. A failed response or an exception marks
            // anyException and the loop goes on to the next entry.
            foreach (ApiMasterRequestsSignatureModel model in lstRequestSignatureModel)
            {
                try
                {
                    int userId = 0;
                    DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
                    // The client time and its Hijri form are computed again for each entry, so
                    // entries in one batch may carry slightly different times.
                    model.SetFactorBeforeSaveSig(clientDateTime, DateUtilities.ConvertDateToHijri(clientDateTime), CurrentUser.UserCode, RequestTypeInt);

                    // The same extra properties go onto every signature in the batch. A null
                    // projectCode or unitCode becomes 0.
                    model.UpdateRequestExtraProperty = new ApiUpdateRequestExtraPropertyModel();
                    model.UpdateRequestExtraProperty.ProjectCode = projectCode.GetValueOrDefault();
                    model.UpdateRequestExtraProperty.UnitCode = unitCode.GetValueOrDefault();
                    model.UpdateRequestExtraProperty.PositionTaskCode = positionTaskCode;
                    model.UpdateRequestExtraProperty.AddEmployeeToFingerArea = addEmployeeToFingerArea;

                    WebApiResponse<int> response = await _apiWorkFlowService.SaveSignature(model);
                    userId = response.Response;
                    status = response.IsSucceded;

                    if (!status)
                    {
                        anyException = true;
                    }
                    else
                    {
                        anySuccess = true;
                    }
                }
                catch (Exception ex)
                {
                    anyException = true;
                    WriteLog(ex.ToString(), LogCategory.Exception, "Save  Introduction Letter Request Signature Error");
                }
            }

            // Failure is reported only when nothing succeeded. An empty list sets neither flag, so
            // it skips this branch and reports success.
            if (anyException && !anySuccess)
            {
                return Json(new { status = false, message = ValidationMessageRes.SaveFailed });
            }

            // The hub starts after at least one save succeeds, and also when the list was empty.
            StartWorkFlowHub(RequestTypeEnum);

            // A mix of successes and failures still returns status true, with a message about
            // errors in some rows.
            if (anyException)
            {
                return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            }

            return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail});
        }

        /// <summary>
        /// Returns the signature list for request id rendered in the status partial. No null check
        /// is made on the response before Response is read.
        /// </summary>
        public async Task<ActionResult> RequestSignaturesStatus(int id)
        {
            WebApiResponse<List<ApiMasterRequestsSignatureModel>> response = await _apiWorkFlowService.GetMasterRequestsSignatures(id);
            List<ApiMasterRequestsSignatureModel> requestSignatures = response.Response;
            return PartialView("_RequestSignaturesStatus", requestSignatures);
        }

    }

}
