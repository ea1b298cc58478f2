/*
 * Maintains religion names through IApiPersonalService. Index checks a privilege and returns the
 * page, and Religion_Read pages rows for the grid. Save (GET) returns a blank model for add or the
 * stored religion for edit. Save (POST) edits when ReligionCode is set and adds otherwise, and
 * Delete removes by code. GetReligions returns the full list with sixty-second output caching.
 * HolidaysMapController.Index calls the same service method directly to fill its religion list.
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
    /// التعريف باسماء الديانات 
    /// </summary>
    public class ReligionController : BaseController
    {
        #region Injections
        /// <summary>
        /// The injected service used by every action. It is assigned once in the constructor.
        /// </summary>
        private readonly IApiPersonalService _apiPersonalService;
        public ReligionController(IApiPersonalService apiPersonalService)
        {
            _apiPersonalService = apiPersonalService;
        }
        #endregion

        #region Religion
        /// <summary>
        /// شاشة التعريف باسماء الديانات 
        /// </summary>
        /// <returns>الواجهة الرسومية</returns>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            if (!CheckAuthorization(4011))
                return View(UnAuthorized);
            return View();
        }
        /// <summary>
        /// ريد بيانات شاشة التعريف باسماء الديانات 
        /// </summary>
        /// <param name="request"></param>
        /// <param name="searchModel"></param>
        /// <returns>بيانات شاشة التعريف باسماء الديانات </returns>
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Religion_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // The grid's state becomes the service's PagingRequest, so only the requested page
            // comes back.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            WebApiResponse<PagingResult<ReligionModel>> pagedResult = await _apiPersonalService.GetReligion_Read(searchModel);
            PagingResult<ReligionModel> result = pagedResult.Response;
            // A null result is replaced by an empty page before conversion, so the grid gets an
            // empty result rather than null.
            if (result == null)
            {
                result = new PagingResult<ReligionModel>();
            }
            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        ///  اضافة او تعديل سجل اسماء الديانات 
        /// </summary>
        /// <param name="id">تعديل - رقم الديانة</param>
        /// <returns></returns>
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // Edit privilege is required when an id is given and add privilege when it is not.
            PersonalPrivileges privilegeCode = id.HasValue ? PersonalPrivileges.EditReligion : PersonalPrivileges.AddReligion;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);
            ReligionModel model;
            if (id.HasValue)
            {
                WebApiResponse<ReligionModel> response = await _apiPersonalService.GetReligion(id);

                // If loading the religion fails, the service's message and status code are
                // returned instead of the form.
                if (!response.IsSucceded)
                    return ResponseFailedMessage(response.Message, response.StatusCode);

                model = response.Response;

            }
            else
            {
                // Add mode uses a blank model. Its ReligionCode is empty, which makes Save (POST)
                // add rather than edit.
                model = new ReligionModel();
            }

            return PartialView(model);
        }

        /// <summary>
        /// حفظ سجل اسماء الديانات 
        /// </summary>
        /// <param name="model"></param>
        /// <returns>رسالة النجاح</returns>
        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(ReligionModel model)
        {
            // One fixed privilege code covers both add and edit on this post.
            if (!CommonHelper.CheckAuthorization(4015))
                return View(UnAuthorized);

            // Invalid input returns Result false with the model errors and does not call the
            // service.
            if (!ModelState.IsValid)
                return Json(new { Result = false, ErrMsg = GetModelError() });

            try
            {
                // A ReligionCode with a value marks an existing religion. It is edited under that
                // code, with the model passed before the code, and the method returns here.
                if (model.ReligionCode.HasValue)

                {
                    WebApiResponse<ReligionModel> response = await _apiPersonalService.EditReligion(model, model.ReligionCode);
                    return response.IsSucceded ? Json(new { Result = true, ErrMsg = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage(response.Message, response.StatusCode);

                }

                // With no ReligionCode, the model is sent to the service as a new religion.
                WebApiResponse<ReligionModel> addResponse = await _apiPersonalService.AddReligion(model);
                return addResponse.IsSucceded ? Json(new { Result = true, ErrMsg = ValidationMessageRes.SaveSuccess })
                     : ResponseFailedMessage(addResponse.Message, addResponse.StatusCode);

            }
            catch (Exception e)
            {
                // Exceptions are logged under the Web category, and the general error reply below
                // is returned.
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Web, "Save Religion Error");
            }
            return Json(new { Result = false, ErrMsg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// حذف سجل اسماء الديانات 
        /// </summary>
        /// <param name="id">رقم الديانة</param>
        /// <returns>رسالة النجاح</returns>
        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization(4014))
                return View(UnAuthorized);

            try
            {
                // IsSucceded alone chooses between DeleteSuccess and the service's failure
                // message.
                WebApiResponse<bool> response = await _apiPersonalService.RemoveReligion(id);
                return response.IsSucceded ? Json(new { Result = true, ErrMsg = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Web, "Delete Religion Error");
            }
            return Json(new { Result = false, ErrMsg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// ارجاع قائمة اسماء الديانات 
        /// </summary>
        /// <returns>قائمة اسماء الديانات </returns>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetReligions()
        {
            // Returns every religion without paging. OutputCache reuses the JSON for sixty
            // seconds, so a change saved here may not appear in this list until the cache expires.
            WebApiResponse<IList<ReligionModel>> response = await _apiPersonalService.GetReligions();

            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
