/*
 * Serves the inventory item-type hierarchy to tree widgets and edit forms, using the injected
 * inventory API service. The read actions fetch the whole item-type list on every call and keep
 * only the children of the requested parent. They then turn those children into tree nodes whose
 * expanded flag comes from per-node entries in the application cache. SaveTreeViewState writes and
 * clears those cache entries. Save (GET) loads or builds a model for the edit partial view, while
 * Save (POST) and Delete send changes to the service and turn failures or exceptions into JSON
 * error messages.
 */
using Models.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using System.Web.Routing;
using System.Threading.Tasks;
using ERPWeb.Areas.Inventory.IServices;

namespace ERPWeb.Areas.Inventory.Controllers
{
    using Models = global::Models;
    public class ItemTypeController : ERPWeb.Controllers.BaseController
    {
        #region Intiaition
        /// <summary>
        /// Set once by the constructor; every action reaches the item-type data only through this
        /// service.
        /// </summary>
        private readonly IApiInventoryService _apiInventoryService;
        public ItemTypeController(IApiInventoryService apiInventoryService)
        {
            _apiInventoryService = apiInventoryService;
        }

        #endregion

        #region Index
        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)EnumSecPriv.SecurityPrivilegeIDs.INV_ViewItemType })]
        public ActionResult Index()
        {
            return View();
        }

        #endregion

        #region Get Item Type

        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)EnumSecPriv.SecurityPrivilegeIDs.INV_ViewItemType })]
        public async Task<ActionResult> ItemType_Read([DataSourceRequest] DataSourceRequest request, int? id, int? sortFoldersBy)
        {
            // The full flat list is fetched and filtered in memory, so each tree expansion costs
            // one complete list call.
            var result = await _apiInventoryService.GetItemType();
            var response = result;
            // A tree's first request carries no id, so null becomes 0 and selects the top-level
            // items, the same root value Save (POST) stores for a missing parent.
            if (id == null) id = 0;

            // hasChildren scans the full list for any item whose ParentId equals this node's code,
            // so leaves get no expand arrow. ModificationDate falls back to CreationDate for items
            // never edited, so date sorting always has a value. expanded is true when the cache
            // holds the "ItemType{code}" key that SaveTreeViewState writes.
            var lstResult = response.Response.Where(p => p.ParentId == id).Select(tree => new TreeViewFolderModel
            {
                FolderName = CurrentLanguage == Languages.English ? tree.Name : tree.Arabic_Name,
                ModificationDate = tree.Audit.ModificationDate != null ? tree.Audit.ModificationDate : tree.Audit.CreationDate,
                ParentID = tree.ParentId,
                id = tree.ItemTypeCode,
                hasChildren = response.Response.Any(x => x.ParentId == tree.ItemTypeCode),
                imageUrl = Url.Content("~/Content/treeview/TreeIcon.png"),
                expanded = HttpContext.Cache.Get(string.Format("ItemType{0}", tree.ItemTypeCode)) != null ? true : false,
            }).ToList();

            // A null or unrecognised sortFoldersBy leaves the nodes in the order the service
            // returned them.
            if (sortFoldersBy != null && sortFoldersBy.HasValue)
            {
                switch (sortFoldersBy)
                {
                    case (int)SortFolderBy.AscendingOrder:
                        lstResult = lstResult.OrderBy(p => p.FolderName).ToList();
                        break;
                    case (int)SortFolderBy.DescendingOrder:
                        lstResult = lstResult.OrderByDescending(p => p.FolderName).ToList();
                        break;
                    case (int)SortFolderBy.ByModificationDateAscending:
                        lstResult = lstResult.OrderBy(p => p.ModificationDate).ToList();
                        break;
                    case (int)SortFolderBy.ByModificationDateDescending:
                        lstResult = lstResult.OrderByDescending(p => p.ModificationDate).ToList();
                        break;
                }
            }

            // Runs after sorting, so top-level nodes (ParentID 0) are always sent expanded,
            // whatever the cache says.
            foreach (var item in lstResult)
            {
                if (item.ParentID == 0) item.expanded = true;
            }

            return Json(lstResult, JsonRequestBehavior.AllowGet);
        }

        #region Save Tree View State

        /// <summary>
        /// Records whether node id is expanded. HttpContext.Cache is application-wide, so this
        /// state is shared by all users and sessions, not kept per user.
        /// </summary>
        public ActionResult SaveTreeViewState(int id, bool isExpand)
        {
            var key = string.Format("ItemType{0}", id);

            // The list under each key only ever holds that key's own id, so it works as a flag for
            // one node.
            List<int> list = HttpContext.Cache.Get(key) as List<int> ?? new List<int>();

            if (isExpand)
            {
                if (!list.Contains(id))
                {
                    list.Add(id);
                }
            }
            else
            {
                if (list.Contains(id))
                {
                    list.Remove(id);
                }
            }
            // Removing and re-inserting the entry restarts its one-day absolute expiry. When
            // collapsing empties the list, the key stays removed, so the read actions get null and
            // treat the node as collapsed. Example: expanding node 5 stores [5] under "ItemType5",
            // and collapsing it deletes that key.
            HttpContext.Cache.Remove(key);
            if (list.Count > 0)
            {
                HttpContext.Cache.Insert(key, list, null,
                    DateTime.UtcNow.AddDays(1), System.Web.Caching.Cache.NoSlidingExpiration);
            }
            return Json(new { IsSuccessful = true }, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #endregion

        #region Save
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)EnumSecPriv.SecurityPrivilegeIDs.INV_AddItemType, (int)EnumSecPriv.SecurityPrivilegeIDs.INV_EditItemType })]
        public async Task<ActionResult> Save(int? id, int? parentId)
        {
            // With an id, the existing item is loaded for editing. Without one, a new model is
            // placed under parentId, where null becomes 0.
            Models.ERP.INV.ItemTypeModel model;
            if (id != null)
            {
                var result = await _apiInventoryService.GetItemType(id);
                if (!result.IsSucceded) return ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(result.Message, result.StatusCode);
                model = result.Response;
            }
            else
            {
                model = new Models.ERP.INV.ItemTypeModel();
                model.ParentId = parentId.GetValueOrDefault();
            }

            // This checks the parentId query value, not model.ParentId, so an edit opened without
            // a parentId is also treated as a root-level item.
            if (parentId == 0 || parentId == null)
            {
                ViewBag.HideForNodeBase = true;
            }
            ViewBag.ShowDataDiv = true;
            return PartialView("_ItemTypeData", model);
        }
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)EnumSecPriv.SecurityPrivilegeIDs.INV_AddItemType, (int)EnumSecPriv.SecurityPrivilegeIDs.INV_EditItemType, (int)EnumSecPriv.SecurityPrivilegeIDs.INV_NewItemType })]
        public async Task<ActionResult> Save(Models.ERP.INV.ItemTypeModel model)
        {
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });
            try
            {
                // A missing parent is stored as 0, the root value the read actions filter on.
                if (model.ParentId == null) model.ParentId = 0;
                // A present ItemTypeCode means the item already exists and is edited; a null code
                // means it is added as new.
                if (model.ItemTypeCode != null)
                {
                    var result = await _apiInventoryService.EditItemType(model, model.ItemTypeCode);
                    return result.IsSucceded ? Json(new { success = true, message = Models.Base.Resources.ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(result.Message, result.StatusCode);
                }
                else
                {
                    var result = await _apiInventoryService.AddItemType(model);
                    return result.IsSucceded ? Json(new { success = true, message = Models.Base.Resources.ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(result.Message, result.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and execution falls through to the generic error JSON
                // below, so the client still gets success = false.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Save Item Type Error", false);
            }
            return Json(new { success = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new int[] { (int)EnumSecPriv.SecurityPrivilegeIDs.INV_DeleteItemType })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // The service result decides the reply: a success message, or the failure message
                // and status code passed on by ResponseFailedMessage.
                var result = await _apiInventoryService.RemoveItemType(id);
                return result.IsSucceded ? Json(new { success = true, message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(result.Message, result.StatusCode);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Delete Item Type Error", false);
            }
            return Json(new { success = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        #endregion

        /// <summary>
        /// Returns the whole flat list without filtering or tree shaping, or the failure response
        /// if the service call did not succeed.
        /// </summary>
        public async Task<ActionResult> GetItemType()
        {
            var result = await _apiInventoryService.GetItemType();
            if (!result.IsSucceded) return ResponseFailedMessage<Models.ERP.Resources.INV.InventoryCommonRes>(result.Message, result.StatusCode);
            return Json(result.Response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the same node projection as ItemType_Read but never sorts, so a drop-down tree
        /// lists nodes in service order, with root nodes still forced to expanded.
        /// </summary>
        public async Task<ActionResult> GetItemType_Read_DropDownTree(int? id)
        {
            var result = await _apiInventoryService.GetItemType();
            var response = result;
            if (id == null) id = 0;

            var lstResult = response.Response.Where(p => p.ParentId == id).Select(tree => new TreeViewFolderModel
            {
                FolderName = CurrentLanguage == Languages.English ? tree.Name : tree.Arabic_Name,
                ModificationDate = tree.Audit.ModificationDate != null ? tree.Audit.ModificationDate : tree.Audit.CreationDate,
                ParentID = tree.ParentId,
                id = tree.ItemTypeCode,
                hasChildren = response.Response.Any(x => x.ParentId == tree.ItemTypeCode),
                imageUrl = Url.Content("~/Content/treeview/TreeIcon.png"),
                expanded = HttpContext.Cache.Get(string.Format("ItemType{0}", tree.ItemTypeCode)) != null ? true : false,
            }).ToList();


            foreach (var item in lstResult)
            {
                if (item.ParentID == 0) item.expanded = true;
            }

            return Json(lstResult, JsonRequestBehavior.AllowGet);
        }

    }
}
