/*
 * Opens the quick store transaction page after loading, through the injected inventory API
 * service, the transaction types available to the current user.
 */
using ERPWeb.Areas.Inventory.IServices;
using ERPWeb.Controllers;
using Models.ERP.INV;
using SST.Integration.Dto;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.Inventory.Controllers
{
    public class QuickStoreTransactionController : BaseController
    {
        #region Fields

        private readonly IApiInventoryService _apiInventoryService;

        #endregion

        public QuickStoreTransactionController(IApiInventoryService apiInventoryService)
        {
            _apiInventoryService = apiInventoryService;
        }

        #region Actions
        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14192 })]
        public async Task<ActionResult> Index()
        {

            // The call is keyed by CurrentUser.UserCode, so each user gets the types the service
            // returns for them. The list reaches the view through ViewBag.TransactionTypeByUser,
            // not as the view's model.
            WebApiResponse<IList<TransactionTypeModel>> response = await _apiInventoryService.GetTransactionTypeByUser(CurrentUser.UserCode);
            ViewBag.TransactionTypeByUser = response.Response;

            return View();
        }


        #endregion Actions
    }
}
