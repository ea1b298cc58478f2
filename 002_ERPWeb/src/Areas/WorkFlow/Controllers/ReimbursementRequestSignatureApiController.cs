/*
 * Serves the reimbursement-request signing screen. Index loads the request type's comment rules
 * and checks permission. ReimbursementRequest_Read fills a Kendo grid with the current user's
 * signatures for this request type. The GET Save builds the partial signing form. The POST Save
 * records each submitted signature and reports a combined outcome. Every backend call goes through
 * apiWFService, whose integration header the constructor fixes to the reimbursement request type.
 * The ordered-track flag lives in TempData so it carries across requests.
 */
using BLL.Base;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SSTArchitectureBase;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Unity;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ReimbursementRequestSignatureApiController : WorkFlowBaseController
    {
        const RequestType RequestTypeEnum = RequestType.ReimbursementRequest;
        const int RequestTypeInt = (int)RequestType.ReimbursementRequest;
        private bool ReimbursementRequestTrackIsOrdered
        {
            // Peek reads the entry without marking it for removal, so the flag survives later
            // requests; a missing or non-bool entry reads as false.
            get { return (TempData.Peek("ReimbursementRequestTrackIsOrdered") as bool?) ?? false; }
            set { TempData["ReimbursementRequestTrackIsOrdered"] = value; }
        }

        readonly ApiWorkFlowService apiWFService;
        public ReimbursementRequestSignatureApiController(ApiWorkFlowService _apiWFService)
        {
            this.apiWFService = _apiWFService;
            // Setting the header once here means every service call this controller makes is
            // tagged with the reimbursement request type.
            this.apiWFService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit]
        public async Task<ActionResult> Index(int? requestId)
        {
            var getRequestTypeResponse = await apiWFService.GetRequestType(RequestTypeInt);

            if (getRequestTypeResponse == null)
                return View(ApiResponseFailure);

            var requestType = getRequestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;

            if (requestId != null)
            {
                ViewBag.RequestId = requestId;
            }
            // Index resets the flag to false on every load of the page.
            ReimbursementRequestTrackIsOrdered = false;

            // The permission check runs only after the request-type call and ViewBag setup, so an
            // unauthorized user still triggers that API call before getting the UnAuthorized view.
            if (!CheckAuthorization(15201))
                return View(UnAuthorized);
            return View();
        }

        public async Task<ActionResult> ReimbursementRequest_Read([DataSourceRequest]DataSourceRequest request, RequestSearch searchModel)
        {
            // User and request type are forced on the server, overriding any values posted in
            // searchModel, so the grid only ever shows the current user's reimbursement
            // signatures.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;

            var response = await apiWFService.GetRequestSignaturesByUser(searchModel);


            var ReimbursementRequestList = response.Response;

            // A null result becomes an empty paging result, so the grid receives an empty data set
            // rather than null.
            if (ReimbursementRequestList == null )
                ReimbursementRequestList = new PagingResult<ApiMasterRequestsSignatureModel>();

            return Json(ConvertPagingResultToDataSourceResult(ReimbursementRequestList), JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> Save(int id, int requestId)
        {
            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);

            // One call returns the request details, the employee info, residency fee types and the
            // comment-mandatory flags used below.
            var getReimbursementresponse = await apiWFService.GetReimbursementDetailsForSignByReqId(model.MasterRequestCode);

            var result = getReimbursementresponse.Response;

            var request = result.RequestDetails;

            // For a request with MainType above zero, the reimbursement data is taken from its
            // parent request and the parent navigation is then dropped.
            if (request != null && request.MainType > 0)
            {
                request.ReimbursementRequest = request.ParentRequestNavigation.ReimbursementRequest;
                request.ParentRequestNavigation = null;
            }

            var signature = request.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);
            // The step comes from the signature whose code matches id; if none matches, the step
            // is 0.
            model.StepNumber = signature?.StepNumber ?? 0;

            ViewBag.TrackIsOrdered = request.TrackCodeNavigation.IsOrdered;

            ViewBag.RequestModel = request;

            if (request != null && request.MainType > 0 && request.ParentRequestNavigation != null)
            {
                request.ReimbursementRequest = request.ParentRequestNavigation.ReimbursementRequest;
                request.ParentRequestNavigation = null;
            }

            ViewBag.StepNumber = signature?.StepNumber ?? 0;

            var employeeInfo = result.EmployeeInfo;
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);

            ViewBag.EmployeeModel = employeeInfo;


            // TempData keeps the residency fee types for the next request, not just this view.
            TempData["TypeResidencyFees"] = result.TypeResidencyFees;

            ViewBag.SignatureApprovedCommentMandatory = result.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;

            return PartialView(model);
        }


        [HttpPost]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]

        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            bool anyException = false;
            string message = string.Empty;
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);

            var status = false;

            // A single row with Approved equal to 0 rejects the whole batch before anything is
            // saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new
                {
                    status = false,
                    message = ValidationMessageRes.SelectAnotherOption
                });

            // Rows are saved one by one, and a failure or exception in one row does not stop the
            // others.
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    // All rows share the one client timestamp computed above, so a batch carries
                    // identical date, time and Hijri date.
                    model.SignatureDate = clientDateTime;
                    model.SignatureTime = clientDateTime.ToString("HH:mm:ss");
                    model.SignatureDateHijri = ERPWeb.Helper.DateUtilities.ConvertDateToHijri(clientDateTime); ;
                    model.UserCode = CurrentUser.UserCode;
                    model.Turn = 1;

                   var response = await apiWFService.SaveSignature(model);

                    int result = response.Response;
                    // status becomes true once any row succeeds; anyException records any row that
                    // failed.
                    if (response.IsSucceded) status = true;
                    else anyException = true;
                }
                catch (Exception ex)
                {
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Reimbursement Request Signature Error", false);
                }
            }

            // message is never assigned, so resource text is always used. With three rows: all
            // failing gives SaveFailed, two saved and one failed gives the partial-success
            // message, and all saved gives the full success message.
            if (!status)
                return Json(new { status = false, message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message });

            // The workflow hub is started only when at least one signature was saved.
            StartWorkFlowHub((global::Models.Base.RequestType)RequestTypeInt);

            if (anyException)
                return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });

            return Json(new { status = true, message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveSuccessWithSendingEmail : message });


        }


    }
}
