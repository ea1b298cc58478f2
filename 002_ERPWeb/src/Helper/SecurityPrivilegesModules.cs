/*
 * Builds Kendo tree view items from the security menu table for privilege-assignment screens, and
 * decides whether a node counts as checked. Each public builder reloads the shared static menu and
 * privilege lists under a single lock, then walks the tree recursively. The private helpers read
 * those statics, so they must run inside that lock after the reload. Node ids encode the menu code
 * and the menu's Screen privilege id as "menuCode-privilegeId".
 */
using BLL.Common;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace ERPWeb.Helper
{
    public class SecurityPrivilegesModules
    {
        /// <summary>
        /// Shared across all requests and overwritten on every builder call.
        /// </summary>
        public static List<SystemMenuModel> SystemMenus { get; set; }

        public static List<SecurityPrivilegeModel> MenuPrivilages { get; set; }
        /// <summary>
        /// Serialises reloading and reading the shared lists so one call cannot swap them while
        /// another is walking the tree.
        /// </summary>
        private static readonly object SyncRoot = new object();
        /// <summary>
        /// Uses visible menus only and adds no privilege leaves, so the ids follow the
        /// "menuCode-privilegeId" form.
        /// </summary>
        public static List<TreeViewItemModel> GetSysMenuAppModuelItems(int? parentId
            , string imgUrl = "Content/Images/orgItemIcon.png", int? systemMenuId = 0)
        {
            lock (SyncRoot)
            {
            var treeviewItems = new List<TreeViewItemModel>();
            SecurityRepository Repository = new SecurityRepository(CommonHelper.BranchAppConnection, Languages.English);
            SystemMenus = Repository.GetAllSystemMenusVIsible();
            MenuPrivilages = Repository.GetAllSecurityPrivileges();
            // Only the top-level menu whose code equals systemMenuId becomes a root. The default
            // of 0 matches a menu coded 0, if one exists.
            var rootMenus = SystemMenus.Where(c => c.ParentID == null && c.SystemMenuCode == systemMenuId);
            foreach (var rootMenu in rootMenus)
            {
                var PrivilegeMenu = MenuPrivilages.FirstOrDefault(c => (c.SystemMenuCode == rootMenu.SystemMenuCode && c.PrivilegeType == (byte)Privilage.Screen));
                var privilege = new TreeViewItemModel
                {
                    Id = (PrivilegeMenu != null) ? rootMenu.SystemMenuCode + "-" + PrivilegeMenu.ID : rootMenu.SystemMenuCode + "-",
                    Text = CultureHelper.GetCurrentCulture() != "ar" ? rootMenu.Name : rootMenu.Arabic_Name,
                    ImageUrl = imgUrl,
                    Expanded = true

                };
                InsertMenuNodeChilds(ref privilege, SystemMenus.Where(c =>
                          c.ParentID == rootMenu.SystemMenuCode)
                          .ToList(), imgUrl);
                treeviewItems.Add(privilege);
            }
            return treeviewItems;
            }

        }
        /// <summary>
        /// Uses all menus, not only visible ones, and then hangs List-type privileges under every
        /// leaf menu.
        /// </summary>
        public static List<TreeViewItemModel> GetSysMenuPrivilagesItems(int? parentId
            , string imgUrl = "Content/Images/orgItemIcon.png", int? systemMenuId = 0)
        {
            lock (SyncRoot)
            {

            var treeviewItems = new List<TreeViewItemModel>();
            SecurityRepository Repository = new SecurityRepository(CommonHelper.BranchAppConnection, Languages.English);
            SystemMenus = Repository.GetAllSystemMenus();
            MenuPrivilages = Repository.GetAllSecurityPrivileges();
            var rootMenus = SystemMenus.Where(c => c.ParentID == null && c.SystemMenuCode == systemMenuId);
            foreach (var rootMenu in rootMenus)
            {
                var PrivilegeMenu = MenuPrivilages.FirstOrDefault(c => (c.SystemMenuCode == rootMenu.SystemMenuCode && c.PrivilegeType == (byte)Privilage.Screen));
                var privilege = new TreeViewItemModel
                {
                    Id = (PrivilegeMenu != null) ? rootMenu.SystemMenuCode + "-" + PrivilegeMenu.ID : rootMenu.SystemMenuCode + "-",
                    Text = CultureHelper.GetCurrentCulture() != "ar" ? rootMenu.Name : rootMenu.Arabic_Name,
                    ImageUrl = imgUrl,
                    Expanded = true

                };
                InsertMenuNodeChilds(ref privilege, SystemMenus.Where(c =>
                          c.ParentID == rootMenu.SystemMenuCode)
                          .ToList(), imgUrl);
                treeviewItems.Add(privilege);
            }
            // Runs after the whole menu tree is built so that the leaves found are true leaf
            // menus.
            InsertLeafNodesPrivilages(ref treeviewItems, imgUrl);
            return treeviewItems;
            }


        }

        /// <summary>
        /// Depth-first recursion. It assumes ParentID links form a tree, because a chain that loops
        /// back would never end.
        /// </summary>
        private static void InsertMenuNodeChilds(ref TreeViewItemModel rootNode, List<SystemMenuModel> childsInDespth, string imgUrl)
        {
            if (childsInDespth.Count == 0)
                return;


            foreach (var child in childsInDespth)
            {

                var PrivilegeMenu = MenuPrivilages.FirstOrDefault(c => (c.SystemMenuCode == child.SystemMenuCode && c.PrivilegeType == (byte)Privilage.Screen));
                var childOrdering = new TreeViewItemModel
                {
                    Id = (PrivilegeMenu != null) ? child.SystemMenuCode + "-" + PrivilegeMenu.ID : child.SystemMenuCode + "-"
                      ,
                    Text = CultureHelper.GetCurrentCulture() != "ar" ? child.Name : child.Arabic_Name,
                    ImageUrl = imgUrl,
                    Expanded = !child.ParentID.HasValue
                };

                rootNode.Items.Add(childOrdering);

                InsertMenuNodeChilds(ref childOrdering, SystemMenus.Where(c =>
                     c.ParentID == child.SystemMenuCode).ToList(), imgUrl);


            }

        }
        /// <summary>
        /// A parent counts as checked only when all its descendants are. A leaf matches when its
        /// whole id equals a privilege ID, which fits the plain-id privilege leaves.
        /// </summary>
        public static bool IsChecked(TreeViewItem item, List<SecurityPrivilegeModel> privileges)
        {

            if (item.Items.Any())
                return item.Items.All(children => IsChecked(children, privileges));
            else
            {
                return privileges.Any(m => m.ID.ToString() == item.Id);
            }
        }
        /// <summary>
        /// Leaves are compared on the part after '-', so "12-305" matches privilege 305 and "12-"
        /// never matches. An id without '-' throws.
        /// </summary>
        public static bool IsModuelChecked(TreeViewItem item, List<SecurityPrivilegeModel> privileges)
        {

            if (item.Items.Any())
                return item.Items.All(children => IsModuelChecked(children, privileges));
            else
            {
                return privileges.Any(m => m.ID.ToString() == item.Id.Split('-')[1]);
            }
        }
        private static void InsertLeafNodesPrivilages(ref List<TreeViewItemModel> nodesList, string imgUrl)
        {

            var leafnodesList = new List<TreeViewItemModel>();

            // Leaves are collected before any child is added, so newly added privilege nodes are
            // not revisited.
            GetLeafNodes(nodesList, ref leafnodesList);

            foreach (var item in leafnodesList)
            {
                var SplitedPrivilage = item.Id.Split('-');
                // The menu code is the part before '-' in the node id.
                var nodePrivilage = SplitedPrivilage[0];
                var privilages = MenuPrivilages.Where(c => c.SystemMenuCode == Convert.ToInt32(nodePrivilage) && c.PrivilegeType == (byte)Privilage.List).ToList();
                foreach (var privilage in privilages)
                {

                    // A privilege whose description equals the menu node's own text is skipped.
                    if (item.Text == (CultureHelper.GetCurrentCulture() != "ar" ? privilage.DescriptionEN : privilage.DescriptionAR))
                    {
                        continue;
                    }
                    var childPrivilage = new TreeViewItemModel()
                    {
                        Id = privilage.ID.ToString(),
                        Text = CultureHelper.GetCurrentCulture() != "ar" ? privilage.DescriptionEN : privilage.DescriptionAR,
                        ImageUrl = imgUrl,
                    };
                    item.Items.Add(childPrivilage);


                }


            }
        }


        /// <summary>
        /// Collects nodes with no children, depth-first, in tree order.
        /// </summary>
        private static void GetLeafNodes(List<TreeViewItemModel> nodes, ref List<TreeViewItemModel> leaves)
        {
            foreach (var node in nodes)
            {
                var children = node.Items.ToList();
                if (children.Any())
                {
                    GetLeafNodes(children, ref leaves);
                }



                else
                    leaves.Add(node);
            }
        }
    }
}
