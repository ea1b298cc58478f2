/*
 * Serves the purchase module's payment term screens by passing each request to the injected PUR
 * API service and turning its reply into a view or JSON. The grid reads through PaymentTerm_Read,
 * the edit form is opened by the GET Save and posted back to the POST Save, and the page posts
 * Delete and the default check. Every service reply except the default check is tested through
 * IsSucceded, and failures go back through ResponseFailedMessage with PurchaseRes resources. The
 * POST actions catch exceptions, log them, and answer with a general error JSON instead of letting
 * them escape.
 */
using Models.Base;
using Models.ERP.PUR;
using System;
using System.Threading.Tasks;
using System.Web.Mvc;
using Models.ERP.Resources.PUR;
using Kendo.Mvc.UI;
using ERPWeb.Areas.PUR.IServices;
using BLL.Base;

namespace ERPWeb.Areas.PUR.Controllers
{
    using Models = global::Models;
    public class PaymentTermController : ERPWeb.Controllers.BaseController
    {
        #region Fields

        /// <summary>
        /// The only service used by every action; it is set once in the constructor and never
        /// replaced.
        /// </summary>
        private readonly IApiServicePUR _apiServicePUR;

        #endregion

        #region Ctor

        public PaymentTermController(IApiServicePUR apiServicePUR)
        {
            _apiServicePUR = apiServicePUR;
        }

        #endregion

        #region Methods

        #region Actions

        /// <summary>
        /// Deff Index page
        /// </summary>
        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 22027 })]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Get all data
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 22027 })]
        public async Task<ActionResult> PaymentTerm_Read([DataSourceRequest] DataSourceRequest request, QuickSearchModel search)
        {
            // The grid's DataSourceRequest is converted into the search model's PagingRequest
            // before the call, so the service gets the grid's request together with the quick
            // search values.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiServicePUR.GetPaymentTerm_Read(search);
            if (!response.IsSucceded)
                return ResponseFailedMessage<PurchaseRes>(response.Message, response.StatusCode);

            // The service's paging result is converted back into a result the grid reads; AllowGet
            // is needed because this action answers GET requests.
            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Add new or edit existing 
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 22028, 22029 })]
        public async Task<ActionResult> Save(int? id)
        {
            PaymentTermModel model;
            // A null id means a new record, so an empty model is shown without calling the
            // service; any id loads the existing record, and a failed load returns the failure
            // instead of a form.
            if (id != null)
            {
                var response = await _apiServicePUR.GetPaymentTerm(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<PurchaseRes>(response.Message, response.StatusCode);

                model = response.Response;

            }
            else
            {
                model = new PaymentTermModel();
            }

            // Ajax callers get only the partial view, while a direct request gets the full view,
            // both built on the same model.
            return IsAjaxRequest() ? PartialView(model) : View(model);
        }

        /// <summary>
        /// Save Data
        /// </summary>
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 22028, 22029, 22031 })]
        public async Task<ActionResult> Save(PaymentTermModel model)
        {
            // Invalid input stops here, before any service call, and returns the collected model
            // errors.
            if (!ModelState.IsValid)
                return Json(new { Success = false, Message = GetModelError() });

            try
            {
                // The code on the posted model picks the path: with a value the record is edited
                // under that code, and without one it is added as a new record.
                if (model.PaymentTermCode.HasValue)
                {
                    var response = await _apiServicePUR.EditPaymentTerm(model, model.PaymentTermCode);
                    return response.IsSucceded
                        ? Json(new { Success = true, Message = Models.Base.Resources.ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<PurchaseRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiServicePUR.AddPaymentTerm(model);

                    return response.IsSucceded
                        ? Json(new { Success = true, Message = Models.Base.Resources.ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<PurchaseRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Payment Term Error", false);
            }
            // Reached only after an exception was caught and logged, since every branch inside the
            // try returns.
            return Json(new { Success = false, Message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }
        /// <summary>
        /// Delete record
        /// </summary>
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 22030 })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // A failed delete is returned through ResponseFailedMessage; a thrown exception is
                // logged and answered with the general error below.
                var response = await _apiServicePUR.RemovePaymentTerm(id);

                return response.IsSucceded
                    ? Json(new { Success = true, Message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<PurchaseRes>(response.Message, response.StatusCode);

            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Payment Term Error", false);
            }
            return Json(new { Success = false, Message = Models.Base.Resources.ValidationMessageRes.GeneralError });

        }

        /// <summary>
        /// checks if there is other Payment Term that assigned as default item
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> CheckExisteddefaultPaymentTerm(int? paymentTermCode)
        {
            try
            {

                var response = await _apiServicePUR.PaymentTermCheckIfThereIsOtherDefaultItem(paymentTermCode);
                // Success mirrors the boolean the service returns, and only then is its message
                // passed on; a false answer carries an empty message.
                return response.Response ? Json(new { Success = true, Message = response.Message }) : Json(new { Success = false, Message = string.Empty });

            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Check Existed default Payment Term Error", false);
            }

            return Json(new { Success = false, Message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Returns the service's whole list as JSON, with no paging request, unlike
        /// PaymentTerm_Read.
        /// </summary>
        public async Task<ActionResult> GetPaymentTermList()
        {
            var response = await _apiServicePUR.GetPaymentTermList();
            if (!response.IsSucceded)
                return ResponseFailedMessage<PurchaseRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        #endregion
        #endregion
    }
}
