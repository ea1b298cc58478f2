/*
 * Lets the current user sign new-employee workflow requests. It lists their pending signatures for
 * a Kendo grid, renders the signing form for one signature, saves a batch of decisions through the
 * workflow API, and serves files attached to a request. Every API call goes through
 * _apiWorkFlowService, whose integration header is stamped with the new-employee request type in
 * the constructor. The request type's flags decide whether an approval or refusal comment is
 * mandatory in the views. After a batch save with at least one stored row, the workflow hub is
 * started.
 */
using BLL.Base;
using ERPWeb.Helper;
using Kendo.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using SST.Integration.Dto;
using SSTArchitectureBase.Classes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;
    public class NewEmployeesRequestSignatureController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.C100201_NewEmployee;
        private const int RequestTypeInt = (int)RequestType.C100201_NewEmployee;
        private readonly IApiWorkFlowService _apiWorkFlowService;

        /// <summary>
        /// Backed by TempData. Peek reads without marking the entry for removal, so the list
        /// outlives the next request; when nothing is stored the getter returns an empty list
        /// rather than null.
        /// </summary>
        private List<Models.WorkFlow.NewEmployeesRequestSignatureGridModel> NewEmployeesRequestSignaturesList
        {
            get => (List<Models.WorkFlow.NewEmployeesRequestSignatureGridModel>)TempData.Peek("NewEmployeesRequestSignaturesList") ?? new List<Models.WorkFlow.NewEmployeesRequestSignatureGridModel>();
            set => TempData["NewEmployeesRequestSignaturesList"] = value;
        }

        public NewEmployeesRequestSignatureController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWorkFlowService = apiWorkFlowService;
            // The header is set once per controller instance, before any action runs, so every API
            // call below carries the new-employee request type.
            _apiWorkFlowService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            // When the API returns no wrapper, the view gets ApiResponseFailure as its model and
            // the comment flags are not set.
            if (requestTypeResponse == null) {
                return View(ApiResponseFailure);
            }
            var requestType = requestTypeResponse.Response;
            ViewBag.SignatureApprovedComentMandatory = requestType.SignatureApprovedCommentMandatory;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> NewEmployeesRequestSignature_Read([DataSourceRequest] DataSourceRequest request, Models.WorkFlow.RequestSearch searchModel, bool? isSearch)
        {
            // The user id is always overwritten with the signed-in user, so the search only covers
            // that user's signatures, whatever the client sent.
            searchModel.SrchUserId = CurrentUser.UserCode;
            // Kendo paging and sorting are translated so the API can page on its side;
            // ToDataSourceResult then applies the same request to the returned list in memory.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var newemployeeSigResponse = await _apiWorkFlowService.GetNewEmployeesRequestSignaturesByUser(searchModel);
            NewEmployeesRequestSignaturesList = newemployeeSigResponse.Response;
            TempData["NewEmployeesRequestSignatures"] = NewEmployeesRequestSignaturesList;
            var requestSignatures = TempData.Peek("NewEmployeesRequestSignatures") as List<NewEmployeesRequestSignatureGridModel>;
            return Json(requestSignatures.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id, int requestId)
        {
            // The model starts with only the two codes from the route; the step number is copied
            // in below from the stored signature.
            NewEmployeesRequestSignatureModel model = new NewEmployeesRequestSignatureModel() { NewEmployeesRequestSignatureCode = id, NewEmployeesRequestCode = requestId };
            var requestResponse = await _apiWorkFlowService.GetNewEmployeesRequestDetails(requestId);
            NewEmployeesRequestModel request = requestResponse.Response;
            ViewBag.RequestModel = request;
            var sigResponse = await _apiWorkFlowService.GetNewEmployeesRequestsSignaturesById(id);
            NewEmployeesRequestSignatureModel sig = sigResponse.Response;
            model.StepNumber = sig.StepNumber;
            ApiTrackModel track = request.TrackCodeNavigation;
            // Whether the track is ordered is passed to the view along with the two
            // comment-mandatory flags.
            ViewBag.TrackIsOrdered = track.IsOrdered;
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            var requestType = requestTypeResponse.Response;
            ViewBag.SignatureRefusedComentMandatory = requestType.SignatureRefusedComentMandatory;
            ViewBag.SignatureApprovedCommentMandatory = requestType.SignatureApprovedCommentMandatory;
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        [JsonFilter(Param = "lstRequestSignatureModel", JsonDataType = typeof(List<NewEmployeesRequestSignatureModel>))]
        public async Task<ActionResult> Save(List<NewEmployeesRequestSignatureModel> lstRequestSignatureModel)
        {
            bool anyException = false;
            bool anySaved = false;
            string message = string.Empty;
            var requestTypeResponse = await _apiWorkFlowService.GetRequestType(RequestTypeInt);
            var requestTypes = requestTypeResponse.Response;
            var status = false;
            // Checked before the loop: a single row with Approved equal to 0 rejects the whole
            // batch, and nothing is saved.
            if (lstRequestSignatureModel.Any(p => p.Approved == 0))
                return Json(new Tuple<bool, string>(false, ValidationMessageRes.SelectAnotherOption));
            foreach (NewEmployeesRequestSignatureModel model in lstRequestSignatureModel)
            {
                try
                {
                    // Each row is stamped with the client-local time of its own save. The time
                    // string and the Hijri date are derived from that same instant.
                    var currentSignatureDate = GetClientDateTime(DateTime.UtcNow);
                    model.SignatureDate = currentSignatureDate;
                    model.SignatureTime = currentSignatureDate.ToString("HH:mm:ss");
                    model.SignatureDateHijri = currentSignatureDate.ConvertDateToHijri();
                    model.UserCode = CurrentUser.UserCode;
                    model.Turn = 1;
                    model.SetFactorBeforeSaveSig(currentSignatureDate, currentSignatureDate.ConvertDateToHijri(), CurrentUser.UserCode, RequestTypeInt);
                    var response = await _apiWorkFlowService.SaveNewEmployeesRequestSignature(model);
                    // A failed response counts the same as an exception. anySaved is OR-ed, so one
                    // success anywhere marks the batch as partly saved.
                    status = response.IsSucceded;
                    anySaved |= status;
                    if (!status)
                        anyException = true;
                }
                catch (Exception ex)
                {
                    anyException = true;
                    BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.General, "Save New Employees Request Signature Error");
                }
            }
            // Example: three rows, two fail and one saves, so anyException and anySaved are both
            // true and the partial-success message is returned. If all three fail, the result is
            // false with SaveFailed.
            if (anyException && !anySaved)
                return Json(new Tuple<bool, string>(false, string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message));
            // Reached when at least one row saved. An empty list also gets here and reports full
            // success.
            StartWorkFlowHub((RequestType)RequestTypeInt);
            if (anyException)
                return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithEmailAndErrorinSomeRows));
            else
                return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccessWithSendingEmail));
        }
        public ActionResult ShowRequstFile(int code, string filePath)
        {
            try
            {
                // The folder is the branch's workflow folder, then the request type as three
                // digits, then the code zero-padded to seven digits; code 42 gives "0000042".
                var filepathWithFolder = Path.Combine(Server.MapPath(String.Format("{0}/{1:000}/", CommonHelper.SelectedBranch.WorkFlowFolder, (int)RequestType.C100201_NewEmployee)), code.ToString("0000000"));
                var baseFolder = Path.GetFullPath(filepathWithFolder);
                // The trailing separator keeps the prefix check from matching a sibling folder
                // such as "0000042x".
                if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    baseFolder += Path.DirectorySeparatorChar;
                var fullFilePath = Path.GetFullPath(Path.Combine(baseFolder, filePath));
                // A filePath that resolves outside the request folder, for example through "..",
                // gets empty content instead of a file.
                if (!fullFilePath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                    return Content(string.Empty);
                // The caller's filePath is used both for the inline filename and for choosing the
                // MIME type by its extension.
                Response.AppendHeader("content-disposition", "inline; filename=" + filePath);
                return new FileContentResult(System.IO.File.ReadAllBytes(fullFilePath), MimeMapping.GetMimeMapping(filePath));
            }
            catch(Exception ex)
            {
                // Any failure, such as a missing file, is logged, and the method falls through to
                // return empty content.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.General, "Show New Employees Request File Error");
            }
            return Content(string.Empty);
        }
    }
}
