/*
 * Serves the signature screen for new-hire workflow requests. Index loads the request type's
 * comment-mandatory flags into the ViewBag, and NewHireRequest_Read fills a Kendo grid with the
 * signed-in user's signatures, paged through the workflow API service. The two Save actions first
 * show a signature form, then post a batch of signatures. The two Show actions stream stored
 * images or documents from the selected branch's workflow folder. Every service call carries the
 * integration header that the constructor sets for the new-hire request type.
 */
using BLL.Base;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using SSTArchitectureBase.Paging;
using ERPWeb.Areas.WorkFlow;
using ERPWeb.Helper;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class NewHireRequestSignatureApiController : WorkFlowBaseController
    {
        private readonly IApiWorkFlowService _apiWorkFlowService;
        private const RequestType RequestTypeEnum = RequestType.NewHireRequest;
        /// <summary>
        /// Integer form of the request type, sent to the API and used to build the three-digit
        /// folder name.
        /// </summary>
        private const int RequestTypeInt = (int)RequestType.NewHireRequest;

        public NewHireRequestSignatureApiController(IApiWorkFlowService appWfService)
        {
            _apiWorkFlowService = appWfService;
            // Sets the header on the injected service's integration manager once per controller
            // instance, before any action calls the service.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index(int? requestId)
        {
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            // A null response shows the failure view and sets no ViewBag flags.
            if (requestTypeResponse == null)
                return View(ApiResponseFailure);
            var requestType = requestTypeResponse.Response;

            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;
            // RequestId goes into the ViewBag only when the caller passes one, so the view can
            // tell a direct link to one request from a plain visit.
            if(requestId != null)
                ViewBag.RequestId = requestId;
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> NewHireRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel, bool? isSearch)
        {
            // The user and request type are set on the server and overwrite any posted values, so
            // the grid always lists the signed-in user's new-hire signatures.
            searchModel.SrchUserId = CurrentUser.UserCode;
            searchModel.SrchRequestType = RequestTypeInt;
            // Turns Kendo's page, size and sort settings into the paging request the API expects.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWorkFlowService.GetNewHireRequestSignaturesByUser(searchModel);
            PagingResult<ApiNewHireRequestModel> newHireRequestSignatures = response.Response;
            // A null result becomes an empty page, so the grid gets an empty data set instead of
            // null.
            if (newHireRequestSignatures == null) newHireRequestSignatures = new PagingResult<ApiNewHireRequestModel>();
            return Json(ConvertPagingResultToDataSourceResult<ApiNewHireRequestModel>(newHireRequestSignatures), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            // The form starts with only the two codes; the step number and the comment flags come
            // from the API lookup below.
            ApiNewHireRequestSignatureModel model = new ApiNewHireRequestSignatureModel()
            { NewHireRequestSignatureCode = id, NewHireRequestCode = requestId };
            var requestResponse = await _apiWorkFlowService.GetNewHireRequestForSaveSignature(requestId, id);
            var response = requestResponse.Response;
            model.StepNumber = response.StepNumber;
            ViewBag.TrackIsOrdered = response.TrackIsOrdered;
            ViewBag.SignatureRefusedComentMandatory = response.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentmandatory = response.SignatureApprovedCommentMandatory;
            // Ajax calls get the partial view, for example inside a popup; other calls get the
            // full page.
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
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<ApiNewHireRequestSignatureModel>))]
        public async Task<ActionResult> Save(List<ApiNewHireRequestSignatureModel> lstRequestSignatureModel)
        {
            // anyException is set by a row that fails or throws, and anySaved by any row that
            // succeeds; together they choose one of three replies.
            bool anyException = false;
            bool anySaved = false;
            // Every row must have an approval option selected.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.SelectAnotherOption));

            bool status = false;
            string message = string.Empty;
            foreach (ApiNewHireRequestSignatureModel model in lstRequestSignatureModel)
            {
                try
                {
                    // Every row converts UtcNow to client time once, so its date, "HH:mm:ss" time
                    // string and Hijri date all describe the same instant, e.g. 14:05:09 gives
                    // "14:05:09".
                    DateTime dateTime = GetClientDateTime(DateTime.UtcNow);
                    model.SignatureDate = dateTime;
                    model.SignatureTime = dateTime.ToString("HH:mm:ss");
                    model.SignatureDateHijri = Helper.DateUtilities.ConvertDateToHijri(dateTime);
                    model.UserCode = CurrentUser.UserCode;
                    model.Turn = 1;

                    var response = await _apiWorkFlowService.SaveNewHireRequestSignature(model);
                    int userId = response.Response;
                    status = response.IsSucceded;
                    anySaved |= status;
                    if (!status)
                    {
                        // Only the last failed row's API message is kept, and it is shown only
                        // when every row failed.
                        message = response.Message;
                    }
                    if (!status) anyException = true;
                }
                catch (Exception ex)
                {
                    // A thrown row is logged and the loop goes on, so one bad row does not stop
                    // the rest of the batch.
                    anyException = true;
                    BLL.Base.LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save New Hire Signature Error");
                }
            }
            // because we pass a list we need to return the response with the message.
            if (anyException && !anySaved)
                return Json(new Tuple<bool, string>(false, string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message));

            // start the hub here sending the code of RequestType
            StartWorkFlowHub(RequestType.NewHireRequest);

            // Example: three rows where the first fails, the second throws and the third saves
            // give anyException and anySaved both true, so the hub is notified and the
            // partial-success message is returned.
            if (anyException)
            {
                return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows));
            }
            return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithSendingEmail));
        }

        // This function is used to get the employee image.
        public ActionResult ShowEmployeeImage(int code, string filePath)
        {
            try
            {
                // ex. filepath = WorkFlowFolder/{RequestType:000}/{code:0000000}/EmployeeImage/image.jpg
                var dirSer = System.IO.Path.Combine(Server.MapPath(string.Format("{0}/{1:000}/{2}",
                    CommonHelper.SelectedBranch.WorkFlowFolder, (int)RequestType.NewHireRequest, code.ToString("0000000"))), "EmployeeImage");
                // Path.Combine returns filePath unchanged when it is rooted, and ".." parts are
                // resolved only later, so the containment check below is what keeps the read
                // inside dirSer.
                var fullPath = System.IO.Path.Combine(dirSer, filePath);
                if (!IsInsideFolder(dirSer, fullPath))
                    return Content(string.Empty);
                // Inline disposition lets the browser show the file instead of downloading it.
                Response.AppendHeader("content-disposition", "inline; filename=" + filePath);
                // The MIME type comes from the file name's extension.
                return new FileContentResult(System.IO.File.ReadAllBytes(fullPath), System.Web.MimeMapping.GetMimeMapping(filePath));
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Show Employee Image New Hire File Error");
                return Content(string.Empty);
            }
        }

        public ActionResult ShowDocumentsTypeFile(string filePath, int code, int documentsTypeCode)
        {
            try
            {
                var ext = System.IO.Path.GetExtension(filePath);
                string root = System.IO.Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.WorkFlowFolder 
                    + @"/" + ((int)RequestType.NewHireRequest).ToString("000")), code.ToString("0000000"));
                // A positive documentsTypeCode prefixes the stored name, e.g. code 5 with
                // "passport.pdf" gives "5_passport.pdf"; zero or less keeps the name as given.
                filePath = documentsTypeCode > 0 ? documentsTypeCode.ToString() + "_" + System.IO.Path.GetFileNameWithoutExtension(filePath) + ext : filePath;
                var fullPath = System.IO.Path.Combine(root, filePath);
                // Same containment check as for employee images: a path that resolves outside the
                // request's folder returns empty content.
                if (!IsInsideFolder(root, fullPath))
                    return Content(string.Empty);
                Response.AppendHeader("content-disposition", "inline; filename=" + filePath);
                return new FileContentResult(System.IO.File.ReadAllBytes(fullPath),
                    System.Web.MimeMapping.GetMimeMapping(filePath));
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file, is logged and returns empty content instead
                // of an error page.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Show Employee Document New Hire File Error");
                return Content(string.Empty);
            }
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            // Trims any trailing separators and then adds exactly one, so a sibling such as
            // "EmployeeImage2" cannot match the prefix "EmployeeImage", and the folder itself does
            // not count as inside.
            var basePath = System.IO.Path.GetFullPath(folder)
                .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)
                + System.IO.Path.DirectorySeparatorChar;
            // Ordinal, case-insensitive comparison of the fully resolved paths, in line with
            // Windows file-name rules.
            return System.IO.Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
    }
}
