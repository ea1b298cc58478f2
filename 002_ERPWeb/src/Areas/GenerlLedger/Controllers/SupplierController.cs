/*
 * Serves the supplier screens of the general ledger area with the same flow as the customer
 * screens: grid reads, create and edit forms, delete, and JSON lookups. Supplier calls go through
 * the injected ledger service. Each response is checked by IsSucceded before it becomes JSON or a
 * ResponseFailedMessage carrying the service's message and status code. Chart-of-accounts actions
 * build a ChartOfAccountRepository per request from the base controller's ConnectionString and
 * CurrentLanguage. Saves mark the shared SupplierModel with RowType 1, where the customer path
 * uses 2.
 */
using BLL.Base;
using BLL.Common;
using ERPWeb.Areas.GenerlLedger.IServices;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using ERPWeb.Models;
using global::Models.Base;
using global::Models.Base.Resources;
using global::Models.Common;
using global::Models.ERP.Common;
using global::Models.ERP.GL;
using global::Models.ERP.Resources.GL;
using global::Models.Logging;
using Kendo.Mvc.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.GenerlLedger.Controllers
{
    public class SupplierController : BaseController
    {
        /// <summary>
        /// All supplier reads and writes go through this service, which is assigned once in the
        /// constructor.
        /// </summary>
        private readonly IApiGenerlLedgerService _apiGenerlLedgerService;

        public SupplierController(IApiGenerlLedgerService apiGenerlLedgerService)
        {
            _apiGenerlLedgerService = apiGenerlLedgerService;
        }

        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14061 })]
        public async Task<ActionResult> Index()
        {
            // A null group Response is replaced by an empty list, so the view can enumerate
            // ViewBag.SupplierGroups without a null check.
            var supplierGroups = await _apiGenerlLedgerService.GetSupplierGroup();
            ViewBag.SupplierGroups = supplierGroups.Response ?? new List<SupplierGroupModel>();

            return View();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14061 })]
        public async Task<ActionResult> Supplier_Read([DataSourceRequest] DataSourceRequest request,
            SupplierSearch searchModel)
        {
            // The grid's paging request rides inside the search model to GetSupplierPaged, and the
            // paged result is mapped back into a DataSourceResult for the grid.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiGenerlLedgerService.GetSupplierPaged(searchModel);

            return !response.IsSucceded
                ? ResponseFailedMessage<GenerlLedgerCommonRes>(response.Message, response.StatusCode)
                : Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14062, 14063 })]
        public async Task<ActionResult> Save(int? id)
        {
            SupplierModel model;

            // With an id the stored supplier is loaded, and a failed lookup ends the action.
            // Without an id a new model gets the next serial from the service and starts active.
            if (id != null)
            {
                var response = await _apiGenerlLedgerService.GetSupplier(id);

                if (!response.IsSucceded)
                    return ResponseFailedMessage<GenerlLedgerCommonRes>(response.Message, response.StatusCode);

                model = response.Response;
            }
            else
            {
                model = new SupplierModel();

                var response = await _apiGenerlLedgerService.GetNextSupplierSerialNo();
                model.SupplierSerial = response.Response;
                model.IsActive = true;
            }

            // An AJAX request receives the form without the layout; any other request gets the
            // full view.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14062, 14063, 14065 })]
        public async Task<ActionResult> Save(SupplierModel model)
        {
            // Model errors are returned as success false before anything reaches the service.
            if (!ModelState.IsValid)
                return Json(new { success = false, Message = GetModelError() });

            try
            {
                // RowType 1 marks this SupplierModel as a supplier row, in contrast to the
                // customer save that sets 2.
                model.RowType = 1;
                // A present SupplierCode selects the edit path; null selects the add path.
                if (model.SupplierCode != null)
                {
                    // Every contact is given the supplier's code before the edit so the contacts
                    // sent with the form stay linked to this supplier. For example, supplier 7
                    // sets SupplierCode 7 on each contact.
                    model.SupplierContactData.ForEach((x) => x.SupplierCode = model.SupplierCode.GetValueOrDefault());
                    var response = await _apiGenerlLedgerService.EditSupplier(model, model.SupplierCode);

                    return response.IsSucceded
                    ? Json(new { success = true, Message = global::Models.Base.Resources.ValidationMessageRes.SaveSuccess })
                    : ResponseFailedMessage<GenerlLedgerCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiGenerlLedgerService.AddSupplier(model);

                    return response.IsSucceded
                    ? Json(new { success = true, Message = ValidationMessageRes.SaveSuccess })
                    : ResponseFailedMessage<GenerlLedgerCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // Logged exceptions do not propagate; execution continues to the GeneralError
                // response after the catch.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Supplier Error", false);
            }

            return Json(new { success = false, Message = global::Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 14064 })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // A successful removal answers with DeleteSuccess, and a failed one with the
                // service's message and status. An exception is logged and leads to GeneralError.
                var response = await _apiGenerlLedgerService.RemoveSupplier(id);

                return response.IsSucceded
                    ? Json(new { success = true, Message = global::Models.Base.Resources.ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<GenerlLedgerCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Supplier Error", false);
            }

            return Json(new { success = false, Message = global::Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        public async Task<ActionResult> GetSupplier()
        {
            var response = await _apiGenerlLedgerService.GetSupplier();

            if (!response.IsSucceded)
                return ResponseFailedMessage<GenerlLedgerCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetSupplierWithSerial()
        {
            var response = await _apiGenerlLedgerService.GetSupplier();

            if (!response.IsSucceded)
                return ResponseFailedMessage<GenerlLedgerCommonRes>(response.Message, response.StatusCode);

            // The projection keeps only the code and the two names. Name is serial, dash, name, so
            // serial 3 and name East yield "3 - East".
            var result = response.Response.Select(s => new SupplierModel
            {
                SupplierCode = s.SupplierCode,
                Name = s.SupplierSerial + " - " + s.Name,
                Arabic_Name = s.SupplierCode + " - " + s.Arabic_Name
            }).ToList();

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public ActionResult GetChartOfAccounts_Read([DataSourceRequest] DataSourceRequest request, int? id)
        {
            var repository = new ChartOfAccountRepository(ConnectionString, CurrentLanguage);
            List<ChartOfAccountModel> list;

            // Id 0 and null both load the root set through GetChartOfAccountByCode(2). Any other
            // id returns the children of that account, one tree level per request.
            if (id == 0 || id == null)
            {
                list = repository.GetChartOfAccountByCode(2);
            }
            else
            {
                list = repository.GetChartOfAccountByParent(id.Value);
            }

            // Node labels follow CurrentLanguage, and level-4 accounts report no children. A node
            // is expanded when HttpContext.Cache has the key ItemType plus its account code, so
            // account 1201 checks ItemType1201.
            var treeViewList = list
                .Select(tree => new TreeViewFolderModel
                {
                    FolderName = CurrentLanguage == Languages.Arabic ? tree.Arabic_Name : tree.Name,
                    ParentID = tree.IntMyFather,
                    id = tree.IntAccountCode,
                    hasChildren = tree.Level == 4 ? false : true,
                    imageUrl = Url.Content("~/Content/treeview/TreeIcon.png"),
                    expanded = HttpContext.Cache.Get(string.Format("ItemType{0}", tree.IntAccountCode)) != null ? true : false
                })
                .ToList();

            return Json(treeViewList, JsonRequestBehavior.AllowGet);
        }

        public ActionResult GetAccountNo()
        {
            // InvSubAccountLevelNo is read from configuration and converted with Convert.ToInt16.
            // A non-numeric value, or one outside the short range, throws and fails the request.
            short iIntLevelNo = Convert.ToInt16(CommonHelper.GetConfigParameter("InvSubAccountLevelNo").ConfigValue);

            var repository = new ChartOfAccountRepository(ConnectionString, CurrentLanguage);
            List<ChartOfAccountModel> list = repository.GetChartOfAccount(iIntLevelNo);

            return Json(list, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetSupplierByCode(int? supplierCode)
        {
            // The supplierCode, which may be null, is passed to the same GetSupplier overload the
            // edit form uses. The result goes out as JSON only when the call succeeded.
            var response = await _apiGenerlLedgerService.GetSupplier(supplierCode);
            var result = response.Response;
            if (!response.IsSucceded)
                return ResponseFailedMessage<GenerlLedgerCommonRes>(response.Message, response.StatusCode);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetListSuppliers()
        {
            var response = await _apiGenerlLedgerService.GetSuppliersList();
            // GetSuppliersList's result is returned as-is, or the service failure is passed
            // through.
            return !response.IsSucceded
                ? ResponseFailedMessage<GenerlLedgerCommonRes>(response.Message, response.StatusCode)
                : Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
