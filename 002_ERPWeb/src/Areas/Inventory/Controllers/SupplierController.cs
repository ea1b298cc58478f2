/*
 * Serves the inventory supplier screens: an index page with its supplier-group list, a
 * server-paged grid, a create/edit form and delete, plus JSON lookups and a chart-of-accounts
 * tree. Most actions forward to the injected inventory API service. The IsSucceded flag on each
 * reply decides between returning the payload and a failure result built with the inventory
 * resource type. The two account endpoints skip the service and query ChartOfAccountRepository
 * directly, using the base controller's connection string and language. Save and delete answer
 * with a success flag and a localized message, and exceptions there are logged and answered with a
 * general error.
 */
using BLL.Common;
using ERPWeb.Areas.Inventory.IServices;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Common;
using Models.ERP.GL;
using SST.Integration.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Inventory.Controllers
{
    using Models = global::Models;
    public class SupplierController : ERPWeb.Controllers.BaseController
    {
        /// <summary>
        /// Set once in the constructor and shared by every API-backed action of this controller.
        /// </summary>
        private readonly IApiInventoryService _apiInventoryService;
        public SupplierController(IApiInventoryService apiInventoryService)
        {
            _apiInventoryService = apiInventoryService;
        }

        #region Actions 

        #region Grid

        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14061 })]
        public async Task<ActionResult> Index()
        {
            // The success flag is not consulted here. A null Response is replaced by an empty
            // list, so the view can enumerate SupplierGroups without a null check.
            var supplierGroups = await _apiInventoryService.GetSupplierGroup();

            ViewBag.SupplierGroups = supplierGroups.Response ?? new List<Models.ERP.Common.SupplierGroupModel>();

            return View();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14061 })]
        public async Task<ActionResult> Supplier_Read([DataSourceRequest] DataSourceRequest request, Models.ERP.Common.SupplierSearch searchModel)
        {
            // The Kendo grid request carries page, size and sort. It is converted onto the search
            // model so paging runs on the API side, and the returned paging result is converted
            // back into the shape the grid reads.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiInventoryService.GetSupplier(searchModel);

            if (!response.IsSucceded)
                return ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(response.Message, response.StatusCode);

            return Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Save/Edit

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14062, 14063 })]
        public async Task<ActionResult> Save(int? id)
        {
            Models.ERP.Common.SupplierModel model;

            // An id means an existing supplier, fetched from the API. Without one, a new model
            // gets the next serial number from the API and starts active.
            if (id.HasValue)
            {
                var response = await _apiInventoryService.GetSupplier(id);

                if (!response.IsSucceded)
                    return ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(response.Message, response.StatusCode);

                model = response.Response;
            }
            else
            {
                model = new Models.ERP.Common.SupplierModel();
                var response = await _apiInventoryService.GetNextSupplierSerialNo();
                model.SupplierSerial = response.Response;
                model.IsActive = true;
            }

            // AJAX callers get only the partial view, and plain requests get the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);

            
            return View(model);
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14062, 14063,14065 })]
        public async Task<ActionResult> Save(Models.ERP.Common.SupplierModel model)
        {
            // Validation failures are answered as JSON with success false and the model error
            // text, and no API call is made.
            if (!ModelState.IsValid)
                return Json(new { success = false, responseText = GetModelError() }, JsonRequestBehavior.AllowGet);

            try
            {   
                // RowType is fixed to 1 before the model is sent, on both the add and the edit
                // path.
                model.RowType = 1;
                // A supplier code marks an existing record, so the edit path runs. Without a code,
                // a new supplier is added.
                if (model.SupplierCode.HasValue)
                {
                    // Every contact row is stamped with the parent supplier's code before the edit
                    // is sent, so rows added in the form carry their owner. A null contact list
                    // would throw here and end in the catch below.
                    model.SupplierContactData.ForEach(x => x.SupplierCode = model.SupplierCode.GetValueOrDefault());
                    var response = await _apiInventoryService.EditSupplier(model, model.SupplierCode);

                    if (response.IsSucceded)
                        return Json(new { success = true, responseText = Models.Base.Resources.ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet);

                    return ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiInventoryService.AddSupplier(model);

                    if (response.IsSucceded)
                        return Json(new { success = true, responseText = Models.Base.Resources.ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet);

                    return ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the service calls are logged under "Save Supplier Error", and
                // execution falls through to the general-error reply.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Supplier Error");
            }
            // Reached only after an exception, because each normal path has already returned.
            return Json(new { success = false, responseText = Models.Base.Resources.ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Delete

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14064 })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                
                // Success returns the localized delete message. An API failure goes through the
                // shared failure result, and an exception is logged and answered with a general
                // error.
                var response = await _apiInventoryService.RemoveSupplier(id);

                if (response.IsSucceded)
                    return Json(new { success = true, responseText = Models.Base.Resources.ValidationMessageRes.DeleteSuccess }, JsonRequestBehavior.AllowGet);

                return ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Supplier Error");
            }
            return Json(new { success = false, responseText = Models.Base.Resources.ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Functions

        public async Task<ActionResult> GetSupplier()
        {
            // Returns the whole supplier list as JSON for dropdowns, with no paging or search.
            var response = await _apiInventoryService.GetSupplier();

            if (!response.IsSucceded)
                return ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        public async Task<ActionResult> GetSupplierWithSerial()
        {
            var response = await _apiInventoryService.GetSupplier();

            if (!response.IsSucceded)
                return ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(response.Message, response.StatusCode);

            // Each display row carries only the code and the two names, each prefixed by the
            // serial. For serial 105 and name "Main Store", Name becomes "105 - Main Store". The
            // other fields keep their defaults.
            var result = response.Response.Select(s => new Models.ERP.Common.SupplierModel()
            {
                SupplierCode = s.SupplierCode,
                Name = s.SupplierSerial+" - "+s.Name,
                Arabic_Name = s.SupplierSerial+" - "+s.Arabic_Name,
            }).ToList();

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public ActionResult GetChartOfAccounts_Read([DataSourceRequest] DataSourceRequest request, int? id)
        {
            ChartOfAccountRepository repo = new ChartOfAccountRepository(ConnectionString, CurrentLanguage);
            var chartOfAccount = new List<ChartOfAccountModel>();
            // A missing id or 0 means the tree root, loaded by GetChartOfAccountByCode(2). Any
            // other id loads the accounts whose parent is that code, so the tree fetches one level
            // per expand.
            if (id == 0 || id == null)
            {
                chartOfAccount = repo.GetChartOfAccountByCode(2);
            }
            else
            {
                chartOfAccount = repo.GetChartOfAccountByParent(id.GetValueOrDefault());
            }
            var treeFolders = chartOfAccount.Select(tree =>
            {
                // The folder name follows the current language. Level 4 accounts are leaves, so
                // they show no expand arrow. A node starts expanded only when the application
                // cache holds "ItemType" plus its code, for example "ItemType1201" for account
                // 1201.
                var folder = new Models.Base.TreeViewFolderModel()
                {
                    FolderName = (CurrentLanguage == Models.Base.Languages.Arabic) ? tree.Arabic_Name : tree.Name,
                    ParentID = tree.IntMyFather,
                    id = tree.IntAccountCode,
                    hasChildren = (tree.Level == 4) ? false : true,
                    imageUrl = Url.Content("~/Content/treeview/TreeIcon.png"),
                    expanded = (HttpContext.Cache.Get("ItemType" + tree.IntAccountCode) == null) ? false : true,
                };
                return folder;
            }).ToList();

            return Json(treeFolders, JsonRequestBehavior.AllowGet);
        }

        public ActionResult GetAccountNo()
        {
            // The account level comes from the config parameter "InvSubAccountLevelNo". A
            // non-numeric value makes Convert.ToInt16 throw, and nothing here catches it.
            short SubAccountLevelNo = Convert.ToInt16(CommonHelper.GetConfigParameter("InvSubAccountLevelNo").ConfigValue);
            ChartOfAccountRepository repo = new ChartOfAccountRepository(ConnectionString, CurrentLanguage);
           var chartAccount= repo.GetChartOfAccount(SubAccountLevelNo);
           return Json(chartAccount, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetAccountsChartNotMainByCategoryCode()
        {
            // Category code 1 is passed as a constant. Failures use the general ledger resource
            // type rather than the inventory one.
            var response = await _apiInventoryService.GetAccountsChartNotMainByCategoryCode(1);

            if (!response.IsSucceded)
                return ResponseFailedMessage<Models.ERP.Resources.GL.GenerlLedgerCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        #endregion
        #endregion
    }
}
