/*
 * Manages mission places through the injected workflow API service: a Kendo grid read, a
 * create/edit form, save and delete endpoints, and JSON queries keyed by mission place and
 * employee codes. The GET Save builds the form model, stamping Gregorian and Hijri dates for
 * creation or modification. It also fills ViewBag with salary bands and levels for the form's
 * level rows. The POST Save can first reject repeated band and level pairs, depending on the
 * WF_MissionPlaceBandWithLevel configuration flag, and then edits or adds depending on whether the
 * code is set. Save and delete keep a non-empty API message and otherwise fall back to resource
 * text.
 */
using BLL.Base;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class MissionPlaceController : BaseController
    {

        private readonly IApiWorkFlowService _apiWFService;
        public MissionPlaceController(IApiWorkFlowService apiWorkFlowService)
        {
            _apiWFService = apiWorkFlowService;
        }

        #region Pages
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }
        #endregion

        #region Methods
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> MissionPlace_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {

            // The API returns the searched list, and ToDataSourceResult applies the grid's paging,
            // sorting and filtering to it in memory.
            WebApiResponse<List<MissionPlaceModel>> response = await _apiWFService.GetMissionPlace_Read(search);

            var result = response.Response;

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// this action for add and edit 
        /// This function retrieves an
        /// mission place by its ID and updates its modification
        /// details with the current user information and client date/time.
        /// If the ID is not provided, a new mission place is created with its creation details.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // One timestamp feeds both the Gregorian and the Hijri fields, so the two calendars
            // always describe the same moment.
            DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
            MissionPlaceModel MissionPlace;

            // Edit loads the existing place and stamps only modification fields; new places get
            // only creation fields.
            if (id.HasValue)
            {
                var response = await _apiWFService.GetMissionPlace(id.Value);

                MissionPlace = response.Response;

                MissionPlace.ModifiedBy = CurrentUser.UserCode;
                MissionPlace.ModificationDate = clientDateTime;
                MissionPlace.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
            }
            else
            {
                MissionPlace = new MissionPlaceModel();

                MissionPlace.CreatedBy = CurrentUser.UserCode;
                MissionPlace.CreationDate = clientDateTime;
                MissionPlace.CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
            }

            // The lookup is fetched on both paths, so new and existing records offer the same band
            // and level choices.
            var lookup = await _apiWFService.GetMissionPlaceLookUp();
            ViewBag.Basis = lookup.Response.SalaryBand;
            ViewBag.Levels = lookup.Response.levels;


            if (Request.IsAjaxRequest())
                return PartialView(MissionPlace);
            else
                return View(MissionPlace);
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(MissionPlaceModel MissionPlace)
        {

            if (!ModelState.IsValid) return Json(new { Success = false, ex = GetModelError() });

            try
            {
                // The flag is read on every save; when it is false, the duplicate check is skipped
                // and any pairs go to the API unchecked.
                var missionPlaceBandWithLevel = Convert.ToBoolean(CommonHelper.GetConfigParameter("WF_MissionPlaceBandWithLevel").ConfigValue);
                if (missionPlaceBandWithLevel)
                {
                    // Example: two rows with BandCode 3 and LevelCode 1 form one group of count 2,
                    // so the save is refused before any API call, while rows (3,1) and (3,2) pass.
                    var isDublicated = MissionPlace.MissionPlaceLevels.GroupBy(x => new { x.BandCode, x.LevelCode }).Any(x => x.Count() > 1);
                    if (isDublicated) return Json(new { Success = false, ex = WFCommonRes.CantDublicatedLevelWithBand });
                }

                bool status;
                string message;

                // A set code edits that record; a null code adds a new one.
                if (MissionPlace.MissionPlaceCode != null)
                {
                    var response = await _apiWFService.EditMissionPlace(MissionPlace, MissionPlace.MissionPlaceCode.Value);
                    status = response.IsSucceded;
                    message = response.Message;
                }
                else
                {
                    var response = await _apiWFService.AddMissionPlace(MissionPlace);
                    status = response.IsSucceded;
                    message = response.Message;
                }

                // Unlike a fixed message, the API's text is kept when it has any. An empty message
                // becomes SaveSuccess or SaveFailed according to the status.
                if (status)
                {
                    status = true;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveSuccess : message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.SaveFailed : message;
                }
                return Json(new { Success = status, ex = message });
            }
            catch (Exception ex)
            {
                // Any exception in the try block, including one from reading the configuration
                // flag or grouping the levels, is logged and leads to the GeneralError response
                // below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Information, "Save Mission Place Error", false);
            }
            return Json(new { Success = false, ex = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiWFService.RemoveMissionPlace(id);
                bool status = response.IsSucceded;
                string message = response.Message;

                // Uses the same rule as Save: a non-empty API message wins, otherwise
                // DeleteSuccess or DeleteFailed.
                if (status)
                {
                    status = true;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.DeleteSuccess : message;
                }
                else
                {
                    status = false;
                    message = string.IsNullOrEmpty(message) ? ValidationMessageRes.DeleteFailed : message;
                }
                return Json(new { Success = status, ex = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Information, "Delete Mission Place Error", false);
            }
            return Json(new { Success = false, ex = ValidationMessageRes.GeneralError });
        }

        public async Task<JsonResult> GetMissionPlace()
        {
            // Returns the full mission place list from the API without reshaping.
            var response = await _apiWFService.GetMissionPlace();
            var result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public async Task<JsonResult> GetMissionPlaceByLevel(int employeecode)
        {
            // The employee code is forwarded unchanged, and the API's result is returned as is.
            var response = await _apiWFService.GetMissionPlaceByLevel(employeecode);
            var result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        public async Task<JsonResult> GetByLevel(int missionPlaceCode, int employeeCode)
        {
            // Both codes are passed to the API, and its result is returned directly as JSON.
            var response = await _apiWFService.GetMissionPlaceLevelByLevel(missionPlaceCode, employeeCode);
            var result = response.Response;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
