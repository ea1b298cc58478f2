using System.Data.SqlClient;
using Dapper;

namespace BLL.Common
{
    /// <summary>
    /// The menu-module screen's members: which modules a system menu belongs to (table SystemMenuModule). The
    /// menu comes as the privilege tree posts it, "menuCode-privilegeId".
    /// </summary>
    public partial class AppModuleRepository
    {
        private static int? MenuCode(string systemMenu)
        {
            if (string.IsNullOrWhiteSpace(systemMenu)) return null;
            string code = systemMenu.Contains("-") ? systemMenu.Substring(0, systemMenu.IndexOf('-')) : systemMenu;
            return int.TryParse(code.Trim(), out int value) ? value : (int?)null;
        }

        public void ClearSystemMenuModule(string systemMenu, int appModuleCode)
        {
            int? systemMenuCode = MenuCode(systemMenu);
            if (systemMenuCode == null) { OperationResult = 0; return; }
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM SystemMenuModule WHERE SystemMenuCode = @systemMenuCode AND AppModuleCode = @appModuleCode",
                    new { systemMenuCode, appModuleCode });
            }
        }

        public void AddSystemMenuModule(int appModuleCode, string systemMenu)
        {
            int? systemMenuCode = MenuCode(systemMenu);
            if (systemMenuCode == null) { OperationResult = 0; return; }
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "IF NOT EXISTS (SELECT 1 FROM SystemMenuModule WHERE SystemMenuCode = @systemMenuCode AND AppModuleCode = @appModuleCode) " +
                    "INSERT INTO SystemMenuModule (SystemMenuCode, AppModuleCode) VALUES (@systemMenuCode, @appModuleCode)", new { systemMenuCode, appModuleCode });
            }
        }
    }
}
