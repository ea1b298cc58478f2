/*
 * Serves the inventory item-group tree to the UI. It fetches the full flat list of groups from the
 * inventory API service and builds one level of tree nodes at a time, filtered by parent code, for
 * tree views and drop-down trees. Node expansion is remembered in the application cache under keys
 * of the form ItemGroup{code}. SaveTreeViewState writes those keys, and both tree readers only
 * test whether a key exists. Save and Delete forward to the service's add, edit and remove calls
 * and turn each service response into a JSON result, with failures mapped through
 * ResponseFailedMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using BLL.Base;
using ERPWeb.Areas.Inventory.IServices;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.ERP.INV;
using Models.ERP.Resources.INV;
using SharedKernel;
using ERPWeb.Models;
using LogInterface = BLL.Base.LogInterface;

namespace ERPWeb.Areas.Inventory.Controllers
{
    public class ItemGroupController : BaseController
    {
        #region - Constructor -
        private readonly IApiInventoryService _apiInventoryService;

        public ItemGroupController(IApiInventoryService apiInventoryService)
        {
            _apiInventoryService = apiInventoryService;
        }
        #endregion

        #region - Index -
        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14031 })]
        public ActionResult Index()
        {
            return View();
        }
        #endregion

        #region - ItemGroup_Read -
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14031 })]
        public async Task<ActionResult> ItemGroup_Read([DataSourceRequest] DataSourceRequest request, int? id, int? sortFoldersBy)
        {
            // Every item group is fetched on each call and filtered in memory, so one request
            // returns only the direct children of id. A null id becomes 0, which selects the root
            // level.
            var response = await _apiInventoryService.GetItemGroup();
            id = id ?? 0;
            // For groups 1 (parent 0), 2 (parent 1) and 3 (parent 0), id 0 yields nodes 1 and 3.
            // Node 1 gets hasChildren true because group 2 points at it, and node 3 gets false.
            // The shown name is Arabic_Name when the current language is Arabic, else Name.
            // ModificationDate falls back to the creation date when the group was never modified.
            var lstResult = response.Response.Where(p => p.ParentId == id)
                .Select(tree => new TreeViewFolderModel
                {
                    FolderName = CurrentLanguage == Languages.Arabic ? tree.Arabic_Name : tree.Name,
                    ModificationDate = tree.Audit.ModificationDate ?? tree.Audit.CreationDate,
                    ParentID = tree.ParentId,
                    id = tree.ItemGroupCode,
                    hasChildren = response.Response.Any(x => x.ParentId == tree.ItemGroupCode),
                    imageUrl = Url.Content("~/Content/treeview/TreeIcon.png"),
                    expanded = HttpContext.Cache.Get(string.Format("ItemGroup{0}", tree.ItemGroupCode)) != null
                }).ToList();
            // Sorting runs after projection, so it orders by the displayed, language-specific
            // name. A null sortFoldersBy, or a value matching no case, leaves the order the
            // service returned.
            if (sortFoldersBy != null)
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

            // Nodes whose parent is 0 are set expanded whatever the cache holds, so the root level
            // always comes back open.
            foreach (var item in lstResult)
            {
                if (item.ParentID == 0)
                    item.expanded = true;
            }
            return Json(lstResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Records a node's expand or collapse in HttpContext.Cache, which is shared by the whole
        /// application rather than held per user. The entry for a node holds a list containing at
        /// most that node's id. The tree readers check only whether the key exists, not the list
        /// contents.
        /// </summary>
        public ActionResult SaveTreeViewState(int id, bool isExpand)
        {
            var cacheKey = string.Format("ItemGroup{0}", id);
            var lstIDs = HttpContext.Cache.Get(cacheKey) as List<int> ?? new List<int>();

            if (isExpand)
            {
                if (!lstIDs.Contains(id))
                {
                    lstIDs.Add(id);
                }
            }
            else
            {
                if (lstIDs.Contains(id))
                {
                    lstIDs.Remove(id);
                }
            }
            // The old entry is removed and a new one inserted, so the one-day absolute expiry
            // restarts from now on every call.
            HttpContext.Cache.Remove(cacheKey);
            HttpContext.Cache.Insert(cacheKey, lstIDs, null,
                DateTime.UtcNow.AddDays(1), System.Web.Caching.Cache.NoSlidingExpiration);
            return Json(new { Success = true }, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region - Save -
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14032, 14033 })]
        public async Task<ActionResult> Save(int? id, int? parentId)
        {
            // With an id, the existing group is loaded, and a failed load returns the service's
            // failure message instead of the form. Without an id, a new group is started under
            // parentId, defaulting to 0 (root).
            ItemGroupModel model;
            if (id != null)
            {
                var response = await _apiInventoryService.GetItemGroup(id);
                if (!response.IsSucceded) return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
                model = response.Response;
            }
            else
            {
                model = new ItemGroupModel
                {
                    ParentId = parentId ?? 0
                };
            }

            // HideForNodeBase is set both when parentId is 0 and when it is omitted. The second
            // case includes editing by id without passing a parentId.
            if (parentId == 0 || parentId == null)
                ViewBag.HideForNodeBase = true;

            ViewBag.ShowDataDiv = true;
            return PartialView("_ItemGroupData", model);
        }

        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14032, 14033, 14035 })]
        public async Task<ActionResult> Save(ItemGroupModel model)
        {
            // Validation failures return before any service call. A null ParentId is stored as 0,
            // so the group lands at the root. A null ItemGroupCode means add, and any other value
            // means edit of that code.
            if (!ModelState.IsValid) return Json(new { Success = false, Message = GetModelError() });
            try
            {
                model.ParentId = model.ParentId ?? 0;
                if (model.ItemGroupCode != null)
                {
                    var response = await _apiInventoryService.EditItemGroup(model, model.ItemGroupCode);
                    return response.IsSucceded ? Json(new { Success = true, Message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiInventoryService.AddItemGroup(model);
                    return response.IsSucceded ? Json(new { Success = true, Message = ValidationMessageRes.SaveSuccess }) : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception e)
            {
                // Exceptions from the service call are logged and fall through to the generic
                // error below, so the client still receives JSON with Success false.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Exception, "Save Item Category Error");
            }
            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }
        #endregion

        #region - Delete -
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14034 })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                // Any rule against removing a group is applied by the service, and its failure
                // message is relayed through ResponseFailedMessage.
                var response = await _apiInventoryService.RemoveItemGroup(id);
                return response.IsSucceded ? Json(new { Success = true, Message = ValidationMessageRes.DeleteSuccess }) : ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Exception, "Delete Item Group Error");
            }
            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }
        #endregion

        #region - Used For Other Controllers -
        /// <summary>
        /// Returns the whole flat list of groups as JSON for other screens, or the service's
        /// failure message when the call does not succeed.
        /// </summary>
        public async Task<ActionResult> GetItemGroup()
        {
            var response = await _apiInventoryService.GetItemGroup();
            if (!response.IsSucceded) return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        
        /// <summary>
        /// Builds the same one-level node list as ItemGroup_Read, without the sort option, for
        /// drop-down tree controls. Root-level nodes again come back expanded.
        /// </summary>
        public async Task<ActionResult> GetItemGroup_DropDownTree(int? id)
        {
            var response = await _apiInventoryService.GetItemGroup();
            id = id ?? 0;
            var lstResult = response.Response.Where(p => p.ParentId == id)
                .Select(tree => new TreeViewFolderModel
                {
                    FolderName = CurrentLanguage == Languages.Arabic ? tree.Arabic_Name : tree.Name,
                    ModificationDate = tree.Audit.ModificationDate ?? tree.Audit.CreationDate,
                    ParentID = tree.ParentId,
                    id = tree.ItemGroupCode,
                    hasChildren = response.Response.Any(x => x.ParentId == tree.ItemGroupCode),
                    imageUrl = Url.Content("~/Content/treeview/TreeIcon.png"),
                    expanded = HttpContext.Cache.Get(string.Format("ItemGroup{0}", tree.ItemGroupCode)) != null
                }).ToList();


            foreach (var item in lstResult)
            {
                if (item.ParentID == 0)
                    item.expanded = true;
            }
            return Json(lstResult, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
