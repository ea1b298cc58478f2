/*
 * Serves the overtime-request signature screens: an index page, a paged grid of the signatures
 * waiting on the current user, a form for one signature, and a batch post that records decisions.
 * Every call goes through the injected workflow service, whose integration header is set to the
 * overtime request type in the constructor before any action runs. The grid read turns the Kendo
 * request into a paging request and wraps the returned page back into a Kendo result. The GET Save
 * decrypts ids from the URL and loads the request for display. The POST Save stamps each row with
 * the client time and the user, then saves the rows one by one.
 */
using BLL.Base;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using ERPWeb.Helper;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Models.Base;
using Models.WorkFlow;
using Models.Personal;
using Models.Base.Resources;
using Models.WorkFlow.ApiDto;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class OverTimeRequestSignatureApiController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.OverTimeRequest;
        private const int RequestTypeInt = (int)RequestType.OverTimeRequest;
        private readonly IApiWorkFlowService _apiWFService;
        /// <summary>
        /// Peek reads the grid page without marking it for removal, so it survives past the next
        /// request; when nothing is stored an empty page is returned.
        /// </summary>
        PagingResult<OverTimeRequestSignatureGridDto> OverTimeRequestSignaturesModel
        {
            get
            {
                return (PagingResult<OverTimeRequestSignatureGridDto>)(TempData.Peek("OverTimeRequestSignatureGridDto") ?? new PagingResult<OverTimeRequestSignatureGridDto>());
            }
            set
            {
                TempData["OverTimeRequestSignatureGridDto"] = value;
            }
        }
        public OverTimeRequestSignatureApiController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // The header is set once per controller instance, so every service call this
            // controller makes carries the overtime request type.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            var response = await _apiWFService.GetRequestType(RequestTypeInt);
            // A missing response or payload renders the view with ApiResponseFailure as its model
            // instead of the normal page.
            if (response == null || response.Response == null)
                return View(ApiResponseFailure);
            var requestType = response.Response;
            ViewBag.SignatureRefusedCommentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            // A null config value converts to false.
            bool WorkingMoneyAndBalance = Convert.ToBoolean(CommonHelper.GetConfigParameter("WF_WorkingByAllowanceTypeMoneyAndBalance").ConfigValue);

            ViewBag.OvertimeEffect = CommonHelper.GetOverTimeAllowanceType(WorkingMoneyAndBalance);
            if (requestId.HasValue)
                ViewBag.RequestId = requestId;
            return View();
        }

        #region Grid
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> OverTimeRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            // The search is always narrowed to the current user's code, replacing any user id the
            // client sent.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            searchModel.SrchUserId = CurrentUser.UserCode;
            var response = await _apiWFService.GetOverTimeRequestSignaturesByUser(searchModel);
            // A null payload becomes an empty page, so the grid shows no rows instead of failing.
            var result = response.Response ?? new PagingResult<OverTimeRequestSignatureGridDto>();
            return Json(ToDataSourceResultPaging(result, request), JsonRequestBehavior.AllowGet);
        }
        public DataSourceResult ToDataSourceResultPaging(PagingResult<OverTimeRequestSignatureGridDto> pagingResult, DataSourceRequest request)
        {
            if (pagingResult.Items == null)
                return new DataSourceResult();
            var List = pagingResult.Items.ToList();
            // The service has already returned only the requested page. Resetting Page to 1 stops
            // ToDataSourceResult from skipping again: for page 3 of size 10 it would otherwise
            // skip 20 rows of a 10-row list and return nothing.
            request.Page = 1;
            DataSourceResult Results = List.ToDataSourceResult(request);
            // Total is overwritten with the server's full count, so the pager shows every page
            // rather than just this page's row count.
            Results.Total = pagingResult.Count;
            return Results;
        }
        #endregion
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted in the URL; Convert throws if the decrypted text is not
            // numeric.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            long requestId = Convert.ToInt64(EncryptionManager.DecryptUrl(strRequestId));

            var requestResponse = await _apiWFService.GetDetailsForSign(requestId);
            var result = requestResponse.Response;
            var overtimeRequest = result;
            // Picks the signature row whose id matches the decrypted id; its StepNumber is passed
            // to the view model.
            OverTimeRequestSignatureModel sig = overtimeRequest.WfOverTimeRequestSignatures
                .Where(p => p.OverTimeRequestSignatureId == id)
                .FirstOrDefault();
            // The number of days is the count of detail rows that belong to this request.
            ViewBag.DaysCount = overtimeRequest.OverTimeRequestDetails.Count(p => p.OverTimeRequestId == requestId);
            ViewBag.RequestModel = overtimeRequest;
            var employeeInfo = overtimeRequest.EmployeeInfo;
            // The employee image is fetched separately and attached to the employee info before it
            // goes to the view.
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;
            ViewBag.SignatureRefusedComentMandatory = overtimeRequest.RequestTypeCodeNavigation.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = overtimeRequest.RequestTypeCodeNavigation.SignatureApprovedCommentMandatory;
            return View(new ApiOverTimeRequestSignatureModel { OverTimeRequestSignatureId = id, OverTimeRequestId = requestId, RequestFileName = overtimeRequest.FileName, EmployeeCode = overtimeRequest.EmployeeId, StepNumber = sig.StepNumber });
        }

        [HttpPost,SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiOverTimeRequestSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiOverTimeRequestSignatureModel> lstRequestSignatureModel)
        {
            bool anyException = false;
            bool anySuccess = false;
            string message = string.Empty;
            // The client time is taken once, so every row in the batch gets the same signature
            // date and time.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            bool status = false;
            // If any row has Approved equal to 0, the whole batch is rejected before any row is
            // saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { Success = false, Message = ValidationMessageRes.SelectAnotherOption });
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    model.SignatureDate = clientDateTime;
                    model.SignatureTime = clientDateTime.ToString("HH:mm:ss");
                    model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                    model.UserId = CurrentUser.UserCode;
                    // Turn is fixed at 1 for every row.
                    model.Turn = 1;
                    var response = await _apiWFService.SaveOverTimeRequestSignature(model);
                    status = response.IsSucceded;
                    // The message is overwritten on each row, so the response carries the last
                    // row's service message.
                    message = response.Message;
                    if (!status)
                        anyException = true;
                    else
                        anySuccess = true;
                }
                catch (Exception ex)
                {
                    // A thrown row counts as a failure and is logged; the loop goes on to the next
                    // row.
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save OverTime Request Signature Error");
                }
            }
            // A single-row save that fails, or a batch where no row saved, reports failure; with several rows any success still
            // counts, so the hub is notified and Success is true even if some rows failed.
            if (anyException && (lstRequestSignatureModel.Count == 1 || !anySuccess))
            {
                // Uses the last row's message, or SaveFailed when that message is empty.
                return Json(new { Success = false, Message = !string.IsNullOrEmpty(message) ? message : ValidationMessageRes.SaveFailed });
            }
            else
            {
                StartWorkFlowHub(RequestType.OverTimeRequest);
                if (anyException)
                {
                    // Reached only when a multi-row batch had both successes and failures; a
                    // non-empty last message takes priority over the partial-success text.
                    return Json(new { Success = true, Message = !string.IsNullOrEmpty(message) ? message : ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
                }
                else
                {
                    return Json(new { Success = true, Message = ValidationMessageRes.SaveSuccessWithSendingEmail });
                }
            }
        }
    }
}
