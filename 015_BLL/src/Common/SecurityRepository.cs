using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The system menus, the privileges and who holds them (tables SystemMenu, SystemMenuModule,
    /// SecurityPrivilege, SecurityGroupDetail, SecurityUserDetail) on SQL Server, with Dapper. A user holds the
    /// privileges given to them in SecurityUserDetail and those of their group (SecurityUser.SecurityGroupCode)
    /// in SecurityGroupDetail.
    /// </summary>
    public partial class SecurityRepository : BaseRepository
    {
        private const string MenuColumns = "m.SystemMenuCode, m.Name, m.Arabic_Name, m.ParentID, m.ControllerName, m.ActionName, m.ImageURL, m.HTTPMethod, m.Sequence, m.IsVisible, m.ShowInPrivilegePage";

        private const string PrivilegeColumns = "p.ID, p.DescriptionAR, p.DescriptionEN, p.SystemMenuCode, p.PrivilegeType";

        private const string UserPrivilegeIds = "SELECT ud.PrivilegeID FROM SecurityUserDetail ud WHERE ud.SecurityUserID = @userCode " +
            "UNION SELECT gd.PrivilegeID FROM SecurityGroupDetail gd JOIN SecurityUser u ON u.SecurityGroupCode = gd.SecurityGroupID WHERE u.SecurityUserCode = @userCode";

        public SecurityRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private List<SystemMenuModel> QueryMenus(string where, object parameters = null)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SystemMenuModel>("SELECT " + MenuColumns + " FROM SystemMenu m " + where + " ORDER BY m.ParentID, m.Sequence, m.SystemMenuCode", parameters).ToList();
            }
        }

        private List<SecurityPrivilegeModel> QueryPrivileges(string where, object parameters = null)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityPrivilegeModel>("SELECT " + PrivilegeColumns + " FROM SecurityPrivilege p " + where + " ORDER BY p.SystemMenuCode, p.PrivilegeType, p.ID", parameters).ToList();
            }
        }

        /// <summary>
        /// The code of a privilege as the privilege trees post it: "menu-privilege" for a menu node, the
        /// privilege alone for a leaf; null when it names no privilege.
        /// </summary>
        private static int? ParsePrivilege(string privilege)
        {
            if (string.IsNullOrWhiteSpace(privilege)) return null;
            string code = privilege.Contains("-") ? privilege.Substring(privilege.LastIndexOf('-') + 1) : privilege;
            return int.TryParse(code.Trim(), out int id) ? id : (int?)null;
        }

        public List<SystemMenuModel> GetAllSystemMenus()
        {
            return QueryMenus(string.Empty);
        }

        public List<SystemMenuModel> GetAllSystemMenusVIsible()
        {
            return QueryMenus("WHERE m.IsVisible = 1");
        }

        public SystemMenuModel GetSystemMenu(int systemMenuCode)
        {
            return QueryMenus("WHERE m.SystemMenuCode = @systemMenuCode", new { systemMenuCode }).FirstOrDefault();
        }

        public List<SecurityPrivilegeModel> GetAllSecurityPrivileges()
        {
            return QueryPrivileges(string.Empty);
        }

        /// <summary>
        /// The visible menus the user may open: those whose screen privilege the user holds, and those that
        /// have no screen privilege.
        /// </summary>
        public List<SystemMenuModel> GetSystemMenusForBoard(int userCode)
        {
            return QueryMenus("WHERE m.IsVisible = 1 AND (NOT EXISTS (SELECT 1 FROM SecurityPrivilege sp WHERE sp.SystemMenuCode = m.SystemMenuCode AND sp.PrivilegeType = 1) " +
                "OR EXISTS (SELECT 1 FROM SecurityPrivilege sp WHERE sp.SystemMenuCode = m.SystemMenuCode AND sp.PrivilegeType = 1 AND sp.ID IN (" + UserPrivilegeIds + ")))",
                new { userCode });
        }

        /// <summary>
        /// The menus that open a screen, for the menu filter of the audit searches.
        /// </summary>
        public List<SystemMenuModel> GetSystemMenusForSearch()
        {
            return QueryMenus("WHERE m.ControllerName IS NOT NULL AND m.ControllerName <> ''");
        }

        /// <summary>
        /// The top menus (the modules of the menu tree) shown on the privilege page to the user who holds them.
        /// </summary>
        public List<SystemMenuModel> GetSystemMenusForPrivilege(int userCode)
        {
            return QueryMenus("WHERE m.ParentID IS NULL AND m.ShowInPrivilegePage = 1 AND (NOT EXISTS (SELECT 1 FROM SecurityPrivilege sp WHERE sp.SystemMenuCode = m.SystemMenuCode AND sp.PrivilegeType = 1) " +
                "OR EXISTS (SELECT 1 FROM SecurityPrivilege sp WHERE sp.SystemMenuCode = m.SystemMenuCode AND sp.PrivilegeType = 1 AND sp.ID IN (" + UserPrivilegeIds + ")))",
                new { userCode });
        }

        /// <summary>
        /// The top menus shown on the privilege page, for the menu-module screen.
        /// </summary>
        public List<SystemMenuModel> GetSystemMenusForAppModuel()
        {
            return QueryMenus("WHERE m.ParentID IS NULL AND m.ShowInPrivilegePage = 1");
        }

        /// <summary>
        /// The screen privileges of the menus that belong to the application module.
        /// </summary>
        public List<SecurityPrivilegeModel> GetSecurityPrivilegesByModuel(int appModuleCode)
        {
            return QueryPrivileges("WHERE p.PrivilegeType = 1 AND p.SystemMenuCode IN (SELECT SystemMenuCode FROM SystemMenuModule WHERE AppModuleCode = @appModuleCode)",
                new { appModuleCode });
        }

        /// <summary>
        /// The privileges given to the group.
        /// </summary>
        public List<SecurityPrivilegeModel> GetSecurityGroupPrivileges(int groupId)
        {
            return QueryPrivileges("WHERE p.ID IN (SELECT PrivilegeID FROM SecurityGroupDetail WHERE SecurityGroupID = @groupId)", new { groupId });
        }

        /// <summary>
        /// The privileges given to the user within the group.
        /// </summary>
        public List<SecurityPrivilegeModel> GetSecurityUserPrivileges(int userId, int groupId)
        {
            return QueryPrivileges("WHERE p.ID IN (SELECT PrivilegeID FROM SecurityUserDetail WHERE SecurityUserID = @userId AND SecurityGroupID = @groupId)",
                new { userId, groupId });
        }

        public List<SecurityGroupDetailModel> GetSecurityGroupDetail(int groupId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityGroupDetailModel>(
                    "SELECT SecurityGroupID, PrivilegeID, CreationDate, CreatedBy FROM SecurityGroupDetail WHERE SecurityGroupID = @groupId ORDER BY PrivilegeID",
                    new { groupId }).ToList();
            }
        }

        public List<SecurityUserDetailModel> GetSecurityUserDetail(int userId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserDetailModel>(
                    "SELECT SecurityUserID, SecurityGroupID, PrivilegeID, CreationDate, CreatedBy FROM SecurityUserDetail WHERE SecurityUserID = @userId ORDER BY PrivilegeID",
                    new { userId }).ToList();
            }
        }

        /// <summary>
        /// Takes the privilege from the group.
        /// </summary>
        public void ClearGroupPrivilage(string privilege, int groupId)
        {
            int? privilegeId = ParsePrivilege(privilege);
            if (privilegeId == null) { OperationResult = 0; return; }
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM SecurityGroupDetail WHERE SecurityGroupID = @groupId AND PrivilegeID = @privilegeId",
                    new { groupId, privilegeId });
            }
        }

        /// <summary>
        /// Takes the privilege from the user.
        /// </summary>
        public void ClearUserPrivilage(string privilege, int userId)
        {
            int? privilegeId = ParsePrivilege(privilege);
            if (privilegeId == null) { OperationResult = 0; return; }
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM SecurityUserDetail WHERE SecurityUserID = @userId AND PrivilegeID = @privilegeId",
                    new { userId, privilegeId });
            }
        }

        /// <summary>
        /// Gives the privilege to the group, unless it holds it already.
        /// </summary>
        public void AddGroupPrivilege(int groupId, string privilege, DateTime creationDate, int createdBy)
        {
            int? privilegeId = ParsePrivilege(privilege);
            if (privilegeId == null) { OperationResult = 0; return; }
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "IF NOT EXISTS (SELECT 1 FROM SecurityGroupDetail WHERE SecurityGroupID = @groupId AND PrivilegeID = @privilegeId) " +
                    "INSERT INTO SecurityGroupDetail (SecurityGroupID, PrivilegeID, CreationDate, CreatedBy) VALUES (@groupId, @privilegeId, @creationDate, @createdBy)",
                    new { groupId, privilegeId, creationDate, createdBy });
            }
        }

        /// <summary>
        /// Gives the privilege to the user within the group, unless the user holds it already.
        /// </summary>
        public void AddUserPrivilege(int groupId, string privilege, int userId, DateTime creationDate, int createdBy)
        {
            int? privilegeId = ParsePrivilege(privilege);
            if (privilegeId == null) { OperationResult = 0; return; }
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "IF NOT EXISTS (SELECT 1 FROM SecurityUserDetail WHERE SecurityUserID = @userId AND PrivilegeID = @privilegeId) " +
                    "INSERT INTO SecurityUserDetail (SecurityUserID, SecurityGroupID, PrivilegeID, CreationDate, CreatedBy) VALUES (@userId, @groupId, @privilegeId, @creationDate, @createdBy)",
                    new { userId, groupId, privilegeId, creationDate, createdBy });
            }
        }
    }
}
