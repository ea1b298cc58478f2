/*
 * Lets a user sign off a purchase order. The GET Save action loads the order by id from
 * IApiInventoryService and renders it. The POST Save action stamps who signed and when, then sends
 * the signature back through the same service. Both report failures as AjaxReturnModel JSON with
 * false and a message.
 */
using BLL.Base;
using ERPWeb.Areas.Inventory.IServices;
using ERPWeb.Controllers;
using Models.Base.Resources;
using Models.ERP.PUR;
using SST.Integration.Dto;
using System;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Inventory.Controllers
{
    public class PurchaseOrderSignatureController : BaseController
    {
        private readonly IApiInventoryService _apiInventoryService;

        public PurchaseOrderSignatureController(IApiInventoryService apiInventoryService)
        {
            _apiInventoryService = apiInventoryService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int id)
        {
            // On a failed lookup the reply is JSON rather than a view, even for a non-Ajax
            // request.
            var response = await _apiInventoryService.GetPurchasesOrder(id);
            if (!response.IsSucceded)
                return Json(new AjaxReturnModel<bool, string>(false, response.Message));
            var model = response.Response;
            // Ajax callers get only the partial markup for embedding in an existing page, while
            // direct navigation gets the full layout.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        [Audit]
        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(PurchaseOrderSignatureModel model)
        {
            // Validation errors are returned as the message from GetModelError, and the API is not
            // called.
            if (!ModelState.IsValid)
                return Json(new AjaxReturnModel<bool, string>(false, GetModelError()));
            try
            {

                // StatusBy and StatusDate are set on the server, replacing any posted values, so
                // the record holds the signed-in user and the current UTC time passed through
                // GetClientDateTime.
                model.StatusBy = CurrentUser.UserCode;
                model.StatusDate = GetClientDateTime(DateTime.UtcNow);
                WebApiResponse<bool> response = await _apiInventoryService.SavePurchasesOrderSignature(model);
                return response.IsSucceded ? Json(new AjaxReturnModel<bool, string>(true, ValidationMessageRes.SaveSuccess)) : Json(new AjaxReturnModel<bool, string>(false, response.Message));
            }
            catch (Exception ex)
            {
                // Exceptions are logged with full detail and answered with the generic error
                // message.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Purchases Order Signature Error");
                return Json(new AjaxReturnModel<bool, string>(false, ValidationMessageRes.GeneralError));
            }

        }
    }
}
