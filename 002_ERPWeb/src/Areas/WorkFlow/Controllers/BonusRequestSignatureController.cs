/*
 * Lets the current user view and sign bonus requests in the workflow. Index loads the bonus
 * request type's settings on whether approving or refusing needs a comment. BonusRequest_Read
 * pages the user's signatures through the workflow service. The GET Save loads one signature's
 * request and employee details for the signing form, and the POST Save stamps and saves a batch of
 * signatures. All service calls go through the one injected service, whose integration header is
 * set for the bonus request type when the controller is built.
 */
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using SST.Integration.Dto;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class BonusRequestSignatureController : WorkFlowBaseController
    {
        const RequestType RequestTypeEnum = RequestType.Bonuses;
        /// <summary>
        /// Integer form of the bonus request type, used for the type lookup, the search filter, the
        /// integration header and each saved signature.
        /// </summary>
        private const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWFService;

        public BonusRequestSignatureController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Set in the constructor, so the header is already on the service's integration
            // manager before any action calls the service.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        /// <summary>
        /// Index searching view
        /// </summary>
        /// <returns>view of the search and result</returns>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            // request type model
            var requestTypeResponse = await _apiWFService.GetRequestType(RequestTypeInt);

            // A null response ends the action with the failure view, so the comment-mandatory
            // flags are only read when the lookup returned something.
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);

            var apiModel = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = apiModel.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = apiModel.SignatureApprovedCommentMandatory;

            // RequestId is put in the ViewBag only when one was passed in.
            if (requestId != null)
                ViewBag.RequestId = requestId;

            return View();
        }

        /// <summary>
        /// Read Bonus Request Signatures
        /// </summary>
        /// <param name="request"></param>
        /// <param name="searchModel"></param>
        /// <returns></returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> BonusRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User and request type are always overwritten on the server, so the grid only lists
            // the current user's bonus signatures whatever the client sends. Kendo paging is
            // converted for the service, and the page it returns is turned back into a
            // DataSourceResult.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            // The search form's date fields are copied into FromRequestDate and ToRequestDate.
            searchModel.FromRequestDate = searchModel.SrchFromDate;
            searchModel.ToRequestDate = searchModel.SrchToDate;

            var response = await _apiWFService.GetRequestSignaturesByUser(searchModel);
            var BonusRequestSignaturesList = response.Response;

            return Json(ConvertPagingResultToDataSourceResult(BonusRequestSignaturesList), JsonRequestBehavior.AllowGet);
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted in the URL and are decrypted and converted to integers.
            // The same values build the empty signature model that the form posts back.
            var id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            var requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));

            var model = ApiMasterRequestsSignatureModel.CreateFactory(id, requestId);
            
            var financialPaymentRequestDetailsresponse = await _apiWFService.GetBonusRequestDetailsForSign(id, requestId);
            var allRequestDetailsForSign = financialPaymentRequestDetailsresponse.Response;

            var requestModel = allRequestDetailsForSign.RequestDetails;
            // For a request whose MainType is above zero, the bonus lines are taken from the
            // parent request and the parent navigation is then cleared. With no parent, the lines
            // become null.
            if (requestModel != null && requestModel.MainType > 0)
            {
                requestModel.BonusesRequestNavigations = requestModel.ParentRequestNavigation?.BonusesRequestNavigations;
                requestModel.ParentRequestNavigation = null;
            }

            // The signature being acted on is the one whose code equals the decrypted id. Its step
            // number, and whether the track is ordered, go to the view.
            var signature = requestModel.WfMasterRequestsSignatures.FirstOrDefault(p => p.MasterRequestSignatureCode == id);

            ViewBag.StepNumber = signature.StepNumber;
            ViewBag.TrackIsOrdered = requestModel.TrackCodeNavigation.IsOrdered;
            ViewBag.RequestModel = requestModel;

            var employeeInfo = allRequestDetailsForSign.EmployeeInfo;
            // The employee image is fetched separately and attached before the employee info goes
            // to the view.
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;

            ViewBag.SignatureApprovedCommentMandatory = allRequestDetailsForSign.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = allRequestDetailsForSign.SignatureRefusedCommentMandatory;

            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            else
            {
                return View(model);
            }

        }

        /// <summary>
        /// Save model
        /// </summary>
        /// <param name="lstRequestSignatureModel">signatures to save</param>
        /// <returns>success or fail messages</returns>
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiMasterRequestsSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiMasterRequestsSignatureModel> lstRequestSignatureModel)
        {
            bool anyException = false;
            bool anySaved = false;
            bool status = false;
            string message = string.Empty;

            // If any entry has Approved equal to zero, the whole batch is rejected before anything
            // is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new { success = false, responseText = ValidationMessageRes.SelectAnotherOption });

            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    // The client-local date is read inside the loop, so each entry gets its own
                    // time. It is written as a date, an HH:mm:ss time and a Hijri date, and Turn
                    // is always set to 1.
                    var date = GetClientDateTime(DateTime.UtcNow);
                    model.SignatureDate = date;
                    model.SignatureTime = date.ToString("HH:mm:ss");
                    model.SignatureDateHijri = Helper.DateUtilities.ConvertDateToHijri(date);
                    model.UserCode = CurrentUser.UserCode;
                    model.Turn = 1;
                    model.RequestTypeCode = RequestTypeInt;
                    var response = await _apiWFService.SaveSignature(model);
                    status = response.IsSucceded;
                    // anySaved becomes true once any entry succeeds and stays true, while status
                    // and message are overwritten by each entry.
                    anySaved |= status;
                    message = response.Message;

                    if (!status)
                        anyException = true;
                }
                catch (Exception ex)
                {
                    // A thrown exception counts as a failed entry and is logged, and the loop
                    // moves on to the next entry.
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Bonus Request Signature Error", false);
                }
            }

            // With no entry saved a failure is reported as such, using the last entry's service
            // message when there is one. With some entries saved, status and message hold only the
            // last entry's outcome, so they are not used.
            if (anyException && !anySaved)
                return Json(new { success = false, responseText = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message });

            // Reached when at least one entry saved or no entry failed. For example, three entries
            // where the second fails leave both anyException and anySaved true, so the hub starts
            // and the partial-success message is returned.
            StartWorkFlowHub((RequestType)RequestTypeInt);

            if (anyException)
            {
                return Json(new { success = true, responseText = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            }

            return Json(new { success = true, responseText = ValidationMessageRes.SaveSuccessWithSendingEmail });
        }

    }
}
