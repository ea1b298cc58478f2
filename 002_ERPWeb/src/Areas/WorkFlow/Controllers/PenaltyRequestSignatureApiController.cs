/*
 * Serves the penalty request signature screens: it lists the signatures waiting for the signed-in
 * user, shows one signature with its request, employee and discount details, and records approve
 * or refuse decisions in batches. Every call goes through the injected workflow service. The
 * constructor fixes that service's integration header to the penalty request type, so all later
 * calls carry it. Index reads the request type's comment rules, the grid action pages through the
 * user's signatures, the GET Save builds the signature form, and the POST Save stamps each
 * decision, submits it and notifies the workflow hub.
 */
using SSTArchitectureBase.Paging;
using Kendo.Mvc.UI;
using Models.WorkFlow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using BLL.Base;
using System.Threading.Tasks;
using Models.Common;
using ERPWeb.Helper;
using Microsoft.IdentityModel.Tokens;
using Models.Personal;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class PenaltyRequestSignatureApiController : WorkFlowBaseController
    {
        /// <summary>
        /// One request type drives the integration header, the request-type lookup in Index and the
        /// hub notification, so all three always refer to the same workflow.
        /// </summary>
        private const global::Models.Base.RequestType RequestTypeEnum = global::Models.Base.RequestType.PenaltyRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;

        private readonly IApiWorkFlowService _apiWFService;
        public PenaltyRequestSignatureApiController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // The header is set once per controller instance, before any action runs, and every
            // action's service call relies on it.
            _apiWFService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData
                                                                    .CreateHeaderData(requestType: RequestTypeInt);
        }
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            var response = await _apiWFService.GetRequestType(RequestTypeInt);
            // A missing response ends the action with the failure view, before the
            // mandatory-comment flags are read.
            if (response == null) return View(ApiResponseFailure);
            var requestType = response.Response;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            if (requestId != null)
                ViewBag.RequestId = requestId;
            return View();
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> PenaltyRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // Whatever user code the client sends is overwritten, so the grid only ever lists
            // signatures for the signed-in user.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFService.GetPenaltyRequestSignaturesByUser(searchModel);
            var PenaltyRequestSignaturesList = response.Response;
            // A null result becomes an empty paging result, so the grid receives an empty data
            // source instead of a null.
            if (PenaltyRequestSignaturesList == null)
                PenaltyRequestSignaturesList = new SSTArchitectureBase.Paging.PagingResult<PenaltyRequestSignatureGridModel>();
            return Json(ConvertPagingResultToDataSourceResult(PenaltyRequestSignaturesList), JsonRequestBehavior.AllowGet);
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            var requestSignature = new ApiPenaltyRequestSignatureModel { PenaltyRequestSignatureCode = id, PenaltyRequestCode = requestId };
            var requestResponse = await _apiWFService.GetPenaltyRequestDetailsWithDiscountNav(requestId);
            var modelCust = requestResponse.Response;
            var model = modelCust.PenaltyRequestNavigation ;
            // Copies the track's ordering flag onto the request model, so the view reads it from
            // the request itself.
            model.TrackIsOrdered = model.TrackCodeNavigation.IsOrdered;
            var discount = modelCust.PenaltyAmountNavigation;
            EmployeeModel employeeInfo = modelCust.EmployeeInfo;
            // Picks the signature with the given id from the request's own signature list. That
            // record is the model the view finally receives.
            var sig = model.WFPenaltyRequestSignature.FirstOrDefault(p => p.PenaltyRequestSignatureCode == id);
            requestSignature.StepNumber = sig.StepNumber;
            requestSignature = sig;
            model.AmountValue = discount.AmountValue;
            model.MessageCheckDiscount = discount.Message;
            ViewBag.PenaltyRequest = model;
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;
            // Only users who pass this authorization check get the monthly penalty limit and the
            // employee's day count. Everyone else gets 0 for both.
            if (CheckAuthorization(3218))
            {
                // get config
                var wfMaximumPenaltiesPerMonth = CommonHelper.GetConfigParameter("WFMaximumPenaltiesPerMonth");
                // The config value is a string. Convert.ToInt32 turns null into 0 and throws on
                // text that is not a number.
                ViewBag.MaximumPenaltiesPerMonth = Convert.ToInt32(wfMaximumPenaltiesPerMonth.ConfigValue);
                var daysCountPerMonthResponse = await _apiWFService.GetPenalitesDaysCountPerMonth(model.EmployeeCode, requestId);
                var daysCountPerMonth = daysCountPerMonthResponse.Response;
                ViewBag.DaysCountPerMonth = daysCountPerMonth;
            }
            else
            {
                ViewBag.MaximumPenaltiesPerMonth = 0;
                ViewBag.DaysCountPerMonth = 0;
            }
            
            ViewBag.SignatureApprovedCommentMandatory = modelCust.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = modelCust.SignatureRefusedComentMandatory;
            // Ajax calls get the form as a partial view, for example inside a popup. Direct
            // navigation gets the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(requestSignature);
            }
            return View(requestSignature);
        }
        [HttpPost]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiPenaltyRequestSignatureModel>))]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(List<ApiPenaltyRequestSignatureModel> lstRequestSignatureModel, bool fromSaveIndex)
        {
            bool anyException = false;
            bool anySaved = false;
            string message = string.Empty;
            // The client time is taken once before the loop, so every signature in a batch carries
            // the same date, time and Hijri date.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            bool status = false;
            // If any item has Approved equal to 0, the whole batch is rejected before anything is
            // saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0)) return Json(new { status = false, message = global::Models.Base.Resources.ValidationMessageRes.SelectAnotherOption });
            foreach (var item in lstRequestSignatureModel)
            {
                try
                {
                    item.SignatureDate = clientDateTime;
                    item.SignatureTime = clientDateTime.ToString("HH:mm:ss");
                    item.SignatureDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime, 0);
                    item.UserCode = CurrentUser.UserCode;
                    item.Turn = 1;
                    item.FromSaveIndex = fromSaveIndex;
                    var reponse = await _apiWFService.SavePenaltyRequestSignature(item);
                    // message keeps only the most recent service reply. An item that throws leaves
                    // the previous item's message in place.
                    status = reponse.IsSucceded;
                    anySaved |= status;
                    message = reponse.Message;
                    if (!status)
                        anyException = true;
                }
                catch (Exception ex)
                {
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Penalty Request Signature Error", false);
                }
            }
            // Example: with three items where the second fails, anySaved is true and anyException
            // is true, so the response reports success with the partial-error text. Only when no
            // item saved at all does status come back false.
            if (anyException && !anySaved)
            {
                return Json(new { status = false, message = !string.IsNullOrEmpty(message) ? message : global::Models.Base.Resources.ValidationMessageRes.SaveFailed });
            }

            // The hub is notified whenever at least one item saved. It is also notified for an
            // empty list, which passes the loop with no errors.
            StartWorkFlowHub(RequestTypeEnum);

            if (anyException)
            {
                // A non-empty message from the last reply replaces the standard partial-success
                // text.
                return Json(new { status = true, message = !string.IsNullOrEmpty(message) ? message : global::Models.Base.Resources.ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            }

            return Json(new { status = true, message = !string.IsNullOrEmpty(message) ? message : global::Models.Base.Resources.ValidationMessageRes.SaveSuccessWithSendingEmail });
        }
        [HttpPost]
        public async Task<ActionResult> CheckDiscount(decimal? DiscountByDay, decimal? DiscountByValue, byte? PenaltyCode, int? PenaltyRepeatType)
        {
            // The penalty code arrives as a byte and is widened to a nullable short for the
            // service call.
            var response = await _apiWFService.CheckDiscount(DiscountByDay, DiscountByValue, (short?)PenaltyCode, PenaltyRepeatType);
            return Json(new { status = response.Response.status, message = response.Response.Message });
        }
        [HttpPost]
        public async Task<ActionResult> GetPenaltyRepeat(int PenaltyRequestCode, DateTime PenaltyDate, short PenaltyCode, int EmployeeCode)
        {
            var response = await _apiWFService.PenaltyRepeat(PenaltyRequestCode, PenaltyDate, PenaltyCode, EmployeeCode);
            int penaltyRepeat = response.Response;
            // status is always true here. Only penaltyRepeat carries the service's answer.
            return Json(new { status = true, penaltyRepeat = penaltyRepeat });
        }
    }
}
