/*
 * Handles the approver side of change-day-off requests: an index page, a paged grid of the current
 * user's pending signatures, a form for one signature, and a post that records one or many
 * decisions. Every call goes through the injected workflow service, whose integration header is
 * set for this request type in the constructor. Grid data is fetched from the service only on page
 * one or on an explicit search, then kept in TempData so that later pages are paged from that
 * cached list.
 */
using BLL.Base;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ChangeDayoffRequestSignatureController : WorkFlowBaseController
    {
        #region Global

        private readonly IApiWorkFlowService _apiWFService;

        /// <summary>
        /// The enum form is passed to the workflow hub, and the int form is passed to the API
        /// calls.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.ChangeDayOffRequest;
        private const int RequestTypeInt = (int)RequestType.ChangeDayOffRequest;

        private List<ChangeDayoffRequestModel> ChangeDayOffRequestSignaturesList
        {
            get
            {
                // Peek reads the entry without marking it for removal, so it survives into the
                // next request; when the entry is absent, a new empty list is returned.
                return (List<ChangeDayoffRequestModel>)(TempData.Peek("ChangeDayOffRequestSignaturesList") ?? new List<ChangeDayoffRequestModel>());
            }
            set
            {
                TempData["ChangeDayOffRequestSignaturesList"] = value;
            }
        }

        #endregion



        public ChangeDayoffRequestSignatureController(
            IApiWorkFlowService apiWorkFlowService)
        {
            _apiWFService = apiWorkFlowService;
            // The header is set once per controller instance and is carried by every later service
            // call made through this instance.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }


        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            // The request type is loaded before the authorization check, so its comment-mandatory
            // flags reach the view even on the unauthorized path.
            var requestTypeResponse = await _apiWFService.GetRequestType(RequestTypeInt);
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);

            var requestType = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;

            if (!CheckAuthorization((int)SecurityPrivilegeIDs.ChangeDayOffRequestSignature_Search))
                return View(UnAuthorized);

            // Set only when a request id is supplied, for example by a link that points at one
            // request.
            if (requestId.HasValue) ViewBag.RequestId = requestId;

            return View();
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ChangeDayoffRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            // For example, page 1, or any page with isSearch true, refetches from the service;
            // page 3 with isSearch null reuses the list cached by the earlier fetch.
            if (request.Page == 1 || (isSearch ?? false))
            {
                // Overwrites any user id sent by the client, so the search always runs for the
                // signed-in user.
                searchModel.SrchUserId = CurrentUser.UserCode;
                var changeDayOffRequestResponse = await _apiWFService.GetChangeDayOffRequestSignaturesByUser(searchModel);
                var response = changeDayOffRequestResponse.Response;
                TempData["ChangeDayoffRequestSignatures"] = response;
            }

            // Peek keeps the cached list for the next paging request.
            var changeDayoffRequestSignatures = TempData.Peek("ChangeDayoffRequestSignatures") as List<ChangeDayoffRequestSignatureGridModel>;
            return Json(changeDayoffRequestSignatures.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }


        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // The ids arrive encrypted in the URL; a decrypted value that is not numeric makes
            // Convert throw.
            int id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            long requestId = Convert.ToInt64(EncryptionManager.DecryptUrl(strRequestId));

            ChangeDayoffRequestSignatureModel model = new ChangeDayoffRequestSignatureModel()
            {
                ChangeDayoffRequestSignatureId = id,
                ChangeDayoffRequestId = requestId
            };

            var requestResponse = await _apiWFService.GetChangeDayoffRequest(requestId);
            var changeDayoffRequest = requestResponse.Response;

            var signatureResponse = await _apiWFService.GetChangeDayOffRequestSignaturesById(id);
            var sig = signatureResponse.Response;

            ViewBag.changeDayoffRequest = changeDayoffRequest;

            // Employee details and image come from the request's employee, not the signing user,
            // and are shown alongside the form.
            var empResponse = await _apiWFService.GetEmployeeInfo(changeDayoffRequest.EmployeeId);
            var employeeInfo = empResponse.Response;

            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;

            var signature = changeDayoffRequest.ChangeDayoffRequestSignatureCodeNavigation.FirstOrDefault(p => p.ChangeDayoffRequestSignatureId == id);
            model.StepNumber = signature?.StepNumber ?? 0;

            // Tells the view whether the track's signing steps are ordered.
            ViewBag.TrackIsOrdered = changeDayoffRequest.WF_Track.IsOrdered;

            var requestTypeResponse = await _apiWFService.GetRequestType(RequestTypeInt);
            var requestType = requestTypeResponse.Response;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;

            return View(new ChangeDayoffRequestSignatureModel
            {
                ChangeDayoffRequestSignatureId = id,
                ChangeDayoffRequestId = requestId,
                StepNumber = sig.StepNumber
            });
        }


        /// <summary>
        /// The JSON body is deserialized into the list parameter before the action runs.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ChangeDayoffRequestSignatureModel>))]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(List<ChangeDayoffRequestSignatureModel> lstRequestSignatureModel)
        {
            bool anyException = false;
            var message = string.Empty;
            bool status = false;

            //validation          
            if (
                lstRequestSignatureModel.Any(p => p.Approved == 0)
                )
            {
                return Json(new
                {
                    success = false,
                    msg = ValidationMessageRes.SelectAnotherOption
                });
            }

            // An empty list skips this loop and falls through to a success reply.
            foreach (var requestSignatureModel in lstRequestSignatureModel)
            {
                try
                {
                    // The timestamp is taken per row in client-local time and stored as a date, an
                    // HH:mm:ss string and a Hijri date.
                    var now = GetClientDateTime(DateTime.UtcNow);
                    requestSignatureModel.SignatureDate = now;
                    requestSignatureModel.SignatureTime = now.ToString("HH:mm:ss");
                    requestSignatureModel.SignatureDateHijri = DateUtilities.ConvertDateToHijri(now);
                    requestSignatureModel.Turn = 1;
                    requestSignatureModel.UserId = CurrentUser.UserCode;

                    var response = await _apiWFService.SaveChangeDayOffRequestSignature(requestSignatureModel);
                    // Status and message are overwritten on each row, so only the last row's
                    // result survives the loop.
                    status = response.IsSucceded;
                    message = response.Message;

                    // A reported failure and a thrown exception both set the same flag; the loop
                    // continues with the remaining rows.
                    if (!status)
                        anyException = true;
                }
                catch (Exception ex)
                {
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Change Day off Request Signature Error");
                }
            }

            // Only a single-row batch reports failure, using the service message or a generic one
            // when it is empty.
            if (anyException && lstRequestSignatureModel.Count() == 1)
                return Json(new { success = false, msg = String.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message });


            // Reached by any batch of two or more rows, even when every row failed.
            StartWorkFlowHub(RequestTypeEnum);

            // For multi-row batches, success is true but the message warns that some rows had
            // errors.
            if (anyException)
                return Json(new { success = true, msg = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });

            return Json(new { success = true, msg = ValidationMessageRes.SaveSuccessWithSendingEmail });
        }
    }
}
