/*
 * An MVC controller for the attendance holidays-map screen, passing every read and write to
 * IApiPersonalService and unwrapping the WebApiResponse it returns. Index renders the page with a
 * religions list. The Kendo grid then loads rows through HolidaysMap_Read. The GET Save returns a
 * partial form that is empty for a new record or filled for an existing one. The POST Save derives
 * the Hijri date and then edits or adds, depending on whether Serial is set. Delete removes one
 * record, and each write action replies with JSON carrying Result and ErrMsg.
 */
using System;
using System.Web.Mvc;
using ERPWeb.Controllers;
using System.Threading.Tasks;
using SST.Integration.Dto;
using Models.Personal;
using ReligionModel = Models.BasicData.ReligionModel;
using Models.Personal.Resources;
using Models.Base;
using Models.Base.Resources;
using SSTArchitectureBase.Paging;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using ERPWeb.Helper;
using ERPWeb.Areas.Personal.IServices;
using System.Collections.Generic;

namespace ERPWeb.Areas.Personal.Controllers
{
    /// <summary>
    /// التعريف بخريطة العطل في تطبيق الحضور
    /// </summary>
    public class HolidaysMapController : BaseController
    {
        #region Injections

        /// <summary>
        /// Injected API client, and the only data source for the actions below.
        /// </summary>
        private readonly IApiPersonalService _apiPersonalService;
        public HolidaysMapController(IApiPersonalService apiPersonalService)
        {
            _apiPersonalService = apiPersonalService;
        }

        #endregion

        #region HolidaysMap
        /// <summary>
        /// شاشة التعريف بخريطة العطل في تطبيق الحضور
        /// </summary>
        /// <returns>الواجهة الرسومية</returns>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Index()
        {
            // Uses the base-controller check with privilege code 4018; on failure the UnAuthorized
            // view is rendered instead of the screen.
            if (!CheckAuthorization(4018))
                return View(UnAuthorized);

            WebApiResponse<IList<ReligionModel>> Religions = await _apiPersonalService.GetReligions();
            // The view reads the religions list from ViewBag.Religions, and only the Response
            // payload is passed on.
            ViewBag.Religions = Religions.Response;

            return View();
        }
        /// <summary>
        /// ريد بيانات شاشة التعريف بخريطة العطل في تطبيق الحضور
        /// </summary>
        /// <param name="request"></param>
        /// <param name="searchModel"></param>
        /// <returns>بيانات شاشة التعريف بخريطة العطل في تطبيق الحضور</returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> HolidaysMap_Read([DataSourceRequest] DataSourceRequest request, PersonalSearchModel searchModel)
        {
            // Converts the Kendo grid request into the PagingRequest carried by the search model,
            // so filters and paging reach the API in one object.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<PagingResult<HolidaysMapModel>> pagedResult = await _apiPersonalService.GetHolidaysMap_Read(searchModel);
            PagingResult<HolidaysMapModel> result = pagedResult.Response;
            // When the API returns no payload, an empty PagingResult is serialized without
            // conversion, so the grid gets an empty result rather than a null.
            if (result == null)
            {
                result = new PagingResult<HolidaysMapModel>();
                return Json(result, JsonRequestBehavior.AllowGet);
            }
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        ///  اضافة او تعديل سجل خريطة العطل
        /// </summary>
        /// <param name="id">تعديل - رقم التسلسل</param>
        /// <returns></returns>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(long? id)
        {
            // A present id means edit and an absent id means add; for example, Save(7) checks
            // EditHolidaysMap while Save(null) checks AddHolidaysMap.
            PersonalPrivileges privilegeCode = id.HasValue ? PersonalPrivileges.EditHolidaysMap : PersonalPrivileges.AddHolidaysMap;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);
            HolidaysMapModel model;
            if (id.HasValue)
            {
                WebApiResponse<HolidaysMapModel> response = await _apiPersonalService.GetHolidaysMap(id);

                // A failed lookup returns the API's message and status code through
                // ResponseFailedMessage instead of the form.
                if (!response.IsSucceded)
                    return ResponseFailedMessage(response.Message, response.StatusCode);

                model = response.Response;

            }
            else
            {
                model = new HolidaysMapModel();
            }

            // A new model has no Serial, and the POST Save relies on that to choose the add path.
            return PartialView(model);
        }

        /// <summary>
        /// حفظ سجل خريطة العطل
        /// </summary>
        /// <param name="model"></param>
        /// <returns>رسالة النجاح</returns>
        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(HolidaysMapModel model)
        {
            // The POST checks the single privilege code 4022 whether it adds or edits.
            if (!CommonHelper.CheckAuthorization(4022))
                return View(UnAuthorized);

            // Validation errors return the same Result/ErrMsg JSON shape as every other outcome of
            // this action.
            if (!ModelState.IsValid)
                return Json(new { Result = false, ErrMsg = GetModelError() });

            try
            {
                // The Hijri date is always recomputed from DayDate here, overwriting any posted
                // value. A null DayDate makes .Value throw, and the catch below turns that into
                // the general error reply.
                model.DayDateHijri = DateUtilities.ConvertDateToHijri(model.DayDate.Value,0);
                // A Serial means an existing record is edited; otherwise control falls through to
                // the add call.
                if (model.Serial.HasValue)

                {
                    WebApiResponse<HolidaysMapModel> response = await _apiPersonalService.EditHolidaysMap(model.Serial, model);
                    return response.IsSucceded ? Json(new { Result = true, ErrMsg = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage(response.Message, response.StatusCode);

                }


                WebApiResponse<HolidaysMapModel> addResponse = await _apiPersonalService.AddHolidaysMap(model);
                return addResponse.IsSucceded ? Json(new { Result = true, ErrMsg = ValidationMessageRes.SaveSuccess })
                     : ResponseFailedMessage(addResponse.Message, addResponse.StatusCode);
               
            }
            catch (Exception e)
            {
                // Logs the full exception text under the Web category. Control then reaches the
                // general error JSON after the block.
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Web, "Save Holidays Map Error");
            }
            return Json(new { Result = false, ErrMsg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// حذف سجل خريطة العطل
        /// </summary>
        /// <param name="id">رقم التسلسل</param>
        /// <returns>رسالة النجاح</returns>
        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization(4021))
                return View(UnAuthorized);

            try
            {
                // Success is judged by IsSucceded alone; the bool payload is not read.
                WebApiResponse<bool> response = await _apiPersonalService.RemoveHolidaysMap(id);
                return response.IsSucceded ? Json(new { Result = true, ErrMsg = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Web, "Delete Holidays Map Error");
            }
            return Json(new { Result = false, ErrMsg = ValidationMessageRes.GeneralError });
        }


        /// <summary>
        /// ارجاع قائمة عطلات
        /// </summary>
        /// <returns>قائمة عطلات</returns>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetHolidaysMap()
        {
            // OutputCache keeps this JSON for 60 seconds, so records saved or deleted through the
            // actions above may not appear here until the cache expires.
            WebApiResponse<IList<HolidaysMapModel>> response = await _apiPersonalService.GetHolidaysMapsList();

            var result = response.Response;

            // Returns the raw list rather than a grid DataSourceResult, with GET allowed so it can
            // be fetched directly.
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
