using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The privileges of one menu, and the menus a user may open looked up by name or code.
    /// </summary>
    public partial class SecurityRepository
    {
        /// <summary>
        /// Every privilege of the menu, its screen first.
        /// </summary>
        public List<SecurityPrivilegeModel> GetPrivilegeByMenuCode(int systemMenuCode)
        {
            return QueryPrivileges("WHERE p.SystemMenuCode = @systemMenuCode", new { systemMenuCode });
        }

        /// <summary>
        /// The privileges of the menu's actions (not its screen).
        /// </summary>
        public List<SecurityPrivilegeModel> GetSecurityPrivilegesBySystemMenuCode(int systemMenuCode)
        {
            return QueryPrivileges("WHERE p.SystemMenuCode = @systemMenuCode AND p.PrivilegeType = @type", new { systemMenuCode, type = (byte)Privilage.List });
        }

        /// <summary>
        /// Adds the privilege under the next free code when it has none.
        /// </summary>
        public void AddSecurityPrivilege(SecurityPrivilegeModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (model.ID <= 0)
                    model.ID = connection.ExecuteScalar<int>("SELECT ISNULL(MAX(ID), 0) + 1 FROM SecurityPrivilege");
                OperationResult = connection.Execute(
                    "INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN, SystemMenuCode, PrivilegeType) VALUES (@ID, @DescriptionAR, @DescriptionEN, @SystemMenuCode, @PrivilegeType)",
                    model);
            }
        }

        /// <summary>
        /// Updates the privilege's descriptions.
        /// </summary>
        public void UpdateSecurityPrivilege(SecurityPrivilegeModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE SecurityPrivilege SET DescriptionAR = @DescriptionAR, DescriptionEN = @DescriptionEN WHERE ID = @ID", model);
            }
        }

        /// <summary>
        /// The menus the user may open whose Arabic or English name holds the text.
        /// </summary>
        public List<SystemMenuModel> GetSystemMenusForBoard(int userCode, string filter)
        {
            var menus = GetSystemMenusForBoard(userCode).Where(p => !string.IsNullOrEmpty(p.ControllerName));
            if (!string.IsNullOrWhiteSpace(filter))
            {
                string text = filter.Trim();
                menus = menus.Where(p => (p.Name ?? string.Empty).IndexOf(text, System.StringComparison.OrdinalIgnoreCase) >= 0 || (p.Arabic_Name ?? string.Empty).Contains(text));
            }
            return menus.ToList();
        }

        /// <summary>
        /// The menu when the user may open it, else null.
        /// </summary>
        public SystemMenuModel GetSystemMenu(int userCode, int systemMenuCode)
        {
            return GetSystemMenusForBoard(userCode).FirstOrDefault(p => p.SystemMenuCode == systemMenuCode);
        }
    }
}
