/*
 * Manages workflow tracks and their max-days rows for Kendo-based pages, with every read and write
 * delegated to the injected workflow API service. Track_Read pages on the server by turning the
 * grid request into a paging request and converting the paged result back. The Save and
 * AddtionalTrack GET actions load an edit form, and their POST overloads choose edit or add
 * depending on whether the posted id is present. Write actions catch exceptions, log them, and
 * fall back to a general-error JSON reply. The Json region offers short-cached lookups for
 * dropdowns in other pages.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Kendo.Mvc;
using Models.Base;
using Models.Base.Resources;
using Models.Personal;
using Models.Recruitment;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.Resources;
using SST.Integration.Dto;
#endregion

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class TrackApiController : BaseController
    {
        #region Services
        /// <summary>
        /// Set once by the constructor; every action calls through it.
        /// </summary>
        private readonly IApiWorkFlowService _apiWfService;
        #endregion

        #region Constructors
        
        public TrackApiController(IApiWorkFlowService apiWfService)
        {
            _apiWfService = apiWfService;
        }
        #endregion
        #region Methods

        #region Actions

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Track_Read(
    [DataSourceRequest] DataSourceRequest request, SerchEmpTrackModel employeeSearch)
        {
            // The grid's paging and sorting are copied into the search model so the service
            // returns a single page, not the full list.
            employeeSearch.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiWfService.GetTrack_Read(employeeSearch);
            var result = response.Response; // PagingResult<ApiCompleteTrackModel>

            // The result is already one page, so it is converted back into grid shape rather than
            // paged again with ToDataSourceResult.
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(string strId)
        {

            // The id arrives encrypted in the URL and is decrypted before being parsed as an int.
            var convertedId = Convert.ToInt32(EncryptionManager.DecryptUrl(strId));
            // A decrypted value of 0 becomes null, which the service receives as a request for a
            // new, empty track rather than an existing one.
            int? id = convertedId == 0 ? (int?)null : convertedId;
            var response = await _apiWfService.GetForSaveTrack(id);
            var result = response.Response;

            var track = result.TrackNavigation;
            // The view reads the user-type list from ViewBag when it builds the form.
            ViewBag.LstUserTypes = result.usertTypeNavigation;

            // An Ajax call gets a partial view to drop into the current page; a normal navigation
            // gets the full page with layout.
            return Request.IsAjaxRequest() ? PartialView(track) : View(track);
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CheckTrackOptions(ApiCompleteTrackModel model)
        {
            // Only the flags and codes are sent, and the service's success flag and message are
            // passed back to the client unchanged.
            var response = await _apiWfService.CheckTrackOptions(
                model.IsDefault,
                model.IsBridge,
                model.RequestTypeId,
                model.TrackId,
                model.GeneralRequestTypeCode,
                model.VacationCode,
                model.TimePermissionCode,
                model.LetterAuthenticationCode);

            var result = response.Response;
            bool success = response.IsSucceded;
            string message = response.Message;

            return Json(new { success, message });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ApiCompleteTrackModel track)
        {

            // Model validation errors return before any service call is made.
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });

            try
            {
                // Forced to true on every save, whatever value the client posted.
                track.SkippSendEmailAfterTrack = true;
                bool status;
                string message;
                // A present TrackId means an existing track is edited; otherwise a new one is
                // added.
                if (track.TrackId.HasValue)
                {
                    var response = await _apiWfService.EditTrack(track, track.TrackId.Value);
                    status = response.IsSucceded;
                    message = response.Message;
                }
                else
                {
                    var response = await _apiWfService.AddTrack(track);
                    status = response.IsSucceded;
                    message = response.Message;
                }

                // The service's own message wins; a null or empty one falls back to the resource
                // text, so a success with "" shows SaveSuccess.
                if (status)
                    return Json(new { success = status, message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveSuccess : message });

                if (!status)
                    return Json(new { success = status, message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Track Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {

                // Follows the same pattern as Save: a non-empty service message is shown,
                // otherwise DeleteSuccess or DeleteFailed.
                var response = await _apiWfService.RemoveTrack(id);
                var message = response.Message;
                var status = response.IsSucceded;

                if (status)
                    return Json(new { success = status, message = string.IsNullOrEmpty(message) ? ValidationMessageRes.DeleteSuccess : message });

                if (!status)
                    return Json(new { success = status, message = string.IsNullOrEmpty(message) ? ValidationMessageRes.DeleteFailed : message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Track Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        public async Task<ActionResult> AddtionalTrack(int trackId, int? trackMaxDaysId)
        {
            TrackMaxDaysModel track = new TrackMaxDaysModel();
            // The current user's code and the client-local time, derived from UTC by
            // GetClientDateTime, go with the ids; a null trackMaxDaysId is passed through as is.
            var response = await _apiWfService.GetAdditionalTrack(trackId, trackMaxDaysId, CurrentUser.UserCode, GetClientDateTime(DateTime.UtcNow));
            var result = response.Response;

            track = result.WfTrackMaxDayNavigation;
            // The detail list goes to the view through ViewBag, while the max-days row itself is
            // the view model.
            ViewBag.LstUserTypes = result.WfTrackMaxDaysDetailNavigation;

            return View(track);
        }

        public async Task<ActionResult> TrackMaxDays_Read([DataSourceRequest] DataSourceRequest request, int trackId)
        {

            // The full max-days list for the track is fetched and then paged in memory by
            // ToDataSourceResult.
            var response = await _apiWfService.TrackMaxDays_Read(trackId);
            var result = response.Response;

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> AddtionalTrack(TrackMaxDaysModel track)
        {
            // The range is checked before any service call. Equal bounds pass, so min 3 and max 3
            // is saved, while min 5 and max 3 is rejected with this message.
            if (track.MinDaysCount > track.MaxDaysCount)
            {
                return Json(new
                {
                    success = false,
                    message = TrackRes.MaxDaysCountShouldBeMoreThanOrEqualMinDaysCount
                });
            }

            try
            {
                bool status;
                string message;

                // A non-null TrackMaxDaysId edits that row; null adds a new one.
                if (track.TrackMaxDaysId != null)
                {
                    var response = await _apiWfService.EditTrackMaxdays(track, track.TrackMaxDaysId.Value);
                    status = response.IsSucceded;
                    message = response.Message;
                }
                else
                {
                    var response = await _apiWfService.AddTrackMaxdays(track);
                    status = response.IsSucceded;
                    message = response.Message;
                }

                // Unlike track Save, the service message is always replaced here by the fixed
                // resource text.
                if (status)
                {
                    status = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                return Json(new { success = status, message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Track MaxDays Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> CopyTrack(int trackId)
        {
            try
            {
                var success = false;
                var userCode = CurrentUser.UserCode;

                // The copy is made entirely by the service from the given track id, and only
                // IsSucceded decides which message the client gets.
                var response = await _apiWfService.CopyTrack(trackId);
                var result = response.Response;
                success = response.IsSucceded;

                string message;
                if (success)
                    message = TrackRes.SaveCopySuccess;
                else
                    message = ValidationMessageRes.SaveFailed;

                return Json(new { success, message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Copy Track Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> DeleteAddtionalTrack(int id)
        {
            try
            {

                // Any message from the service is overwritten below by DeleteSuccess or
                // DeleteFailed.
                var response = await _apiWfService.RemoveTrackMaxDays(id);

                var status = response.IsSucceded;
                var message = response.Message; // string

                if (status)
                {
                    status = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    status = false;
                    message = ValidationMessageRes.DeleteFailed;
                }

                return Json(new { success = status, message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Track MaxDays Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        #endregion

        #region Json

        /// <summary>
        /// Responses are cached for 60 seconds, so tracks saved, copied or deleted through the
        /// actions above may not show in these lookups until the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetTracksByRequestType(int requestTypeId, bool? isOverloadBudget)
        {
            // A missing isOverloadBudget is treated as false, so the .Value read below never sees
            // null.
            isOverloadBudget = isOverloadBudget == null ? false : isOverloadBudget;

            var response = await _apiWfService.GetTracksByRequestTypeisOverload(requestTypeId, isOverloadBudget.Value);
            var tracks = response.Response;

            return Json(tracks, JsonRequestBehavior.AllowGet);
        }
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetAppraisalTracksForBonusRequest()
        {
            // The service is called with a fixed argument, so this endpoint takes no input from
            // the client.
            var response = await _apiWfService.GetAppraisalTracksForBonusRequest(15);
            var tracks = response.Response;

            return Json(tracks, JsonRequestBehavior.AllowGet);
        }
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetAppraisalTracksPromotion()
        {
            // As with the bonus lookup, a fixed argument is passed and the client supplies
            // nothing.
            var response = await _apiWfService.GetAppraisalTracksPromotionByRequestType(10);
            var tracks = response.Response;

            return Json(tracks, JsonRequestBehavior.AllowGet);
        }
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetLevelsByRequestType(int? requestTypeCode, int? trackId, byte isClosed)
        {
            // All three filters go to the service unchanged, including null codes or track id.
            var response = await _apiWfService.GetLevelsByRequestType(requestTypeCode, trackId, isClosed);
            var tracks = response.Response;

            return Json(tracks, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetBranchTrack(int branchId, int requestTypeCode)
        {
            try
            {
                // Branch id 0 returns an empty list at once, without calling the service.
                if (branchId == 0)
                    return Json(new List<ApiTrackModel>(), JsonRequestBehavior.AllowGet);

                var response = await _apiWfService.GetTrackByBranchandRequestTypeId(branchId, requestTypeCode);
                // ToList materializes the service's sequence before it is serialized.
                var model = response.Response.ToList();

                return Json(model, JsonRequestBehavior.AllowGet);
            }
            catch (Exception)
            {
                return Json(0);
            }
        }
        #endregion

        #endregion
    }
}
