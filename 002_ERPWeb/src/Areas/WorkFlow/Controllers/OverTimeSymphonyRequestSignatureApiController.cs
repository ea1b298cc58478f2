/*
 * Drives the overtime signature screens: it lists the current user's pending overtime requests in
 * a Kendo grid, shows one request's details and signing form, saves a batch of signatures and
 * streams files attached to a request. Every action delegates data access to the injected workflow
 * API service and reads the `Response` payload of each reply. The index page and the signing form
 * take their "comment mandatory" flags from the service, and signing needs the encrypted ids that
 * the grid rows carry. A batch save that stores at least one row also notifies the workflow hub.
 */
namespace ERPWeb.Areas.WorkFlow.Controllers {
    using BLL.Base;
    using Kendo.Mvc.Extensions;
    using Kendo.Mvc.UI;
    using global::Models.Base;
    using global::Models.Base.Resources;
    using global::Models.Personal;
    using global::Models.WorkFlow;
    using global::Models.WorkFlow.ApiDto;
    using SST.Integration.Dto;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;
    using System.Web;
    using System.Web.Mvc;

    using static ERPWeb.Helper.CommonHelper;
    using static ERPWeb.Helper.DateUtilities;

    public class OverTimeSymphonyRequestSignatureApiController : WorkFlowBaseController
    {
        #region Fields

        /// <summary>
        /// Fixes which workflow request type this controller serves; the integer form is what the
        /// service lookups expect.
        /// </summary>
        private const RequestType RequestTypeEnum = RequestType.OverTimeSymphoneyRequest;
        private const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWfService;

        #endregion

        #region Ctor

        public OverTimeSymphonyRequestSignatureApiController(IApiWorkFlowService apiWfService)
        {
            _apiWfService = apiWfService;
        }

        #endregion

        #region Actions

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            // The request-type settings decide whether the view must demand a comment on refusal
            // or on approval.
            var requestTypeResponse = await _apiWfService.GetRequestType(RequestTypeInt);
            var requestType = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.RequestEmployeeTypes = GetEmployeeOverTimeRequestType();

            // `RequestId` is set only when one is supplied, so the view can tell a plain grid from
            // one opened for a given request.
            if (requestId.HasValue)
            {
                ViewBag.RequestId = requestId;
            }

            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> OverTimeRequest_Read([DataSourceRequest]DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            var result = new List<OverTimeSymphonyRequestSignatureGridModel>();

            // The service is queried only for the first page or an explicit search, stamped with
            // the current user and the grid's paging. For any other page without a search, the
            // empty list stays in place and the grid gets no rows.
            if (request.Page == 1 || isSearch == true)
            {
                searchModel.SrchUserId = CurrentUser.UserCode;
                searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
                var response = await _apiWfService.GetOverTimeSymphonyRequestSignaturesByUser(searchModel);
                result = response.Response;
            }

            // Guards against a reply with no payload, so `ToDataSourceResult` always gets a list.
            if (result == null)
                result = new List<OverTimeSymphonyRequestSignatureGridModel>();

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId, string strRequestId)
        {
            // Both ids arrive encrypted for use in URLs. `Convert.ToInt32` throws if the decrypted
            // text is not numeric.
            var id = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            var requestId = Convert.ToInt32(EncryptionManager.DecryptUrl(strRequestId));

            var response = await _apiWfService.GetForSaveOverTimeSymphonySignature(id, requestId);

            var result = response.Response;

            var employeeModel = result.Employee;

            // Only employee-type overtime requests load the employee and their image for the view;
            // other types leave `EmployeeModel` unset.
            if (result.OverTimeRequest.RequestTypeCode == (int)OverTimeSymphoneyType.Employee)
            {
                employeeModel.UserImage = await GetEmployeeImage(result.EmployeeId.GetValueOrDefault());
                ViewBag.EmployeeModel = employeeModel;
            }

            ViewBag.OverTimeRequest = result.OverTimeRequest;
            ViewBag.SignatureRefusedComentMandatory = result.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = result.SignatureApprovedComentMandatory;

            // The partial view's model carries the plain ids back, so the posted signature refers
            // to the same signature row and request.
            return PartialView(new OverTimeSymphonyRequestSignatureModel()
            {
                OverTimeRequestSignatureId = id,
                OverTimeRequestId = requestId,
                RequestFileName = result.RequestFileName,
                EmployeeCode = result.OverTimeRequest.EmployeeId.GetValueOrDefault()
            });

        }

        public async Task<ActionResult> Details(int requestId)
        {
            var overTimeRequestResponse = await _apiWfService.GetDetailsOverTimeSymphonyRequestSignature(requestId);
            var overTimeRequest = overTimeRequestResponse.Response;
            var overTimeEmpRequests = overTimeRequest.OverTimeEmpRequests;


            ViewBag.RequestEmployeeTypes = GetEmployeeOverTimeRequestType();
            ViewBag.GenderType = GetGender();
            ViewBag.Positions = overTimeRequest.PositionList;
            ViewBag.SectionNameRequest = overTimeRequest.SectionNameRequest;
            ViewBag.Budget = overTimeRequest.Budget;
            ViewBag.Actual = overTimeRequest.Actual;
            // Ajax calls get a partial for embedding in a window or tab; direct navigation gets
            // the full view.
            return Request.IsAjaxRequest() ? PartialView(overTimeEmpRequests) : View(overTimeEmpRequests);
        }

        /// <summary>
        /// `JsonFilter` deserializes the posted JSON body into the list of signatures, so the grid
        /// can sign many rows in one call.
        /// </summary>
        [HttpPost, SSTAuthorizationActionFilterBefore, JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<OverTimeSymphonyRequestSignatureModel>))]
        public async Task<ActionResult> Save(List<OverTimeSymphonyRequestSignatureModel> lstRequestSignatureModel)
        {
            var anyException = false;
            var anySaved = false;
            var status = false;
            var message = string.Empty;

            foreach (var requestSignatureModel in lstRequestSignatureModel)
            {
                try
                {
                    // Rows with `Approved` equal to 0 are skipped and count as neither saved nor
                    // failed.
                    if (requestSignatureModel.Approved != 0)
                    {
                        // Date, time text and Hijri date all come from one client-time value, so
                        // the three stamps always agree.
                        var serverDateTime = GetClientDateTime(DateTime.UtcNow);
                        requestSignatureModel.SignatureDate = serverDateTime;
                        requestSignatureModel.SignatureTime = serverDateTime.ToString("HH:mm:ss");
                        requestSignatureModel.SignatureDateHijri = ConvertDateToHijri(serverDateTime);
                        requestSignatureModel.Turn = 1;
                        requestSignatureModel.UserId = CurrentUser.UserCode;

                        var response = await _apiWfService.SaveOverTimeSymphonyRequestSignature(requestSignatureModel);
                        var result = response.Response;

                        // Each row's outcome is folded into the flags; one failure does not stop
                        // the remaining rows.
                        status = response.IsSucceded;
                        anySaved |= status;
                        message = response.Message;

                        if (status)
                            message = String.IsNullOrEmpty(response.Message) ? ValidationMessageRes.SaveSuccessWithSendingEmail : response.Message;

                        else
                        {
                            anyException = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    anyException = true;
                    LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Overtime Request Signature Error");
                }
            }
            // Outcome table: any failure with no success returns failure. For example, 3 rows with
            // 1 saved and 2 failed give success with the "errors in some rows" message. If every
            // row was skipped, no flag is set, so a plain success is returned and the hub is still
            // notified.
            if (anyException && !anySaved)
                return Json(new { status = false, message = ValidationMessageRes.SaveFailed });
            // The hub is notified before the partial-success branch returns, so other clients
            // refresh whenever anything was saved.
            StartWorkFlowHub(RequestType.OverTimeSymphoneyRequest);
            if (anyException)
                return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows });
            return Json(new { status = true, message = ValidationMessageRes.SaveSuccessWithSendingEmail });
        }

        public ActionResult ShowRequstFile(int code, string filePath)
        {
            try
            {
                // Files live in a folder named after the request code padded to seven digits, e.g.
                // 42 becomes "0000042".
                var uploadPath = Path.Combine(Server.MapPath(SelectedBranch.WorkFlowFolder + "/OverTimeSymphonyRequest/"), $"{code:0000000}");
                // The trailing separator stops a sibling folder that shares the prefix, such as
                // "0000042x", from passing the prefix check below.
                var basePath = Path.GetFullPath(uploadPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                var getFileUrl = Path.GetFullPath(Path.Combine(uploadPath, filePath));
                // `GetFullPath` resolves "..", so a `filePath` that points outside the request's
                // folder yields empty content instead of a file.
                if (!getFileUrl.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                    return Content(string.Empty);
                // `inline` asks the browser to display the file instead of downloading it, and the
                // MIME type is taken from the file's extension.
                Response.AppendHeader("content-disposition", "inline; filename=" + filePath);
                return new FileContentResult(System.IO.File.ReadAllBytes(getFileUrl), MimeMapping.GetMimeMapping(filePath));
            }
            catch (Exception ex)
            {
                // A missing file or any other read error is logged, and the caller gets empty
                // content, the same as for a rejected path.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception,
                    "Show Requst OverTime File Error");
            }

            return Content(string.Empty);
        }
        #endregion

    }
}
