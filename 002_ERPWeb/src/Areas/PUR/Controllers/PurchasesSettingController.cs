/*
 * Shows and saves the purchase module's settings through the PUR API service. Index takes no id
 * and loads one settings model for the page, and Save posts the whole model back in a single call.
 */
using ERPWeb.Areas.PUR.IServices;
using Models.Base;
using Models.ERP.PUR;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using Models.ERP.Resources.PUR;
using BLL.Base;
using Kendo.Mvc.UI;

namespace ERPWeb.Areas.PUR.Controllers
{
    using Models = global::Models;
    public class PurchasesSettingController : ERPWeb.Controllers.BaseController
    {
        #region Fields

        private readonly IApiServicePUR _apiServicePUR;

        #endregion

        #region Ctor

        public PurchasesSettingController(IApiServicePUR apiPURServicePUR)
        {
            _apiServicePUR = apiPURServicePUR;
        }

        #endregion
         
        #region Methods

        #region Actions

        /// <summary>
        /// Display View
        /// </summary>
        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 22039 })]
        public async Task<ActionResult> Index()
        {
            // Settings are loaded when the page opens; a failed load ends in ResponseFailedMessage
            // instead of the view.
            var response = await _apiServicePUR.GetPurchasesSetting();
            if (!response.IsSucceded)
                return ResponseFailedMessage<PurchaseRes>(response.Message, response.StatusCode);

            var model = response.Response;
            // Ajax requests get the partial view, others the full page.
            return IsAjaxRequest() ? PartialView(model) : View(model);
        }

        /// <summary>
        /// Save Data
        /// </summary>
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 22040 })]
        public async Task<ActionResult> Save(PurchasesSettingModel model)
        {
            // Invalid input returns the model errors without calling the service.
            if (!ModelState.IsValid)
                return Json(new { Success = false, Message = GetModelError() });
            try
            {
                // There is no add or edit branch here: the same call saves the whole model, and a
                // thrown exception is logged and falls through to the general error.
                var response = await _apiServicePUR.SavePurchasesSetting(model);

                return response.IsSucceded
                 ? Json(new { Success = true, Message = Models.Base.Resources.ValidationMessageRes.SaveSuccess })
                 : ResponseFailedMessage<PurchaseRes>(response.Message, response.StatusCode);

            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Purchases Setting Error", false);
            }
            return Json(new { Success = false, Message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        #endregion
        #endregion
    }
}
