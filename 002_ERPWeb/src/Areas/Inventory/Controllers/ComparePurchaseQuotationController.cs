/*
 * Serves the purchase-quotation comparison screen: a page action, a Kendo grid read action that
 * loads comparison rows for one consolidated request through IApiInventoryService, and a save
 * action. Saving goes to the API first and, only when that succeeds, flags the consolidated
 * request as having a purchase order. Save outcomes reach the browser as AjaxReturnModel JSON
 * carrying a success flag and a message.
 */
using ERPWeb.Areas.Inventory.IServices;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Models.Base.Resources;
using Models.ERP.Resources.PUR;
using Models.ERP.PUR;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using BLL.Base;

namespace ERPWeb.Areas.Inventory.Controllers
{
    public class ComparePurchaseQuotationController : BaseController
    {
        private readonly IApiInventoryService _apiInventoryService;

        public ComparePurchaseQuotationController(IApiInventoryService apiInventoryService)
        {
            _apiInventoryService = apiInventoryService;
        }

        #region Main
        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> ComparePurchaseQuotation_Read([DataSourceRequest] DataSourceRequest request, int? id)
        {
            // With no id the grid still gets a valid, empty DataSourceResult, so it binds with
            // zero rows without calling the API.
            if (id.HasValue)
            {
                var response = await _apiInventoryService.GetByConslidatedCodeForCompare(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<PurchaseRes>(response.Message, response.StatusCode);
                // ToDataSourceResult applies the grid's paging, sorting and filtering from request
                // to the rows the API returned.
                return Json(response.Response.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            else
            {
                List<ComparePurchasesQuotationDetailModel> list = new List<ComparePurchasesQuotationDetailModel>();
                return Json(list.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            
        }

        
        #endregion

        public async Task<ActionResult> SaveFromCompare(ComparePurchasesQuotationModel model)
        {
            try
            {
                var response = await _apiInventoryService.SaveFromCompare(model);
                // The flag is set only after a successful save, and its own result is not checked;
                // the reply below depends only on the save response.
                if (response.IsSucceded)
                    await _apiInventoryService.UpdateHasPurchasesOrder(model.ConslidatedPurchasesRequestCode, true);
                return response.IsSucceded ? Json(new AjaxReturnModel<bool, string>(true, ValidationMessageRes.SaveSuccess)) : Json(new AjaxReturnModel<bool, string>(false, response.Message));
            }
            catch (Exception ex)
            {
                // Any exception from either API call is logged in full and turned into the generic
                // error reply, so the client receives no exception details.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save Purchases Order Signature Error");
                return Json(new AjaxReturnModel<bool, string>(false, ValidationMessageRes.GeneralError));
            }

        }
    }
}
