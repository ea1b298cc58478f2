/*
 * Manages which stores each security user may access. Index lists security groups for picking a
 * user. StoreTree_Read builds a store tree one level at a time, with the user's current stores
 * checked. Save sends the user's full set of checked stores to the inventory API, not just the
 * changes. StoreIdzForUser returns the same store codes that the tree uses for its check marks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using BLL.Common;
using ERPWeb.Areas.Inventory.IServices;
using ERPWeb.Controllers;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.ERP.INV;
using Models.ERP.Resources.INV;
using SST.Integration.Dto;


namespace ERPWeb.Areas.Inventory.Controllers
{
    public class StoreUserPrivilegeController : BaseController
    {
        private readonly IApiInventoryService _apiInventoryService;

        public StoreUserPrivilegeController(IApiInventoryService apiInventoryService)
        {
            _apiInventoryService = apiInventoryService;
        }

        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { SecurityPrivilege.StoreUserPrivilege_Index })]
        public ActionResult Index()
        {
            SecurityGroupRepository repositorySecurityGroup = new SecurityGroupRepository(ConnectionString, CurrentLanguage);
            ViewBag.Groups = repositorySecurityGroup.GetAll(CurrentUser.UserCode);
            return View();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { SecurityPrivilege.StoreUserPrivilege_Save })]
        [AcceptVerbs(HttpVerbs.Post)]
        [JsonFilter(Param = "storeIdList", JsonDataType = typeof(List<int>))]
        public async Task<ActionResult> Save(List<int> storeIdList, int? userCode)
        {
            try
            {
                WebApiResponse<IList<StoreModel>> listStore = await _apiInventoryService.GetStore();
                // Posted IDs are kept only if they match an existing store code, so unknown IDs
                // are dropped. Each matching store record appears once however often its ID was
                // posted. For example, posting [3, 3, 99] against stores 1 to 5 yields [3]. A null
                // storeIdList throws here and ends in the logged general error.
                List<int?> listStoreCode = listStore.Response.Where(p => storeIdList.Contains(p.StoreCode.GetValueOrDefault())).Select(p=>p.StoreCode).ToList();
                List<StoreUserPrivilegeModel> listStoreUserPrivilege = new List<StoreUserPrivilegeModel>();
                foreach (var storeCode in listStoreCode)
                {

                    // A missing userCode becomes 0 here and in the API call.
                    listStoreUserPrivilege.Add(new StoreUserPrivilegeModel
                    {
                        SecurityUserCode =userCode.GetValueOrDefault(),
                        StoreCode = storeCode.GetValueOrDefault()
                    });
                }
                // The list is sent even when empty, which is the case when every store was
                // unchecked.
                WebApiResponse<List<StoreUserPrivilegeModel>> response = await _apiInventoryService.SaveStoreUserPrivilege(listStoreUserPrivilege, userCode.GetValueOrDefault());
                if (response.IsSucceded)
                {
                    return Json(new Tuple<bool, string>(true, ValidationMessageRes.SaveSuccess));
                }
                return ResponseFailedMessage<InventoryCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                // Logged failures fall through to the general-error JSON below.
                global::BLL.Base.LogInterface.WriteLog(ex.ToString(), global::BLL.Base.LogInterface.LogCategory.General, "Save Store Privilege Error");
            }
            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        /// <summary>
        /// Returns the store codes already granted to the user as a JSON array.
        /// </summary>
        public async Task<ActionResult> StoreIdzForUser(int userId)
        {
            WebApiResponse<List<int>> treeStoreIdz = await _apiInventoryService.GetStoreIdz(userId);
            return Json(treeStoreIdz.Response, JsonRequestBehavior.AllowGet);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { SecurityPrivilege.StoreUserPrivilege_Index })]
        public async Task<ActionResult> StoreTree_Read([DataSourceRequest] DataSourceRequest request, int? id, int? userId)
        {
            // The Kendo TreeView asks for root nodes without an id, so roots are the stores whose
            // ParentId is 0.
            if (!id.HasValue)
                id = 0;
            List<int> storeIdz = new List<int>();
            // Without a userId the list stays empty and no node is checked.
            if (userId.HasValue)
            {
                WebApiResponse<List<int>> storeIdzForUser = await _apiInventoryService.GetStoreIdz(userId.Value);
                storeIdz.AddRange(storeIdzForUser.Response);
            }
            WebApiResponse<IList<StoreModel>> response = await _apiInventoryService.GetStore();
            // Only the children of the requested node are returned. hasChildren scans the whole
            // store list so the tree can offer expansion and fetch the next level on demand. A
            // store with no modification date shows its creation date instead.
            List<TreeViewFolderModel> lstResult = response.Response.Where(p => p.ParentId == id).Select(tree => new TreeViewFolderModel
            {
                CreationDate = tree.Audit.CreationDate,
                CreationDateHijri = tree.Audit.CreationDateHijri,
                ModificationDate = tree.Audit.ModificationDate ?? tree.Audit.CreationDate,
                FolderName = CurrentLanguage == Languages.Arabic ? tree.Arabic_Name : tree.Name,
                ModificationDateHijri = tree.Audit.ModificationDateHijri,
                ParentID = tree.ParentId,
                id = tree.StoreCode,
                hasChildren = response.Response.Any(x => x.ParentId == tree.StoreCode),
                imageUrl = Url.Content("~/Content/treeview/TreeIcon.png"),
                expanded = true,
                isChecked = userId.HasValue && storeIdz.Contains(tree.StoreCode.GetValueOrDefault()),
            }).ToList();
            return Json(lstResult, JsonRequestBehavior.AllowGet);
        }
    }
}
