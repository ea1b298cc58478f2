/*
 * Lets the signed-in user review and sign reimbursement requests in a workflow. Index loads the
 * request type's comment-mandatory flags into the ViewBag and checks permission. The grid read
 * action lists the user's pending signatures page by page. The GET Save decrypts two ids from the
 * URL and loads the reimbursement details, step number and employee info into a partial view. The
 * POST Save stamps each submitted signature with the client time and current user, saves each one
 * through the workflow service, and answers with a (success, message) tuple.
 */
using BLL.Base;
using BLL.Common;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using static BLL.Base.LogInterface;
using static Models.Base.RequestType;


namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class ReimbursementRequestSignatureController : WorkFlowBaseController
    {
        /// <summary>
        /// These two constants fix the request type used everywhere in this controller: the
        /// integration header, the grid search filter, each saved signature and the hub
        /// notification.
        /// </summary>
        const RequestType RequestTypeEnum = RequestType.ReimbursementRequest;
        const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWFService;

        /// <summary>
        /// Read with TempData.Peek so the value is not marked for removal when read and survives
        /// later requests. It reads as false when unset, and Index resets it to false on each
        /// visit.
        /// </summary>
        private bool ReimbursementRequestTrackIsOrdered
        {
            get => (bool)(TempData.Peek("ReimbursementRequestTrackIsOrdered") ?? false);
            set => TempData["ReimbursementRequestTrackIsOrdered"] = value;
        }

        public ReimbursementRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // The header is set on the injected service once, at construction, before any action
            // runs, so every service call made here carries this request type.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            var response = await _apiWFService.GetRequestType(RequestTypeInt);
            // A null response renders the failure view before the authorization check is reached.
            if (response == null) return View(ApiResponseFailure);
            ApiRequestTypeModel requestType = response.Response;

            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;

            if (requestId.HasValue)
                ViewBag.RequestId = requestId;

            ReimbursementRequestTrackIsOrdered = false;

            // Permission code 15201 is checked only after the request-type lookup and ViewBag
            // setup; without it the UnAuthorized view is returned.
            return !CheckAuthorization(15201) ? View(UnAuthorized) : View();
        }

        /// <summary>
        /// Read ReimbursementRequest List
        /// </summary>
        /// <param name="request"></param>
        /// <param name="searchModel"></param>
        /// <returns></returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ReimbursementRequestSignature_Read(
            [DataSourceRequest] DataSourceRequest request,
            RequestSearch searchModel)
        {
            // The user and request type are overwritten on the server, so the grid lists only the
            // signed-in user's signatures for this request type, whatever the client sent.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);


            var response = await _apiWFService.GetRequestSignaturesByUser(searchModel);
            PagingResult<ApiMasterRequestsSignatureModel> ReimbursementRequestSignatureList = response.Response; 

            // A null result is replaced by an empty paging result, so the grid receives an empty
            // data set.
            if (ReimbursementRequestSignatureList == null)
                ReimbursementRequestSignatureList = new PagingResult<ApiMasterRequestsSignatureModel>();

            return Json(ConvertPagingResultToDataSourceResult(ReimbursementRequestSignatureList), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Save Result to show 
        /// </summary>
        /// <param name="strId"></param>
        /// <param name="strRequestId"></param>
        /// <returns></returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted in the query string and are decrypted before being
            // converted to integers.
            int id = Convert.ToInt32(BLL.Base.EncryptionManager.DecryptUrl(strId));
            int requestId = Convert.ToInt32(BLL.Base.EncryptionManager.DecryptUrl(strRequestId));
            ApiMasterRequestsSignatureModel model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);


            var getReimbursementresponse = await _apiWFService.GetReimbursementDetailsForSignByReqId(model.MasterRequestCode);
            ReimbursementReqtCustomDetailsSignModel result = getReimbursementresponse.Response;
            ApiMasterRequestsModel request = result.RequestDetails;
            // The signature is matched by its own code among the request's signatures. If none
            // matches, StepNumber falls back to 0.
            ApiMasterRequestsSignatureModel signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            model.StepNumber = signature?.StepNumber ?? 0;

            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;
            ViewBag.RequestModel = request;
            ViewBag.StepNumber = model.StepNumber;

            var employeeInfo = result.EmployeeInfo;
            // The employee image is fetched in a separate call and attached to the employee info
            // before that info reaches the view.
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);

            ViewBag.EmployeeModel = employeeInfo;
            // This value is stored in TempData rather than the ViewBag, so a following request can
            // still read it.
            TempData["TypeResidencyFees"] = result.TypeResidencyFees;

            ViewBag.SignatureApprovedCommentMandatory = result.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;

            return PartialView(model);

        }

        /// <summary>
        /// Save Request Signature(s)
        /// </summary>
        /// <param name="lstRequestSignatureModel"></param>
        /// <returns></returns>
        [HttpPost]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            bool anyException = false;

            string message = string.Empty;

            // get client date time
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            bool status = false;

            // Approved equal to 0 means no decision was chosen. A single such row rejects the
            // whole batch before anything is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.SelectAnotherOption));

            foreach (ApiMasterRequestsSignatureModel model in lstRequestSignatureModel)
            {
                // Each row is saved on its own. A failed response or a thrown exception only sets
                // anyException, and the loop moves on to the next row.
                try
                {
                    model.SignatureDate = clientDateTime;
                    model.SignatureTime = clientDateTime.ToString("HH:mm:ss");
                    model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                    model.UserCode = CurrentUser.UserCode;
                    model.Turn = 1;
                    model.RequestTypeCode = RequestTypeInt;
                    var response = await _apiWFService.SaveSignature(model);
                    
                    int result = response.Response;

                    status |= response.IsSucceded;

                    if (!response.IsSucceded)
                        anyException = true;
                }
                catch (Exception ex)
                {
                    anyException = true;
                    WriteLog(ex.ToString(), LogCategory.Error, "Save Reimbursement Request Signature Error");
                }

            }

            // status is true when at least one model was saved, so a failed or thrown row does
            // not mark the whole batch as failed. An empty list leaves
            // status false and returns the failure message.
            if (!status)
                return Json(new Tuple<bool, string>(false, string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message));

            // The workflow is notified when at least one save succeeded.
            StartWorkFlowHub((Models.Base.RequestType)RequestTypeInt);

            // For example, if three rows are sent and one throws while two save, status is true
            // and anyException is true, so success is returned with the partial-error message.
            if (anyException)
                return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows));

            // Reached only when every row saved without error.
            return Json(new Tuple<bool, string>(true, string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveSuccessWithSendingEmail : message));

        }

    }
}
