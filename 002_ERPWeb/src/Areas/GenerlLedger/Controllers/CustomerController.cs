/*
 * Serves the customer screens of the general ledger area: Kendo grid reads, create and edit forms,
 * delete, and JSON lookups for drop-downs and an account tree. Customer data goes through the
 * injected ledger service. Each service response is checked by IsSucceded and becomes either JSON
 * or a ResponseFailedMessage that carries the service's message and status code. The
 * chart-of-accounts actions skip the service and build a ChartOfAccountRepository per request from
 * the base controller's ConnectionString and CurrentLanguage. Customers travel in the same
 * SupplierModel the supplier screens use, and the save path marks them with RowType 2.
 */
namespace ERPWeb.Areas.GenerlLedger.Controllers
{
    using Kendo.Mvc.UI;
    using System.Web.Mvc;
    using global::Models.Common;
    using global::Models.Base;
    using ERPWeb.Controllers;
    using BLL.Common;
    using System;
    using System.Collections.Generic;
    using ERPWeb.Helper;
    using global::Models.ERP.Common;
    using System.Threading.Tasks;
    using System.Linq;
    using Areas.GenerlLedger.IServices;
    using ERPWeb.Models;
    using global::Models.ERP.Resources.GL;
    using global::Models.Logging;
    using BLL.Base;
    using global::Models.ERP.GL;

    public class CustomerController : BaseController
    {
        /// <summary>
        /// Every customer read and write goes through this service; it is set once in the
        /// constructor and never reassigned.
        /// </summary>
        private readonly IApiGenerlLedgerService _apiGenerlLedgerService;

        public CustomerController(IApiGenerlLedgerService apiGenerlLedgerService)
        {
            _apiGenerlLedgerService = apiGenerlLedgerService;
        }

        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 23156 })]
        public async Task<ActionResult> Index()
        {
            // A failed or empty group lookup does not stop the page. A null Response becomes an
            // empty list, so the view always gets a non-null ViewBag.CustomerGroups to enumerate.
            var customerGroups = await _apiGenerlLedgerService.GetCustomerGroup();
            ViewBag.CustomerGroups = customerGroups.Response ?? new List<SupplierGroupModel>();

            return View();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 23156 })]
        public async Task<ActionResult> Customer_Read([DataSourceRequest] DataSourceRequest request,
            SupplierSearch searchModel)
        {
            // The grid's paging request is folded into the search model so the service receives
            // one object. The paged result is then converted back into the DataSourceResult shape
            // the Kendo grid expects.
            searchModel.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            var response = await _apiGenerlLedgerService.GetCustomerPaged(searchModel);

            return !response.IsSucceded
                ? ResponseFailedMessage<GenerlLedgerCommonRes>(response.Message, response.StatusCode)
                : Json(ConvertPagingResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 23157, 23158 })]
        public async Task<ActionResult> Save(int? id)
        {
            SupplierModel model;

            // A given id loads the existing customer and stops on a failed lookup. A missing id
            // starts a blank model with the next serial from the service and IsActive already
            // true.
            if (id != null)
            {
                var response = await _apiGenerlLedgerService.GetCustomer(id);

                if (!response.IsSucceded)
                    return ResponseFailedMessage<GenerlLedgerCommonRes>(response.Message, response.StatusCode);

                model = response.Response;
            }
            else
            {
                model = new SupplierModel();

                var response = await _apiGenerlLedgerService.GetNextCustomerSerialNo();
                model.SupplierSerial = response.Response;
                model.IsActive = true;
            }

            // AJAX callers get the form as a partial view without the layout; a normal request
            // gets the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 23157, 23158, 23160 })]
        public async Task<ActionResult> Save(SupplierModel model)
        {
            // Invalid input returns success false with the model errors, and the service is never
            // called.
            if (!ModelState.IsValid)
                return Json(new { success = false, Message = GetModelError() });

            try
            {
                // RowType 2 is the one value that differs from the supplier save, which sets 1, so
                // the shared SupplierModel is sent as a customer row.
                model.RowType = 2;
                // A non-null SupplierCode means an existing record, which is edited; null means a
                // new customer, which is added.
                if (model.SupplierCode != null)
                {
                    // Each contact row is stamped with the customer's code before the edit, so
                    // contacts from the form belong to the record being edited. For example, code
                    // 42 sets SupplierCode 42 on every contact.
                    model.SupplierContactData.ForEach((x) => x.SupplierCode = model.SupplierCode.GetValueOrDefault());
                    var response = await _apiGenerlLedgerService.EditCustomer(model, model.SupplierCode);

                    return response.IsSucceded
                    ? Json(new { success = true, Message = global::Models.Base.Resources.ValidationMessageRes.SaveSuccess })
                    : ResponseFailedMessage<GenerlLedgerCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiGenerlLedgerService.AddCustomer(model);

                    return response.IsSucceded
                    ? Json(new { success = true, Message = global::Models.Base.Resources.ValidationMessageRes.SaveSuccess })
                    : ResponseFailedMessage<GenerlLedgerCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and control falls through to the generic
                // error response below.
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Customer Error", false);
            }

            return Json(new { success = false, Message = global::Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { 23159 })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Success returns DeleteSuccess, a service failure passes its message and status
                // code through, and an exception is logged before ending in GeneralError.
                var response = await _apiGenerlLedgerService.RemoveCustomer(id);

                return response.IsSucceded
                    ? Json(new { success = true, Message = global::Models.Base.Resources.ValidationMessageRes.DeleteSuccess })
                    : ResponseFailedMessage<GenerlLedgerCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Customer Error", false);
            }

            return Json(new { success = false, Message = global::Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        public async Task<ActionResult> GetCustomer()
        {
            var response = await _apiGenerlLedgerService.GetCustomer();

            if (!response.IsSucceded)
                return ResponseFailedMessage<GenerlLedgerCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetSupplierWithSerial()
        {
            var response = await _apiGenerlLedgerService.GetCustomer();

            if (!response.IsSucceded)
                return ResponseFailedMessage<GenerlLedgerCommonRes>(response.Message, response.StatusCode);

            // Only SupplierCode and the two names are copied, and every other field keeps its
            // default. Name becomes serial, dash, name, so serial 15 and name North give "15 -
            // North".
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

            // Zero and null both mean the tree root, loaded by GetChartOfAccountByCode(2). Any
            // other id loads the children of that account, so the tree fetches one level per
            // expand.
            if (id == 0 || id == null)
            {
                list = repository.GetChartOfAccountByCode(2);
            }
            else
            {
                list = repository.GetChartOfAccountByParent(id.Value);
            }

            // Each account becomes a tree node whose label follows CurrentLanguage. Level-4
            // accounts are marked as having no children. A node starts expanded when
            // HttpContext.Cache holds the key ItemType plus its code, for example ItemType1201 for
            // account 1201.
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
            // The level comes from the config parameter InvSubAccountLevelNo. Convert.ToInt16
            // throws if that value is not a whole number within the short range, so a bad setting
            // fails this action.
            short iIntLevelNo = Convert.ToInt16(CommonHelper.GetConfigParameter("InvSubAccountLevelNo").ConfigValue);

            var repository = new ChartOfAccountRepository(ConnectionString, CurrentLanguage);
            List<ChartOfAccountModel> list = repository.GetChartOfAccount(iIntLevelNo);

            return Json(list, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetAccountsChartNotMainByCategoryCode()
        {
            var response = await _apiGenerlLedgerService.GetAccountsChartNotMainByCategoryCode(1);

            if (!response.IsSucceded)
                return ResponseFailedMessage<GenerlLedgerCommonRes>(response.Message, response.StatusCode);

            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }

        public async Task<ActionResult> GetListCustomers()
        {
            // The customer list from GetCustomersList is returned unchanged as JSON, or the
            // failure is passed through.
            var response = await _apiGenerlLedgerService.GetCustomersList();
            return !response.IsSucceded
                ? ResponseFailedMessage<GenerlLedgerCommonRes>(response.Message, response.StatusCode)
                : Json(response.Response, JsonRequestBehavior.AllowGet);
        }
    }
}
