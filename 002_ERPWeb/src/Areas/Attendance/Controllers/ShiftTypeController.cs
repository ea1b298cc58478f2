/*
 * Manages shift types through the injected shifts service: an index page, a Kendo grid read, a
 * create/edit form, save, delete and a JSON lookup of shift time types. The index and the lookup
 * action both fetch shift time types, the first into ViewBag for the page and the second as JSON
 * for callers. Saves choose edit or add by whether the model carries a shift type code. Each write
 * answers with a JSON success flag and message.
 */
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using Models.Base.Resources;
using ERPWeb.Controllers;
using ERPWeb.Areas.Attendance.IServices;
using Models.Attendance.Shifts;
using BLL.Base;
using Models.Base;
using Models.Attendance.Resources;
using SST.Integration.Dto;

namespace ERPWeb.Areas.Attendance.Controllers
{
    public class ShiftTypeController : BaseController
    {
        private readonly IShiftsService _shiftsService;

        public ShiftTypeController(IShiftsService shiftsService)
        {
            _shiftsService = shiftsService;
        }

        #region Index

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            var response = await _shiftsService.GetShiftTimeType();
            // A null payload becomes an empty list, so the view always receives a list even when
            // the call fails.
            ViewBag.ShiftTimeTypeList = response.Response ?? new System.Collections.Generic.List<LookupModel>();
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ShiftTypes_Read([DataSourceRequest] DataSourceRequest request)
        {
            var response = await _shiftsService.GetShiftType();
            // On failure the service message and status code go to ResponseFailedMessage, so a
            // missing list is never serialized.
            return response.IsSucceded ?
                Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet) :
                ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
        } 
        #endregion Index

        #region Save

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            ShiftTypeModel model;
            // With an id the stored shift type is loaded, and a failed load returns the failure
            // reply at once. Without an id a blank model is used.
            if (id.HasValue)
            {
                var response = await _shiftsService.GetShiftType(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new ShiftTypeModel();
            }

            // An AJAX request gets only the partial markup, and a normal request gets the full
            // view.
            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ShiftTypeModel model)
        {
            if (!ModelState.IsValid)
                return Json(new { success = false, content = GetModelError() });
            try
            {
                WebApiResponse<ShiftTypeModel> response;
                // A posted shift type code means an edit of that record, and otherwise a new one
                // is added.
                if (model.ShiftTypeCode.HasValue)
                {
                    response = await _shiftsService.EditShiftType(model, model.ShiftTypeCode);
                    return response.IsSucceded ?
                        Json(new { success = true, content = ValidationMessageRes.SaveSuccess }) :
                        ResponseFailedMessage<HolidaysMapRes>(response.Message, response.StatusCode);

                }
                response = await _shiftsService.AddShiftType(model);
                return response.IsSucceded ?
                    Json(new { success = true, content = ValidationMessageRes.SaveSuccess }) :
                    ResponseFailedMessage<HolidaysMapRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // The exception is logged and control falls through to the generic error reply
                // below.
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Shift Type Error", false);
            }

            return Json(new { success = false, content = ValidationMessageRes.GeneralError });
        } 
        #endregion Save

        #region Delete

        [HttpPost, SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Removes the shift type by id. A service failure and a thrown exception both
                // produce a reply with success false.
                var response = await _shiftsService.RemoveShiftType(id);
                return response.IsSucceded ?
                    Json(new { success = true, content = ValidationMessageRes.DeleteSuccess }) :
                    ResponseFailedMessage<PolicyRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Shift Type Error", false);
                return Json(new { success = false, content = ValidationMessageRes.GeneralError });
            }
        }

        #endregion Delete

        #region Methods

        /// <summary>
        /// Get Shift Time Type
        /// </summary>
        /// <returns></returns>
        public async Task<ActionResult> GetShiftTimeType()
        {
            var response = await _shiftsService.GetShiftTimeType();
            // A failed call is reported through ResponseFailedMessage with the shifts resources. A
            // successful one returns the lookup list as JSON with GET allowed.
            if (!response.IsSucceded)
                return ResponseFailedMessage<ShiftsRes>(response.Message, response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
