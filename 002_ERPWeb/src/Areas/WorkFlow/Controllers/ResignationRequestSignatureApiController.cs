/*
 * Lets the current user review and sign resignation requests through the injected workflow API
 * service. Index loads the request-type flags that say whether a comment is required,
 * ResignationRequest_Read feeds a Kendo grid with the user's signature rows, the GET Save builds
 * the signing form from the request's full details, and the POST Save stores each submitted
 * signature and then notifies the workflow hub. The constructor tags the service's integration
 * manager with the resignation request type before any action uses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Base;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SSTArchitectureBase.Paging;
using SST.Integration.Dto;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class ResignationRequestSignatureApiController : WorkFlowBaseController
    {
        const Models.Base.RequestType RequestTypeEnum = RequestType.ResignationRequest;
        const int RequestTypeInt = (int)RequestType.ResignationRequest;

        private readonly IApiWorkFlowService _apiWFService;

        /// <summary>
        /// Stored in TempData and read with Peek, so the value is not marked for removal and
        /// survives the next request. When nothing is stored, an empty paging result is returned
        /// instead of null.
        /// </summary>
        private PagingResult<ApiResignationRequestSignatureModel> resignationRequestSignatures
        {
            get { return (PagingResult<ApiResignationRequestSignatureModel>)(TempData.Peek("resignationRequestSignatures") ?? new PagingResult<ApiResignationRequestSignatureModel>()); }
            set { TempData["resignationRequestSignatures"] = value; }
        }

        public ResignationRequestSignatureApiController(IApiWorkFlowService apiWFService, SST.Integration.IntegrationManager integrationManager)
        {
            _apiWFService = apiWFService;
            // Sets the header data on the service's integration manager so the API calls made from
            // this controller carry the resignation request type.
            _apiWFService._integrationManager.HeaderData = SST.Integration.Dto.HeaderData.CreateHeaderData(RequestTypeInt);
        }

        #region Actions

        [SSTAuthorizationActionFilterBefore]
        [Audit]
        public async Task<ActionResult> Index(int? requestId)
        {
            var response = await _apiWFService.GetRequestType(RequestTypeInt);
            // A null response from the request-type lookup renders the view with the failure model
            // instead of reading the flags.
            if (response == null) return View(ApiResponseFailure);

            var result = response.Response;

            // These flags let the view require a comment when the user refuses or approves.
            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = result.SignatureApprovedCommentMandatory;

            if (requestId != null)
                ViewBag.RequestId = requestId;

            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ResignationRequest_Read([DataSourceRequest]DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            // The user filter is always overwritten with the signed-in user's code, so a posted
            // value cannot widen the search. The Kendo paging and sorting are converted, and the
            // Srch dates are copied into the request-date fields the API filters on.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            searchModel.FromRequestDate = searchModel.SrchFromDate;
            searchModel.ToRequestDate = searchModel.SrchToDate;

            var response = await _apiWFService.GetResignationRequestSignaturesByUser(searchModel);
            var result = response.Response;

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted in the URL. Convert.ToInt32 and Convert.ToInt64 throw if
            // the decrypted text is not numeric, and the request id is parsed as a long but cast
            // to int for the model and the API call.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            long requestId = Convert.ToInt64(EncryptionManager.DecryptUrl(strRequestId));

            var model = new ApiResignationRequestSignatureModel
            {
                ResignationRequestSignatureCode = id,
                ResignationRequestCode = (int)requestId,
            };

            var response = await _apiWFService.GetResignationRequestFullDetails((int)requestId);
            var request = response.Response;

            // The step number comes from the signature row with the same code. If no row matches,
            // it falls back to 0.
            var sig = request.ResignationRequest.ResignationRequestSignatures.FirstOrDefault(p => p.ResignationRequestSignatureCode == id);
            model.StepNumber = sig?.StepNumber ?? default;

            ViewBag.TrackIsOrdered = request.ResignationRequest.TrackCodeNavigation.IsOrdered;
            ViewBag.AttachementFilePath = request.ResignationRequest.AttachementFilePath;
            ViewBag.ResignationRequestModel = request.ResignationRequest;

            var employeeInfo = response.Response.EmployeeInfo;
            // The employee photo is fetched by a separate call and attached before the model
            // reaches the view.
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);

            ViewBag.EmployeeModel = employeeInfo;

            var requestType = response.Response.RequestType;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;

            // Ajax calls get a partial view for embedding, and other calls get the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiResignationRequestSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiResignationRequestSignatureModel> lstRequestSignatureModel)
        {
            // anyException is set by any failed save or thrown exception, and anySaved by any
            // successful save. message keeps only the outcome of the most recent saved row.
            bool anyException = false;
            bool anySaved = false;
            string message = string.Empty;

            foreach (var model in lstRequestSignatureModel)
            {
                try
                {
                    // A row whose reply is None ends the loop at once with status false. Rows
                    // saved before it stay saved, and the hub is not notified.
                    if (model.Approved != (int)RequestSignatureReply.None)
                    {
                        // Stamps the row with the client's local time, formatted as 24-hour
                        // HH:mm:ss, plus its Hijri date with offset 0. The signer is the current
                        // user, and Turn is fixed at 1.
                        var currentDate = GetClientDateTime(DateTime.UtcNow);
                        model.SignatureDate = currentDate;
                        model.SignatureTime = currentDate.ToString("HH:mm:ss");
                        model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(currentDate, 0);
                        model.UserCode = CurrentUser.UserCode;
                        model.Turn = 1;

                        bool status = false;

                        var response = await _apiWFService.SaveResignationRequestSignature(model);
                        if (response.IsSucceded)
                        {
                            status = response.IsSucceded;
                            message = ValidationMessageRes.SaveSuccess;
                        }
                        else
                        {
                            status = response.IsSucceded;
                            message = string.IsNullOrEmpty(response.Message) ? ValidationMessageRes.SaveFailed : response.Message;
                        }

                        if (!status)
                            anyException = true;
                        else
                            anySaved = true;
                    }
                    else
                    {
                        return Json(new
                        {
                            status = false,
                            message = ValidationMessageRes.SelectAnotherOption
                        });
                    }
                }

                catch (Exception ex)
                {
                    anyException = true;
                    // The error is logged and the loop goes on to the next row.
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Information, "Save Resignation Request Signature Error");
                }
            }

            // When a single request was posted, or no row was saved, the failure message goes back
            // with status false and the workflow is not notified.
            if (anyException && (lstRequestSignatureModel.Count == 1 || !anySaved))
            {
                return Json(new
                {
                    status = false,
                    message
                });
            }

            // Reached when nothing failed, including an empty list, or when several rows were
            // posted and at least one was saved. For example, with 3 rows where 2 save and 1
            // fails, the hub starts and the reply carries the partial-error message below.
            StartWorkFlowHub(RequestType.ResignationRequest);

            if (anyException)
            {
                return Json(new
                {
                    status = true,
                    message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows
                });
            }
            return Json(new
            {
                status = true,
                message = ValidationMessageRes.SaveSuccessWithSendingEmail
            });
        }

        #endregion
    }
}
