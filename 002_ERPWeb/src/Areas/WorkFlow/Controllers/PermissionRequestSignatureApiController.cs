/*
 * Lets users review and sign workflow permission requests, with all data fetched and saved through
 * an API workflow service. The constructor stamps the service's integration header with the
 * permission request type before any action runs. Index reads the request type's comment-mandatory
 * settings for the page. PermissionRequest_Read pages the signed-in user's signatures for a Kendo
 * grid. The GET Save loads one signature's request details from encrypted ids, and the POST Save
 * submits a batch of replies and reports whether all, some or none were stored.
 */
namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;
    using BLL.Base;
    using BLL.WorkFlow;
    using ERPWeb.Helper;
    using Kendo.Mvc.Extensions;
    using Kendo.Mvc.UI;
    using global::Models.Base;
    using global::Models.Base.Resources;
    using global::Models.WorkFlow;
    using global::Models.WorkFlow.ApiDto;
    using global::Models.Personal;
    using System.Threading.Tasks;
    using SST.Integration.Dto;
    using SSTArchitectureBase.Paging;

    public class PermissionRequestSignatureApiController : WorkFlowBaseController
    {
        #region Constructor

        private readonly IApiWorkFlowService _apiWFService;

        public PermissionRequestSignatureApiController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // Runs once per controller instance, so the header on the shared integration manager
            // is set before any action calls the service.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData((int)RequestTypeEnum);
        }

        #endregion Constructor

        #region Property

        /// <summary>
        /// Both constants hold the same enum value; the int form is what the service methods take
        /// as the request type.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.PermissionRequest;
        private const int RequestTypeInt = (int)RequestType.PermissionRequest;

        #endregion Property

        #region Index

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            WebApiResponse<ApiRequestTypeModel> response = await _apiWFService.GetRequestType(RequestTypeInt);
            // Only a missing response is handled here: the view is rendered with
            // ApiResponseFailure as its model, and no ViewBag flags are set.
            if (response == null)
            {
                return View(ApiResponseFailure);
            }

            var requestType = response.Response;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;
            // RequestId reaches the view only when the caller supplied one.
            if (requestId != null)
            {
                ViewBag.RequestId = requestId;
            }

            return View();
        }

        #endregion Index

        #region Kendo Requests

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> PermissionRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            // The user filter is overwritten with the signed-in user's code, so whatever the
            // client sent for it is ignored.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            WebApiResponse<PagingResult<PermissionRequestSignatureGridModel>> response = await _apiWFService.GetPermissionRequestSignaturesByUser(searchModel);
            // A response with no payload becomes an empty paging result, so the grid receives an
            // empty data set.
            PagingResult<PermissionRequestSignatureGridModel> result = response.Response ?? new PagingResult<PermissionRequestSignatureGridModel>();
            var kendPaging = ConvertPagingResultToDataSourceResult(result);
            return Json(kendPaging, JsonRequestBehavior.AllowGet);
        }

        #endregion Kendo Requests

        #region View

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted in the URL; the signature id is read as an int and the
            // request id as a long.
            var id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            var requestId = Convert.ToInt64(EncryptionManager.DecryptUrl(strRequestId));
            WebApiResponse<PermissionCustomDetailDto> response = await _apiWFService.GetPermissionRequestForSaveDetails(requestId);
            PermissionCustomDetailDto result = response.Response;
            var permissionRequest = result.PermissionRequestNavigation;
            // Picks the signature whose id matches the decrypted id; its StepNumber goes into the
            // returned model.
            var sig = permissionRequest.PermissionRequestSignatures.Where(p => p.PermissionRequestSignatureId == id).FirstOrDefault();
            ViewBag.permissionRequestDetails = permissionRequest;
            ViewBag.TimeAttendance = result.TimeAttendance;
            // The configured mission code decides whether year and period are shown. When the
            // permission code equals it, Period is turned into a month name by matching
            // LookupCode.
            int missionNo = Convert.ToInt32(CommonHelper.GetConfigParameter("WFPermissionMissionNo").ConfigValue);
            ViewBag.TimePermissionCode = permissionRequest.TimePermissionCode;
            if (permissionRequest.TimePermissionCode == missionNo)
            {
                ViewBag.TimePermissionCode = permissionRequest.TimePermissionCode;
                ViewBag.PYear = permissionRequest.PYear;
                ViewBag.Period = CommonHelper.GetMonths().Where(p => p.LookupCode == permissionRequest.Period).Select(p => p.LookupName).FirstOrDefault();
            }

            ViewBag.TrackIsOrdered = permissionRequest.TrackCodeNavigation.IsOrdered;
            var employeeInfo = result.EmployeeInfo;
            // The employee image is loaded by employee code and attached to the info object before
            // it goes to the view.
            employeeInfo.UserImage = await GetEmployeeImage(employeeInfo.EmployeeCode);
            ViewBag.EmployeeModel = employeeInfo;
            ViewBag.ShiftType = result.ShiftType;
            ViewBag.PermissionCountPerMonth = result.PermissionCountPerMonth;
            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = result.SignatureApprovedCommentMandatory;
            return View(new ApiPermissionRequestSignatureModel()
            {
                PermissionRequestSignatureId = id,
                PermissionRequestId = requestId,
                StepNumber = sig.StepNumber
            });
        }
        #endregion View


        #region Save
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiPermissionRequestSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiPermissionRequestSignatureModel> lstRequestSignatureModel)
        {
            bool anyException = false;
            bool anySaved = false;
            string message = string.Empty;
            // Computed once, so every row in the batch gets the same signature date, time and
            // Hijri date.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            bool status = false;
            // If any row still has no reply, the whole batch is rejected before anything is sent,
            // and the user is asked to choose another option.
            if (lstRequestSignatureModel.Any(p => p.Approved == (int)RequestSignatureReply.None))
            {
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.SelectAnotherOption));
            }
            #region Save Action

            foreach (var requestSignatureModel in lstRequestSignatureModel)
            {
                try
                {
                    if (requestSignatureModel.Approved != (int)RequestSignatureReply.None)
                    {
                        requestSignatureModel.SignatureDate = clientDateTime;
                        requestSignatureModel.SignatureTime = clientDateTime.ToString("HH:mm:ss");
                        requestSignatureModel.SignatureDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime, (int)DateFormatOutput.String);
                        requestSignatureModel.Turn = 1;
                        // The signer is always the signed-in user, not a value from the posted
                        // rows.
                        requestSignatureModel.UserId = CurrentUser.UserCode;
                        WebApiResponse<int> response = await _apiWFService.SavePermissionRequestSignature(requestSignatureModel);
                        status = response.IsSucceded;
                        // anySaved records whether at least one row succeeded. message keeps only
                        // the most recent service message, so a later row overwrites an earlier
                        // one.
                        anySaved |= status;
                        message = response.Message;
                        if (!status)
                            anyException = true;
                    }
                }
                catch (Exception ex)
                {
                    anyException = true;
                    // A thrown error is logged and counted as a failed row; the loop continues
                    // with the remaining rows.
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Permission Request Signature Error", false);
                }
            }
            #endregion Save Action

            // Failure is returned only when errors occurred and nothing was saved. For three rows
            // with one failing, the result is true with the partial-error message. With all three
            // failing, it is false with the last service message, or SaveFailed if that message is
            // empty. An empty list has no errors, so it takes the success branch.
            if (anyException && !anySaved)
            {
                return Json(new Tuple<bool, string>(false, string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message));
            }
            else
            {
                // The workflow hub is started whenever the batch is not a total failure, including
                // when only some rows were saved.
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
        #endregion Save
    }
}
