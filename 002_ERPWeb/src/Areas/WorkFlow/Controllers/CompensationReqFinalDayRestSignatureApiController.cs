/*
 * Serves the screens where a signer approves or refuses final day-rest compensation requests, and
 * all data goes through the workflow API service. Index loads the comment-mandatory flags for the
 * page, and the grid action returns the current user's pending signatures in pages. The GET Save
 * action decrypts the ids in the link and fills the ViewBag and a model with the request's
 * details. The POST Save action then signs a batch of rows and reports one combined result. Every
 * service call carries the header data set up in the constructor.
 */
using BLL.Base;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using ERPWeb.Helper;
using SSTWebClients;
using System;
using SSTArchitectureBase.Classes;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class CompensationReqFinalDayRestSignatureApiController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.CompensationRequestFinalDayRest;
        private const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWFService;

        /// <summary>
        /// Backed by TempData under a fixed key. Peek reads the value without marking it for
        /// removal, so it lasts past the next request; when nothing is stored, an empty paging
        /// result is returned instead of null.
        /// </summary>
        private PagingResult<CompensationRequestFinalDayRestSignatureApiModel> CompensationRequestFinalDayRestSignature
        {
            get { return (PagingResult<CompensationRequestFinalDayRestSignatureApiModel>)(TempData.Peek("CompensationRequestFinalDayRestSignatureApiModel") ?? new PagingResult<CompensationRequestFinalDayRestSignatureApiModel>()); }
            set { TempData["CompensationRequestFinalDayRestSignatureApiModel"] = value; }
        }
        public CompensationReqFinalDayRestSignatureApiController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Set once for each controller instance, so every later call on the service carries
            // this request type in its header.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            ViewBag.AllowanceType = ERPWeb.Helper.CommonHelper.GetAllowanceType();
            var requestTypeResponse = await _apiWFService.GetRequestType(RequestTypeInt);
            // A null or failed lookup still renders the page, with both comment flags off and
            // ApiResponseFailure as the view model.
            if (requestTypeResponse is null || !requestTypeResponse.IsSucceded)
            {
                ViewBag.SignatureRefusedComentMandatory = false;
                ViewBag.SignatureApprovedCommentMandatory = false;
                return View(ApiResponseFailure);
            }
            var requestType = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            // RequestId reaches the view only when the caller supplied one.
            if (requestId.HasValue) ViewBag.RequestId = requestId;
            return View();
        }
          

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CompensationRequestFinal_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            // Always replaces any user id sent by the client, so the search only returns rows for
            // the signed-in user.
            searchModel.SrchUserId = CurrentUser.UserCode;
            // Copies the screen's Srch* date fields into the request and creation date fields that
            // the API search reads.
            searchModel.FromRequestDate = searchModel.SrchRequestFromDate;
            searchModel.ToRequestDate = searchModel.SrchRequestToDate;
            searchModel.FromCreationDate = searchModel.SrchFromDate;
            searchModel.ToCreationDate = searchModel.SrchToDate;
            // Turns the Kendo grid's page, size and sort into the API paging request, and the
            // result is turned back into a DataSourceResult below.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiWFService.GetCompensationRequestFinalDayRestSignatureByUser(searchModel);
            // This local has the same name as the TempData property and hides it inside this
            // method.
            var CompensationRequestFinalDayRestSignature = response.Response;
            // An empty result makes the grid show no rows when the API returns no data.
            if (CompensationRequestFinalDayRestSignature == null)
            {
                CompensationRequestFinalDayRestSignature = new PagingResult<CompensationRequestFinalDayRestSignatureGridModel>();
            }
            return Json(ConvertPagingResultToDataSourceResult(CompensationRequestFinalDayRestSignature), JsonRequestBehavior.AllowGet);
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted in the link and are decrypted before being converted; the
            // signature id becomes an int and the request id a long.
            var id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            var requestId = Convert.ToInt64(EncryptionManager.DecryptUrl(strRequestId));
            var requestResponse = await _apiWFService.GetCompensationRequestFinalSigWithDetails(id);
            var compensationRequestFinalSignModel = requestResponse.Response;
            var employeeInfo = compensationRequestFinalSignModel.EmployeeInfo;
            // The employee photo is loaded separately by employee code and attached to the
            // employee info before it goes to the view.
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;
            ViewBag.CompensationRequestModel = compensationRequestFinalSignModel.CompensationRequestForAdayOfRest;
            ViewBag.WorkingHourAttandance = compensationRequestFinalSignModel.WorkingHourAttandance;
            ViewBag.acTimeIn = compensationRequestFinalSignModel.AcTimeIn;
            ViewBag.acTimeOut = compensationRequestFinalSignModel.AcTimeOut;
            ViewBag.msgCompensationDependOn = compensationRequestFinalSignModel.MsgCompensationDependOn;
            // The model keeps both ids and the after-factor compensation values, so the signing
            // form can post them back with the decision.
            var model = new CompensationRequestFinalDayRestSignatureModel
            {
                CompensationRequestFinalDayRestSignatureId = id,
                CompensationRequestForADayOfRestId = requestId,
                CompensationDayAfterFactor = compensationRequestFinalSignModel.CompensationDayAfterFactor,
                CompensationBalanceAfterFactor = compensationRequestFinalSignModel.CompensationBalanceAfterFactor,
                CompensationMoneyAfterFactor = compensationRequestFinalSignModel.CompensationMoneyAfterFactor,
                CompensationOverTimeAfterFactor = compensationRequestFinalSignModel.CompensationOverTimeAfterFactor,
            };
            // Loads the same comment-mandatory flags as Index, so the signing form applies the
            // same comment rules.
            var requestTypeResponse = await _apiWFService.GetRequestType(RequestTypeInt);
            var requestType = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstCompensationRequestFinalModel", JsonDataType = typeof(List<CompensationRequestFinalDayRestSignatureApiModel>))]
        public async Task<ActionResult> Save(List<CompensationRequestFinalDayRestSignatureApiModel> lstCompensationRequestFinalModel, bool fromSaveIndex)
        {
            // anyException records whether any row failed, and message keeps only the text of the
            // last row processed.
            bool anyException = false;
            // One client time is taken for the whole batch, so every row signed in this post gets
            // the same signature date and time.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            string message = string.Empty;

            foreach (var model in lstCompensationRequestFinalModel)
            {
                model.FromSaveIndex = fromSaveIndex;
                try
                {
                    // Approved equal to 0 means no decision was picked. The method returns at once
                    // with SelectAnotherOption, and rows already saved earlier in the loop stay
                    // saved without reaching the hub call.
                    if (model.Approved != 0)
                    {                        
                        model.SignatureDate = clientDateTime;
                        // 24-hour format, for example 14:05:09.
                        model.SignatureTime = clientDateTime.ToString("HH:mm:ss");
                        model.SignatureDateHijri = clientDateTime.ConvertDateToHijri();
                        model.UserId = CurrentUser.UserCode;
                        model.Turn = 1;
                        bool status = false;
                        var response = await _apiWFService.SaveCompensationRequestFinalDayRestSignature(model);
                        status = response.IsSucceded;
                        // The service's own message is preferred, and the resource text is used
                        // only when the service sends none.
                        if (response.IsSucceded)
                            message = !string.IsNullOrEmpty(response.Message) ? response.Message : ValidationMessageRes.SaveSuccess;
                        else
                            message = !string.IsNullOrEmpty(response.Message) ? response.Message : ValidationMessageRes.SaveFailed;

                        if (!status)
                            anyException = true;
                    }
                    else
                    {
                        return Json(new
                        {
                            Result = false,
                            data = ValidationMessageRes.SelectAnotherOption
                        });
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged, the row counts as failed and the loop goes on with
                    // the next row.
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Compensation Request  Final Signature Error");
                    anyException = true;
                    message = ValidationMessageRes.SaveFailed;
                }
            }
            // Only a one-row batch reports failure; with three rows where one fails, the result is
            // Result true with the partial-success message.
            if (anyException && lstCompensationRequestFinalModel.Count == 1)
            {
                return Json(new
                {
                    Result = false,
                    data = message
                });
            }
            // Reached when the batch has more than one row or its single row succeeded, and it
            // starts the workflow hub for this request type.
            StartWorkFlowHub((RequestType)RequestTypeInt);
            if (anyException)
            {
                return Json(new
                {
                    Result = true,
                    data = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows
                });
            }

            return Json(new
            {
                Result = true,
                data = ValidationMessageRes.SaveSuccessWithSendingEmail
            });
        }
        /// <summary>
        /// Loads the day-rest request by id; an Ajax call gets a partial view and a normal call
        /// gets the full page, both with the same model.
        /// </summary>
        public async Task<ActionResult> Details(long id)
        {
            var response = await _apiWFService.GetCompensationRequestForADayOfRestDetails(id);
            var requestDetails = response.Response;            
            var CompensationRequestForADayOfRest = requestDetails;
            if (Request.IsAjaxRequest())
            {
                return PartialView(CompensationRequestForADayOfRest);
            }
            else
            {
                return View(CompensationRequestForADayOfRest);
            }
        }       
    }
}
