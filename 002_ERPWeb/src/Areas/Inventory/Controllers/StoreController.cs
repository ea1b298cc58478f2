/*
 * Serves the inventory store hierarchy to the web client: lazy-loaded Kendo tree reads, the
 * add/edit form and its save, delete, a raw store list, a cost center tree and a report view.
 * Store data always comes through the injected inventory API service. Each tree read fetches the
 * whole store list, keeps only one level by parent id, and uses the same list to work out whether
 * each node has children. Node expansion is kept in the application-wide HttpContext cache under
 * string keys that are written by SaveTreeViewState and checked when nodes are built. Adding a
 * store is gated by branch license counts before the API is called.
 */
#region

using BLL.Common;
using ERPWeb.Areas.Inventory.IServices;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.ERP.INV;
using Models.ERP.Resources.INV;
using Models.SSTWebClients;
using SST.Integration.Dto;
using SSTWebClients;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;

#endregion

namespace ERPWeb.Areas.Inventory.Controllers
{
    public class StoreController : BaseController
    {
        /// <summary>
        /// Client for the inventory web API, supplied by the container; every store read and write
        /// in this controller goes through it.
        /// </summary>
        private readonly IApiInventoryService _apiInventoryService;

        #region Constructors / Fields

        public StoreController(IApiInventoryService apiInventoryService)
        {
            _apiInventoryService = apiInventoryService;
        }

        #endregion

        #region Methods

        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14049 })]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Lazy tree read: Kendo passes the id of the node being expanded, and only that node's
        /// direct children are returned. For example, with stores code 1 (parent 0) and code 2
        /// (parent 1), a null id becomes 0 and returns only store 1, with hasChildren true because
        /// store 2 names it as parent.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14049 })]
        public async Task<ActionResult> Store_Read([DataSourceRequest] DataSourceRequest request, int? id, int? sortFoldersBy)
        {

            var resultAPI = await _apiInventoryService.GetStore();
            var response = resultAPI;
            // A null payload gives an empty JSON array, so the tree shows no nodes instead of an
            // error; IsSucceded is not checked on this path.
            if (response.Response == null)
            {
                return Json(new List<TreeViewFolderModel>(), JsonRequestBehavior.AllowGet);
            }

            if (!id.HasValue)
                id = 0;
            // ModificationDate falls back to CreationDate so stores that were never edited still
            // sort by date. A node is marked expanded when any cache entry exists under "Store"
            // plus its serial.
            var lstResult = response.Response
                            .Where(p => p.ParentId == id)
                            .Select(tree => new TreeViewFolderModel
                            {
                                FolderName = CurrentLanguage == Languages.Arabic ? tree.Arabic_Name : tree.Name,
                                ModificationDate = tree.Audit.ModificationDate ?? tree.Audit.CreationDate,
                                ParentID = tree.ParentId,
                                id = tree.StoreCode,
                                hasChildren = response.Response.Any(x => x.ParentId == tree.StoreCode),
                                imageUrl = Url.Content("~/Content/treeview/TreeIcon.png"),
                                expanded = (HttpContext.Cache.Get("Store" + tree.StoreSerial) == null ? false : true)
                            })
                            .ToList();

            #region Sorting

            // A null or unmatched sortFoldersBy value keeps the order the API returned.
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

            #endregion

            // Root-level nodes (parent 0) are always sent expanded, whatever the cache holds.
            foreach (var item in lstResult)
            {
                if (item.ParentID == 0)
                    item.expanded = true;
            }

            return Json(lstResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Records a node's expanded or collapsed state under the key "Store" plus id. Each key
        /// holds a list that only ever contains that same id, so an entry exists only while the
        /// node is expanded. The cache is application-wide and not per user.
        /// </summary>
        public ActionResult SaveTreeViewState(int id, bool isExpand)
        {
            var strCacheKey = "Store" + id;
            var expandedNodes = HttpContext.Cache.Get(strCacheKey) as List<int> ?? new List<int>();

            if (isExpand)
            {
                if (!expandedNodes.Contains(id))
                {
                    expandedNodes.Add(id);
                }
            }
            else
            {
                if (expandedNodes.Contains(id))
                {
                    expandedNodes.Remove(id);
                }
            }

            // Removing and then re-inserting gives the entry a fresh absolute lifetime of one day
            // from now, with no sliding renewal on reads.
            HttpContext.Cache.Remove(strCacheKey);
            HttpContext.Cache.Insert(strCacheKey, expandedNodes, null, DateTime.UtcNow.AddDays(1), System.Web.Caching.Cache.NoSlidingExpiration);

            return Json(new AjaxReturnModel<bool, string>(true, null), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the store form. With an id, it loads the existing store and returns the API's
        /// failure message if the load fails. Without an id, it prepares a new store under parentId
        /// (0 for the root) and asks the API for the next serial number under that parent.
        /// </summary>
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14050, 14051 })]
        public async Task<ActionResult> Save(int? id, int? parentId)
        {
            StoreModel model;

            if (id != null)
            {
                var response = await _apiInventoryService.GetStore(id);
                if (!response.IsSucceded)
                    return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);

                model = response.Response;
            }
            else
            {
                model = new StoreModel();
                model.ParentId = parentId ?? 0;
                WebApiResponse<string> lastNo = await _apiInventoryService.GetNextStoreSerialNo(parentId);
                model.StoreSerial = lastNo.Response;
            }

            // A new or edited store at root level (parent 0 or null) sets HideForNodeBase, which
            // the _StoreData partial reads.
            if (parentId == 0 || parentId == null)
            {
                ViewBag.HideForNodeBase = true;
            }
            ViewBag.ShowDataDiv = true;


            return PartialView("_StoreData", model);
        }

        /// <summary>
        /// Persists the form. A null ParentId is stored as 0, the value the tree reads use for the
        /// root. A non-null StoreCode means edit; otherwise the store is added.
        /// </summary>
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14050, 14051, 14053 })]
        public async Task<ActionResult> Save(StoreModel model)
        {
            if (!ModelState.IsValid)
                return Json(new AjaxReturnModel<bool, string>(false, GetModelError()));
            try
            {
                if (model.ParentId == null)
                    model.ParentId = 0;

                if (model.StoreCode != null)
                {
                    var resultAPI = await _apiInventoryService.EditStore(model, model.StoreCode);
                    return
                        resultAPI.IsSucceded ? Json(new AjaxReturnModel<bool, string>(true, ValidationMessageRes.SaveSuccess)) : ResponseFailedMessage<InventoryCommonRes>(resultAPI.Message, resultAPI.StatusCode);
                }

                else
                {

                    //Check For Srore For Licence Vlaidation===//

                    BranchLicenseSetupRepository branchLicenseRepository = new BranchLicenseSetupRepository(AppConnectionString);
                    // The branch license is read directly through the repository for the currently
                    // selected branch, with a missing branch id treated as 0.
                    BranchModel branchLicense = branchLicenseRepository.GetBranchLicenseByClientCode(ClientCode, CommonHelper.SelectedBranch.BranchId.GetValueOrDefault(), true);

                    int currentInvStoreCount = branchLicense.InvStoreCount;
                    int allowedInvStoreCount = Convert.ToInt32(branchLicense.InventoryBranchCountLicense);
                    // The extra allowance stays 0 when the above-license field is null or empty.
                    int allowedInvStoreAboveCount = 0;
                    if (!string.IsNullOrEmpty(branchLicense.InventoryBranchCountAboveLicense))
                    {
                        allowedInvStoreAboveCount = Convert.ToInt32(branchLicense.InventoryBranchCountAboveLicense);
                    }

                    // Adding is refused once the current count reaches the base plus the extra
                    // allowance. Example: 5 existing stores, a base license of 5 and an empty
                    // extra field give 5 >= 5 + 0, so the max-stores message is returned and the
                    // API is not called.
                    if (currentInvStoreCount >= (allowedInvStoreCount + allowedInvStoreAboveCount))
                    {
                        return Json(new AjaxReturnModel<bool, string>(false, InventoryCommonRes.MsgYouReachedMaxAllowedStores));
                    }
                    var resultAPI = await _apiInventoryService.AddStore(model);
                    return resultAPI.IsSucceded ? Json(new AjaxReturnModel<bool, string>(true, ValidationMessageRes.SaveSuccess)) : ResponseFailedMessage<InventoryCommonRes>(resultAPI.Message, resultAPI.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and falls through to the generic failure result, so the
                // client always gets an AjaxReturnModel.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Store Error");
            }

            return Json(new AjaxReturnModel<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        /// <summary>
        /// Deletes through the API. An API failure returns its message; a thrown exception is
        /// logged and answered with the general error.
        /// </summary>
        [HttpPost]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 14052 })]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var resultAPI = await _apiInventoryService.RemoveStore(id);
                return resultAPI.IsSucceded
                    ? Json(new AjaxReturnModel<bool, string>(true, ValidationMessageRes.DeleteSuccess))
                    : ResponseFailedMessage<InventoryCommonRes>(resultAPI.Message, resultAPI.StatusCode);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Store Error");
            }

            return Json(new AjaxReturnModel<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        #region Index Method

        /// <summary>
        /// Returns the full store list as the API sent it, or the API's failure message.
        /// </summary>
        public async Task<ActionResult> GetStore()
        {
            var response = await _apiInventoryService.GetStore();
            if (!response.IsSucceded)
                return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
            return Json(response.Response, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Cost center tree read from the LookupRepository on ConnectionString, one level per call
        /// keyed by IntMyFather, with null id meaning 0. Expansion is read from
        /// "ItemGroup"-prefixed cache keys. Unlike Store_Read, it has no sorting and does not force
        /// root nodes open.
        /// </summary>
        public ActionResult GetChartOfAccounts_Read([DataSourceRequest] DataSourceRequest request, int? id)
        {
            var repository = new LookupRepository(ConnectionString, CurrentLanguage);
            var response = repository.GetChartOfCostCenters();

            if (!id.HasValue)
                id = 0;
            var lstResult = response
                            .Where(p => p.IntMyFather == id)
                            .Select(tree => new TreeViewFolderModel
                            {
                                FolderName = CurrentLanguage == Languages.Arabic ? tree.Arabic_Name : tree.Name,
                                ParentID = tree.IntMyFather,
                                id = tree.IntCostCenterCode,
                                hasChildren = response.Any(x => x.IntMyFather == tree.IntCostCenterCode),
                                imageUrl = Url.Content("~/Content/treeview/TreeIcon.png"),
                                expanded = (HttpContext.Cache.Get(string.Format("ItemGroup{0}", tree.IntCostCenterCode)) == null ? false : true)
                            })
                            .ToList();


            return Json(lstResult, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Opens the store report filtered by the given store id, as a partial for Ajax calls and
        /// as a full page otherwise.
        /// </summary>
        public ActionResult StorReportDetails(int id)
        {
            ViewBag.Filter = id;
            if (Request.IsAjaxRequest())
            {
                return PartialView("Report");
            }
            return View("Report");
        }

        #endregion

        /// <summary>
        /// Same one-level filtering as Store_Read, with no sorting, for a dropdown tree. Each label
        /// is prefixed with the serial, so serial "12" and name "Main" give "12 - Main".
        /// </summary>
        public async Task<ActionResult> Store_ReadForDropDownTree([DataSourceRequest] DataSourceRequest request, int? id)
        {
            var resultAPI = await _apiInventoryService.GetStore();
            var response = resultAPI;
            if (response.Response == null)
            {
                return Json(new List<TreeViewFolderModel>(), JsonRequestBehavior.AllowGet);
            }

            if (!id.HasValue)
                id = 0;

            var lstResult = response.Response
                            .Where(p => p.ParentId == id)
                            .Select(tree => new TreeViewFolderModel
                            {
                                FolderName = tree.StoreSerial + " - " + (CurrentLanguage == Languages.Arabic ? tree.Arabic_Name : tree.Name),
                                ModificationDate = tree.Audit.ModificationDate ?? tree.Audit.CreationDate,
                                ParentID = tree.ParentId,
                                id = tree.StoreCode,
                                hasChildren = response.Response.Any(x => x.ParentId == tree.StoreCode),
                                imageUrl = Url.Content("~/Content/treeview/TreeIcon.png"),
                                expanded = (HttpContext.Cache.Get("Store" + tree.StoreSerial) == null ? false : true)
                            })
                            .ToList();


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
