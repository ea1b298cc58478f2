/*
 * Shows purchase orders for signing and records a signature status on them through the PUR API
 * service. The GET Save loads the order by id for the form, and the POST Save stamps who set the
 * status and when before sending it on. Failures here are returned as JSON carrying the service
 * message rather than through ResponseFailedMessage.
 */
using BLL.Base;
using ERPWeb.Areas.PUR.IServices;
using Kendo.Mvc.UI;
using Models.Base;
using Models.ERP.PUR;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.PUR.Controllers
{
    using Models = global::Models;
    public class PurchaseOrderSignatureController : ERPWeb.Controllers.BaseController
    {
        #region Fields

        private readonly IApiServicePUR _apiServicePUR;

        #endregion

        #region Ctor

        public PurchaseOrderSignatureController(IApiServicePUR apiServicePUR)
        {
            _apiServicePUR = apiServicePUR;
        }

        #endregion

        #region Methods

        #region Actions

        /// <summary>
        /// Display View
        /// </summary>
        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)PurchasePrivileges.PurchaseOrderSignatureView})]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Add new or edit existing 
        /// </summary>
        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)PurchasePrivileges.PurchaseOrderSignatureStatusAction, (int)PurchasePrivileges.PurchaseOrderSignatureReOpen })]
        public async Task<ActionResult> Save(int id)
        {

            // The form is built from the purchase order itself, so the id must be an existing
            // order; a failed load returns JSON with AllowGet, since this is a GET action.
            var response = await _apiServicePUR.GetPurchasesOrder(id);
            if (!response.IsSucceded)
                return Json(new { Success = false, Message = response.Message }, JsonRequestBehavior.AllowGet);

            PurchasesOrderModel model = response.Response;
            // Ajax requests get the partial view and other requests the full view of the same
            // order.
            return IsAjaxRequest() ? PartialView(model) : View(model);
        }

        /// <summary>
        /// Save Data
        /// </summary>
        [Audit]
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)PurchasePrivileges.PurchaseOrderSignatureSave })]
        public async Task<ActionResult> Save(PurchaseOrderSignatureModel model)
        {
            // Invalid input returns the model errors without calling the service.
            if (!ModelState.IsValid)
                return Json(new { Success = false, Message = GetModelError() });

            try
            {
                // The status user and date are filled in on the server from the current user and
                // from UTC now passed through GetClientDateTime, so any values posted for them are
                // replaced.
                model.StatusBy = CurrentUser.UserCode;
                model.StatusDate = GetClientDateTime(DateTime.UtcNow);

                var response = await _apiServicePUR.SavePurchasesOrderSignature(model);

                // A failed save passes the service's message straight back; a thrown exception is
                // logged and ends in the general error below.
                return response.IsSucceded
                ? Json(new { Success = true, Message = Models.Base.Resources.ValidationMessageRes.SaveSuccess })
                : Json(new { Success = false, Message = response.Message });


            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Purchases Order Signature Error", false);
            }
            return Json(new { Success = false, Message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        #endregion
        #endregion
    }
}
