/*
 * Serves the bonus-gift screens: a privilege-checked index page, a Kendo grid read that is paged
 * by the API, a GET Save that returns the add or edit form as a partial view, POST Save and Delete
 * actions that answer with success/errors JSON, and a cached list for dropdowns. All data goes
 * through the injected IApiPayrollService. The controller holds no other state. The form flow is
 * GET Save to render the partial, then POST Save with the bound model. The model's BonusGiftCode
 * decides whether the post adds a record or edits one.
 */
using ERPWeb.Areas.Payroll.IServices;
using ERPWeb.Areas.Payroll.Services;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.BasicData.Resources;
using Models.Payroll;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using System.Web.Mvc.Filters;
using AutoMapper;
using static Models.Base.Constants;

namespace ERPWeb.Areas.Payroll.Controllers
{
    public class BonusGiftController : BaseController
    {
        /// <summary>
        /// Set once by the constructor and used by every action for reads, serial lookup, add, edit
        /// and delete.
        /// </summary>
        private readonly IApiPayrollService _apiPayrollService;
        public BonusGiftController(IApiPayrollService apiPersonlaService)
        {
            _apiPayrollService = apiPersonlaService;
        }
        #region Major Methods

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            // When the privilege is missing, the UnAuthorized view is returned instead of the
            // page.
            if (!CheckAuthorization((int)PersonalPrivileges.BonusGift_Index))
                return View(UnAuthorized);
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> BonusGift_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel searchModel)
        {
            // Kendo's page, size, sort and filter settings are converted and attached to the
            // search, so the API returns only the requested page.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);

            var response = await _apiPayrollService.BonusGift_Read(searchModel);

            // A null Response becomes an empty PagingResult, so the grid shows zero rows instead
            // of failing.
            var result = response.Response ?? new SSTArchitectureBase.Paging.PagingResult<BonusGiftModel>();

            return Json(ConvertPagingResultToDataSourceResult(result), JsonRequestBehavior.AllowGet);

        }
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            // The privilege depends on the mode. An id such as 5 means edit and needs
            // BonusGift_Update; no id means add and needs BonusGift_Add.
            var privilegeCode = (id.HasValue) ? PersonalPrivileges.BonusGift_Update : PersonalPrivileges.BonusGift_Add;
            if (!CommonHelper.CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);

            if (!id.HasValue)
            {
                // add new Action
                var Serial = await _apiPayrollService.GetNextSerialBonusGift();
                // A new record starts with the next serial from the API, converted to text for the
                // form.
                var BonusGiftModel = new BonusGiftModel() { Serial = Serial.Response.ToString() };
                return PartialView(BonusGiftModel);
            }

            //Editing an existing Action
            var response = await _apiPayrollService.GetBonusGift(id);
            // On failure, the API's message and status code become the response instead of an
            // empty form.
            return response.IsSucceded ? PartialView(response.Response)
                : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(BonusGiftModel model)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.BonusGift_Save))
                return View(UnAuthorized);
            try
            {
                // Binding or validation errors go back as JSON before any API call is made.
                if (!ModelState.IsValid)
                    return Json(new { success = false, errors = GetModelError() });

                var currentTime = GetClientDateTime(DateTime.UtcNow);

                // A BonusGiftCode value marks an existing record, which is edited under that code.
                // A null value means the record is added.
                var response = (model.BonusGiftCode.HasValue)
                    ? await _apiPayrollService.EditBonusGift(model, model.BonusGiftCode)
                    : await _apiPayrollService.AddBonusGift(model);

                if (!response.IsSucceded)
                {
                    // Only the "priorityExist" failure is resolved through CommonRes and returned
                    // in the success/errors JSON shape. Other failures go through
                    // ResponseFailedMessage below.
                    if (response.Message == "priorityExist")
                        return Json(new { success = false, errors = this.ResourceMessage<CommonRes>(response.Message) }, JsonRequestBehavior.AllowGet);
                }

                return response.IsSucceded ? Json(new { success = true, errors = ValidationMessageRes.SaveSuccess })
                    : ResponseFailedMessage<CommonRes>(response.Message, response.StatusCode);

            }
            catch (Exception ex)
            {
                // The exception is logged and execution falls through to the general error JSON,
                // so the client still gets the success/errors shape.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, $"Save BonusGift  Error");
            }

            return Json(new { success = false, errors = ValidationMessageRes.GeneralError });
        }
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)PersonalPrivileges.BonusGift_Delete))
                return View(UnAuthorized);
            try
            {
                // The API result decides between the delete-success JSON and a failure response
                // built from its message and status code.
                var response = await _apiPayrollService.RemoveBonusGift(id);

                return response.IsSucceded ? Json(new { success = true, errors = ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<OrganizationCategoryRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, $"Delete BonusGift   Error");
            }
            return Json(new { success = false, errors = ValidationMessageRes.GeneralError });
        }
        #endregion
        #region  Ajex  Methods

        /// <summary>
        /// The list is output-cached for 60 seconds, so an add or delete may not show in it until
        /// the cache expires.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<JsonResult> GetBonusGifts()
        {
            var response = await _apiPayrollService.GetBonusGiftList();
            // The API's Response is sent as is, without the empty fallback used by the grid read.
            var result = response.Response;

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        #endregion

    }
}
