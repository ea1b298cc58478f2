/*
 * Handles the signer's side of compensation requests for a day of rest in the workflow area. It
 * offers an index page that loads the comment rules for this request type, a grid endpoint that
 * lists the current user's signatures, a page that prepares one signature, and a batch post that
 * records the signer's decisions. Every backend call goes through the injected workflow API
 * service, whose integration header is bound to this request type when the controller is built.
 * The batch post stamps each decided row with the client's time and the current user, then
 * notifies the workflow hub unless rows failed and none saved.
 */
using AutoMapper;
using BLL.Base;
using Microsoft.CSharp.RuntimeBinder;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SSTArchitectureBase.Paging;
using SST.Integration.Dto;
using Kendo.Mvc;
using Kendo.Mvc.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPWeb.Helper;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class CompensationDayOfRestRequestSignatureApiController : WorkFlowBaseController
    {
        /// <summary>
        /// The enum form goes to the workflow hub and the int form goes to API calls and headers,
        /// so both stay tied to one request type.
        /// </summary>
        const RequestType RequestTypeEnum = RequestType.CompensationRequestForADayOfRest;
        const int RequestTypeInt = (int)RequestType.CompensationRequestForADayOfRest;
        private readonly IApiWorkFlowService _apiWFService;
        /// <summary>
        /// Read with Peek so that reading does not mark the TempData entry for removal; an empty
        /// paging result comes back when nothing is stored.
        /// </summary>
        private PagingResult<CompensationRequestForADayOfRestSignatureApiModel> CompensationRequestForADayOfRestSignatureModel
        {
            get
            {
                return (PagingResult<CompensationRequestForADayOfRestSignatureApiModel>)TempData.Peek("CompensationRequestForADayOfRestSignatureApiModel") ?? new PagingResult<CompensationRequestForADayOfRestSignatureApiModel>();
            }
            set
            {
                TempData["CompensationRequestForADayOfRestSignatureApiModel"] = value;
            }
        }
        public CompensationDayOfRestRequestSignatureApiController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // The header is set on the shared service in each new controller, before any action
            // calls it.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            ViewBag.AllowanceType = CommonHelper.GetAllowanceType();
            WebApiResponse<ApiRequestTypeModel> requestTypeResponse = await _apiWFService.GetRequestType(RequestTypeInt);
            // On a missing or failed response, both comment flags default to false so the view can
            // still render, and the failure model is shown.
            if (requestTypeResponse == null || !requestTypeResponse.IsSucceded)
            {
                ViewBag.SignatureRefusedComentMandatory = false;
                ViewBag.SignatureApprovedCommentMandatory = false;
                return View(ApiResponseFailure);
            }

            ApiRequestTypeModel requestType = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory =  requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory =  requestType.SignatureApprovedCommentMandatory;
            // RequestId is only put in ViewBag when one is given, so the view can tell a direct
            // link from a plain visit.
            if (requestId != null)
                ViewBag.RequestId = requestId;

            return View();
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CompensationRequestForADayOfRest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            // User and request type are overwritten server-side, whatever the client sent, so the
            // grid only lists this user's signatures of this type.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            // The search form's date range is copied into the request-date fields that the API
            // filters on.
            searchModel.FromRequestDate = searchModel.SrchFromDate;
            searchModel.ToRequestDate = searchModel.SrchToDate;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<SSTArchitectureBase.Paging.PagingResult<CompensationRequestForADayOfRestSignatureGridModel>> response = await _apiWFService.GetCompensationDayOfRequestSignaturesByUser(searchModel);
            PagingResult<CompensationRequestForADayOfRestSignatureGridModel> CompensationRequestForADayOfRestSignatureModel = response.Response;
            // A null result becomes an empty page, so the Kendo grid gets an empty data set
            // instead of null.
            if (CompensationRequestForADayOfRestSignatureModel == null)
            {
                CompensationRequestForADayOfRestSignatureModel = new PagingResult<CompensationRequestForADayOfRestSignatureGridModel>();
            }

            return Json(ConvertPagingResultToDataSourceResult(CompensationRequestForADayOfRestSignatureModel), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Shows the UnAuthorized view unless the user holds this action's permission code.
            if (!CheckAuthorization(3383))
                return View(UnAuthorized);
            // Both ids arrive URL-encrypted; they are decrypted first and then parsed, so a
            // tampered value fails in Convert.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            long requestId = Convert.ToInt64(EncryptionManager.DecryptUrl(strRequestId));
            WebApiResponse<CompensationRequestForADayOfRestApiModel> requestResponse = await _apiWFService.GetCompensationRequestForADayOfRestDetails(requestId);
            CompensationRequestForADayOfRestApiModel requestDetails = requestResponse.Response;
            CompensationRequestForADayOfRestApiModel requestModel = requestDetails;
            // The signature is looked up among the request's own signatures; if it is absent,
            // StepNumber below falls back to 0.
            CompensationRequestForADayOfRestSignatureApiModel signature = requestModel.CompensationRequestForADayOfRestSignatures.FirstOrDefault(p => p.CompensationRequestForADayOfRestSignatureId == id);
            ViewBag.requestModel = requestModel;
            EmployeeModel employeeInfo = requestModel.EmployeeInfo;
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;
            ApiTrackModel track = requestModel.TrackCodeNavigation;
            ViewBag.TrackIsOrdered = track.IsOrdered;
            RequestTypeModel requestType = requestModel.RequestType;
            ViewBag.SignatureRefusedComentMandatory =  requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            // The model carries only the ids and step number; the request, employee and track
            // details reach the view through ViewBag.
            return View(new CompensationRequestForADayOfRestSignatureApiModel
            {
                CompensationRequestForADayOfRestSignatureId = id,
                CompensationRequestForADayOfRestId = requestId,
                StepNumber = signature?.StepNumber ?? 0
            });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<CompensationRequestForADayOfRestSignatureApiModel>))]
        public async Task<ActionResult> Save(List<CompensationRequestForADayOfRestSignatureApiModel> lstRequestSignatureModel)
        {
            bool anyException = false;
            bool anySaved = false;
            string message = string.Empty;
            foreach (CompensationRequestForADayOfRestSignatureApiModel model in lstRequestSignatureModel)
            {
                try
                {
                    // Rows with Approved == 0 are skipped, so they are neither saved nor counted
                    // as failures.
                    if (model.Approved != 0)
                    {
                        // The date, the HH:mm:ss time and the Hijri date all come from one
                        // client-time instant, so they always agree.
                        DateTime time = GetClientDateTime(DateTime.UtcNow);
                        model.SignatureDate = time;
                        model.SignatureTime = time.ToString("HH:mm:ss");
                        model.SignatureDateHijri = DateUtilities.ConvertDateToHijri(time, 0);
                        model.UserId = CurrentUser.UserCode;
                        model.Turn = 1;
                        bool status = false;
                        WebApiResponse<int> response = await _apiWFService.SaveCompensationDayOfRequestSignature(model);
                        if (response == null)
                            status = false;
                        else
                            status = response.IsSucceded;

                        // The message is replaced on every saved row, so the reply carries the
                        // last row's text. The server's message is used first, then the resource
                        // default.
                        if (response.IsSucceded)
                            message = !string.IsNullOrEmpty(response.Message) ? response.Message : ValidationMessageRes.SaveSuccess;
                        else
                            message = !string.IsNullOrEmpty(response.Message) ? response.Message : ValidationMessageRes.SaveFailed;

                        // anySaved and anyException together sort the batch into full success,
                        // partial success or full failure.
                        anySaved |= status;
                        if (!status)
                            anyException = true;
                    }
                }
                catch (Exception ex)
                {
                    // An exception fails only this row; it is logged and the loop goes on with the
                    // next model.
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Compensation Request For A Day Of Rest Signature Error", false);
                }
            }
            // Example: with three rows where one fails, the hub starts and the partial-success
            // message is returned. If all three fail, the last message is returned with success
            // false and the hub is not started.
            if (anyException && !anySaved)
            {
                return Json(new { success = false, message = message });
            }
            // This is reached when at least one row saved, or when no row failed, including a
            // batch where every row was skipped.
            StartWorkFlowHub(RequestTypeEnum);
            if (anyException)
            {
                return Json(new { success = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            }
            return Json(new { success = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail });
        }
    }
}
