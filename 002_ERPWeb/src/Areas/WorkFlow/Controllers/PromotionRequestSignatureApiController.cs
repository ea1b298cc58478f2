/*
 * Serves the promotion-request signing screens: an index page set up from the request type's
 * comment rules, a grid source of the current user's signature items, a detail view of one
 * signature, and a batch post that records replies. Every call goes through the injected workflow
 * API service. The constructor sets that service's integration header to the promotion request
 * type before any action runs. After saving a batch, the post action starts the workflow hub
 * unless a single-row batch failed.
 */
using BLL.Base;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using System.Web.Mvc;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Newtonsoft.Json;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using static BLL.Base.LogInterface;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class PromotionRequestSignatureApiController : WorkFlowBaseController
    {

        #region Properties And Constructors

        /// <summary>
        /// The enum form is passed to the workflow hub, while the int form is sent to the API
        /// service and used for the header.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.PromotionRequest;
        private const int RequestTypeInt = (int)RequestType.PromotionRequest;
        private readonly IApiWorkFlowService _apiWFService;

        public PromotionRequestSignatureApiController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Set once per controller instance, so every later service call in any action carries
            // the promotion request type in its header.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #endregion Properties And Constructors

        #region Operations

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {            
            var requestTypeResponse = await _apiWFService.GetRequestType(RequestTypeInt);
            
            if (requestTypeResponse == null)
            {
                return View(ApiResponseFailure);
            }
            var requestType = requestTypeResponse.Response;
            // These flags tell the view whether a comment must be entered when refusing or
            // approving a signature.
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;

            // RequestId reaches the view only when the query supplies one, so the page opens
            // without a preselected request otherwise.
            if (requestId != null)
            {
                ViewBag.RequestId = requestId;
            }

            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> PromotionRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // User and request type are set on the server, replacing any values the client posted,
            // and the search dates are copied to the request-date filters.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            searchModel.FromRequestDate = searchModel.SrchFromDate;
            searchModel.ToRequestDate = searchModel.SrchToDate;
            // The grid's page, size and sort settings become the API paging request.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWFService.GetPromotionRequestSignaturesByUser (searchModel);
            var promotionRequestSignaturesList = response?.Response;
            // When the call or its payload is null, an empty paging result is used, so the grid
            // gets zero rows instead of an error.
            promotionRequestSignaturesList ??= new SSTArchitectureBase.Paging.PagingResult<PromotionRequestSignatureGridModel>();
            return Json(ConvertPagingResultToDataSourceResult(promotionRequestSignaturesList), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {

            // Both ids arrive encrypted in the URL; Convert.ToInt32 throws if the decrypted text
            // is not a number.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            int requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));
            var model = new ApiPromotionRequestSignatureModel
            {
                PromotionRequestSignatureCode = id,
                PromotionRequestCode = requestId
            };

            var requestResponse = await _apiWFService.GetPromotionRequestDetails(requestId);
            if (requestResponse?.Response == null)
            {
                return View(ApiResponseFailure);
            }
            var requestDetails = requestResponse.Response;
            var request = requestDetails.PromotionRequest;

            // The step number comes from the matching signature on the request, and is 0 when none
            // matches.
            var signature = request.PromotionRequestSignatureNavigation.FirstOrDefault(p => p.PromotionRequestSignatureCode == id);
            model.StepNumber = signature?.StepNumber ?? 0;

            ViewBag.TrackIsOrdered = request.TrackCodeNavgation.IsOrdered;
            var employee = requestDetails.EmployeeInfo;
            // Position and hiring dates from the employee record are copied onto the request so
            // the view can show them with the request.
            request.PositionName = employee.PositionName;
            request.HiringDate = employee.HiringDate;
            request.HiringDateHijri = employee.HiringDateHijri;
            var employeeInfo = employee;
            // employeeInfo is the same object as employee, so the image is set on the employee
            // that the view receives.
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;
            ViewBag.RequestModel = request;

            var position = requestDetails.Position;
            // The position's salary bounds go to the view alongside the request.
            ViewBag.MinimumSalary = position.MinimumSalary;
            ViewBag.MaximumSalary = position.MaximumSalary;

            var requestType = requestDetails.RequestType;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;

            // Ajax calls get a partial view that can sit inside a popup, while direct navigation
            // gets the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            else
            {
                return View(model);
            }
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiPromotionRequestSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiPromotionRequestSignatureModel> lstRequestSignatureModel)
        {
            bool anyException = false;
            string message = string.Empty;
            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    // Rows whose reply is None are skipped; they are neither saved nor counted as
                    // failures.
                    if (model.Approved != (int)RequestSignatureReply.None)
                    {
                        // The client's local time supplies the date, a 24-hour time string such as
                        // 14:05:09, and the Hijri date.
                        var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                        model.SignatureDate = clientDateTime;
                        model.SignatureTime = clientDateTime.ToString("HH:mm:ss");
                        model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                        model.UserCode = CurrentUser.UserCode;
                        model.Turn = 1;
                        bool status = false;
                        var response = await _apiWFService.SavePromotionRequestSignature(model);
                        status = response.IsSucceded;
                        if (response.IsSucceded)
                            message = !string.IsNullOrEmpty(response.Message) ? response.Message : ValidationMessageRes.SaveSuccess;
                        else                            
                            message = !string.IsNullOrEmpty(response.Message) ? response.Message : ValidationMessageRes.SaveFailed;

                        // A failed save marks the batch but the loop carries on with the remaining
                        // rows.
                        if (!status)
                            anyException = true;
                    }
                }
                catch (Exception ex)
                {
                    // An exception on one row is logged and the other rows are still processed.
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogCategory.Information, "Save Promotion Request Signature Error", false);
                }
            }
            // Only a one-row batch that failed returns false. For example, three rows with one
            // failure start the hub and return true with the partial-error message. An empty list,
            // or a single row with reply None, counts as full success.
            if (anyException && lstRequestSignatureModel.Count == 1)
            {
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.SaveFailed));
            }
            else
            {
                StartWorkFlowHub(RequestTypeEnum);
                if (anyException)
                {
                    return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows));
                }
                else
                {
                    return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithSendingEmail));
                }
            }
        }

        #endregion Operations
    }
}
