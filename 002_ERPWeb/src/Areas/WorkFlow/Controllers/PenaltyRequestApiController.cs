/*
 * Serves the penalty-request screens of the workflow area: the grid, the create and edit form,
 * delete, cancel, details, signatures and the print page. Every action hands its work to the
 * injected workflow API service. The constructor sets request-type header data on that service's
 * integration manager, so every call made from this controller instance carries the
 * penalty-request type. Read actions pass the service's Response payload to views or to Kendo grid
 * JSON. Write actions answer with a JSON object holding status and message, and use resource text
 * when the service returns no message.
 */
using BLL.Logging;
using Models.Base;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SST.Integration.Dto;
using SSTArchitectureBase.Paging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using BLL.Base;
using System.Diagnostics.Tracing;
using static BLL.Base.LogInterface;
namespace ERPWeb.Areas.WorkFlow.Controllers
{
    using Models = global::Models;

    /// <summary>
    /// SSTAuthorizationActionFilterBefore guards the listing and write actions. The signatures,
    /// details and report actions carry no attribute here.
    /// </summary>
    public class PenaltyRequestApiController : WorkFlowBaseController
    {
        private const RequestType RequestTypeEnum = RequestType.PenaltyRequest;
        /// <summary>
        /// This integer form is passed to every service call that takes a request type and to
        /// header creation. The enum form is cast back from it when the hub is notified.
        /// </summary>
        private const int RequestTypeInt = (int)RequestTypeEnum;
        private readonly IApiWorkFlowService _apiWFService;

        public PenaltyRequestApiController(IApiWorkFlowService apiWFService)
        {
            _apiWFService = apiWFService;
            // This changes the injected service instance's integration manager. It runs in the
            // constructor, so the header is in place before any action calls the service.
            _apiWFService._integrationManager.HeaderData = HeaderData.CreateHeaderData(RequestTypeInt);
        }
        #region Actions

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            WebApiResponse<ApiRequestTypeModel> response = await _apiWFService.GetRequestType(RequestTypeInt);
            // A null response goes straight to the failure view. Otherwise the request type's
            // RequsetPrint value reaches the view through ViewBag.RequestTypeRepoPrint.
            if (response == null)
                return View(ApiResponseFailure);
            int result = response.Response.RequsetPrint;
            ViewBag.RequestTypeRepoPrint = result;
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> PenaltyRequest_Read([DataSourceRequest] DataSourceRequest request, RequestSearch searchModel)
        {
            // Kendo's paging and sorting request is converted to the service's paging format. The
            // search is pinned to the current user's code, which overwrites any SrchUserId posted
            // by the client.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            searchModel.SrchUserId = CurrentUser.UserCode;
            var response = await _apiWFService.GetSearchPenaltyRequest(searchModel);
            var result = response.Response;
            // An empty PagingResult replaces a missing payload, so the grid gets an empty data set
            // instead of null.
            if (result == null)
            {
                result = new PagingResult<PenaltyRequestGridModel>();
            }
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Client-local time, derived from UTC, feeds every creation, modification and penalty
            // date below, each paired with a Hijri value.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            // This stays false unless the selected-workflow branch sets it from the track's
            // AllowSkipMainTrack.
            ViewBag.SkippableMainTrack = false;

            ApiPenaltyRequestModel model;

            if (id != null)
            {
                var response = await _apiWFService.GetPenaltyRequestDetails(id.GetValueOrDefault());
                model = response.Response;

                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = clientDateTime;
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                model.TrackCode = model.TrackCodeNavigation.TrackId.GetValueOrDefault();
                model.TrackName = CurrentLanguage == Languages.Arabic ? model.TrackCodeNavigation.TrackName : model.TrackCodeNavigation.TrackNameEn;
                // The form stays editable only when the request has no approval, MainType is 0 and
                // the current user created it. For example, a request the user created but whose
                // MainType is 1 gets CantEdit = true. The POST Save repeats this test against the
                // stored request.
                if (!(!model.HaveAnyApproval && model.MainType == 0 && model.CreatedBy == CurrentUser.UserCode))
                {
                    model.CantEdit = true;
                }


            }
            else
            {
                model = new ApiPenaltyRequestModel();

                // New requests start with MainType, department approval and HR approval at 0. This
                // matches the editable state that the edit branch requires.
                model.MainType = 0;
                model.DepartmentApproval = 0;
                model.HRApproval = 0;
                model.CreatedBy = CurrentUser.UserCode;
                model.CreationDate = clientDateTime;
                model.CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                model.PenaltyDate = clientDateTime;
                model.PenaltyDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);

                // A user with no employee code gets 0 here and skips the track lookup below, which
                // leaves TrackCode and TrackName unset.
                model.EmployeeCode = CurrentUser.EmployeeCode.GetValueOrDefault();

                if (CurrentUser.EmployeeCode != null)
                {
                    //حالة موظف لديه صلاحيه اختيار المسار
                    if (CheckAuthorization((int)SystemPermissions.SelectedWorkFlow))
                    {
                        // The track comes from the skippable-main-track lookup. Its
                        // AllowSkipMainTrack flag tells the view whether the main track may be
                        // skipped.
                        var trackresponse = await _apiWFService.GetSkippableMainTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt);
                        ApiTrackModel track = trackresponse.Response;
                        model.TrackName = CurrentLanguage == Languages.Arabic ? track.TrackName : track.TrackNameEn;
                        model.TrackCode = track.TrackId.GetValueOrDefault();
                        ViewBag.SkippableMainTrack = track.AllowSkipMainTrack;
                    }

                    //حالة موظف لديه المسار وليس لديه الصلاحية 
                    else
                    {
                        var trackresponse = await _apiWFService.GetEmployeeTrack(CurrentUser.EmployeeCode.GetValueOrDefault(), RequestTypeInt);
                        ApiTrackModel track = trackresponse.Response;
                        model.TrackName = CurrentLanguage == Languages.Arabic ? track.TrackName : track.TrackNameEn;
                        model.TrackCode = track.TrackId.GetValueOrDefault();
                    }
                }
            }

            // Ajax calls get a partial view to embed in the calling page, and direct navigation
            // gets the full page. The same pattern repeats in the details and signatures actions.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }

            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiPenaltyRequestModel model)
        {
            // The editability test reads the stored request fetched by its code, not the posted
            // model. Posted HaveAnyApproval, MainType or CreatedBy values therefore do not change
            // the outcome.
            if (model.PenaltyRequestCode.HasValue)
            {
                var requestResponse = await _apiWFService.GetPenaltyRequestDetails(model.PenaltyRequestCode.GetValueOrDefault());
                ApiPenaltyRequestModel request = requestResponse.Response;

                if (!(!request.HaveAnyApproval && request.MainType == 0 && request.CreatedBy == CurrentUser.UserCode))
                {
                    return Json(new { status = false, message = WFCommonRes.MsgCantEditRequestHaveAction });
                }
            }

            // Model validation runs after the editability check. A locked request therefore
            // reports the cannot-edit message even when the form is also invalid.
            if (!ModelState.IsValid)
            {
                return Json(new { status = false, message = GetModelError() });
            }

            // Attached files are read from the workflow attachment folder and sent as base64.
            // Names that are not bare file names are skipped, and so are files that do not exist;
            // in both cases Filebase64 keeps its posted value.
            if (model.RequestsFiles?.Any() == true)
            {
                var _localStorageManagement = new LocalStorageManagement();
                model.RequestsFiles.ForEach(p =>
                {
                    if (!IsPlainFileName(p.FileName))
                        return;
                    var path = GetWorkFlowSourceFileAttachment(p.FileName);
                    if (System.IO.File.Exists(path))
                    {
                        var file = _localStorageManagement.ReadFile(path);
                        p.Filebase64 = Convert.ToBase64String(file);
                    }
                });
            }

            bool success = false;
            string message = string.Empty;
            // As in the check above, PenaltyRequestCode decides between edit and add.
            if (model.PenaltyRequestCode.HasValue)
            {
                var response = await _apiWFService.EditPenaltyRequest(model, model.PenaltyRequestCode);
                success = response.IsSucceded;
                message = response.Message;
            }
            else
            {
                var response = await _apiWFService.AddPenaltyRequest(model);
                success = response.IsSucceded;
                message = response.Message;
            }

            // On success the hub is notified, and an empty service message becomes the
            // save-with-email text. On failure an empty message becomes the generic save-failed
            // text.
            if (success)
            {
                StartWorkFlowHub((RequestType)RequestTypeInt);
                return Json(new
                {
                    status = success,
                    message = string.IsNullOrEmpty(message) ?
                              Models.Base.Resources.ValidationMessageRes.SaveSuccessWithSendingEmail : message
                });
            }
            return Json(new { status = success, message = string.IsNullOrEmpty(message) ? Models.Base.Resources.ValidationMessageRes.SaveFailed : message });

        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            // Unlike Save, Delete ignores the service's message and always uses the fixed delete
            // resources. An exception is logged and reported as a general error, and the hub is
            // not notified.
            bool status;
            string message;
            try
            {
                var response = await _apiWFService.RemovePenaltyRequest(id);
                if (response.IsSucceded)
                {
                    status = true;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteFailed;
                }
            }
            catch (Exception ex)
            {
                status = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogCategory.Error, "Delete Penalty Request Error");
            }
            if (status)
                StartWorkFlowHub((RequestType)RequestTypeInt);
            return Json(new { status, message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Cancel(int id)
        {
            string message = string.Empty;
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

            // Cancel keeps the service's message when there is one and uses the cancel resources
            // only as a fallback. It never notifies the hub.
            bool status;
            try
            {
                var response = await _apiWFService.CancelPenaltyRequest(id);
                message = response.Message;
                status = response.IsSucceded;
            }
            catch (Exception ex)
            {
                status = false;
                message = Models.Base.Resources.ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(ex.ToString(), LogCategory.Error, "Cancel Penalty Request Error");
            }
            if (status)
                return Json(new { status, message = string.IsNullOrEmpty(message) ? PenaltyRequestRes.CancelPenaltySuccess : message });
            return Json(new { status, message = string.IsNullOrEmpty(message) ? PenaltyRequestRes.CancelPenaltyFailed : message });
        }


        // GET: PenaltyRequestSignatures
        public async Task<ActionResult> PenaltyRequestSignatures(int id)
        {
            // The signature list is passed to the view exactly as the service returns it.
            var response = await _apiWFService.GetPenaltyRequestSignatures(id);
            var resignationSignatures = response.Response;
            if (Request.IsAjaxRequest())
            {
                return PartialView(resignationSignatures);
            }
            return View(resignationSignatures);
        }

        // GET: PenaltyRequestApi/Details/5
        public async Task<ActionResult> Details(int id)
        {
            // This uses the same details call as the edit form, but without the editability flags
            // or modification fields set there.
            var response = await _apiWFService.GetPenaltyRequestDetails(id);
            var model = response.Response;
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        #endregion

        private static bool IsPlainFileName(string fileName)
        {
            // Only a bare name is accepted. GetFileName("docs/a.pdf") yields "a.pdf", which
            // differs from the input, so that name is rejected, while "a.pdf" passes. "." and ".."
            // are excluded explicitly because GetFileName returns them unchanged.
            return !string.IsNullOrEmpty(fileName)
                   && fileName == System.IO.Path.GetFileName(fileName)
                   && fileName != "."
                   && fileName != "..";
        }

        #region Printing
        public ActionResult PenaltyRequestReportDetails(long id)
        {
            // The report view receives only the id, through ViewBag.PenaltyRequestId. No service
            // call is made here.
            ViewBag.PenaltyRequestId = id;

            if (Request.IsAjaxRequest())
            {
                return PartialView("Report");
            }


            return View("Report");
        }
        #endregion
    }
}
