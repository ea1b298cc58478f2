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
    /// The system menus and their modules (tables SystemMenu, SystemMenuModule) for the system menu screen, and
    /// the next free codes of the rows that screen writes (privileges, privilege actions, API end points, e-mail
    /// templates), with Dapper. The menu codes are given, not identities: a new menu takes the next code.
    /// </summary>
    public class SystemMenuRepository : BaseRepository
    {
        private const string Columns = "m.SystemMenuCode, m.Name, m.Arabic_Name, m.ParentID, m.ControllerName, m.ActionName, m.ImageURL, m.HTTPMethod, m.Sequence, m.IsVisible, m.ShowInPrivilegePage";

        public SystemMenuRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private int Scalar(string sql, object parameters = null)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(sql, parameters);
            }
        }

        private List<SystemMenuModel> Menus(string where, object parameters = null)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SystemMenuModel>("SELECT DISTINCT " + Columns + " FROM SystemMenu m " + where + " ORDER BY m.ParentID, m.Sequence, m.SystemMenuCode", parameters).ToList();
            }
        }

        /// <summary>
        /// The menus of the application modules, without the menus given as excluded.
        /// </summary>
        public List<SystemMenuModel> GetSystemMenuByModuelDetails(List<int> appModuleCodes, List<int> excludedSystemMenuCodes = null)
        {
            var excluded = excludedSystemMenuCodes ?? new List<int>();
            return Menus("JOIN SystemMenuModule sm ON sm.SystemMenuCode = m.SystemMenuCode WHERE sm.AppModuleCode IN @appModuleCodes" +
                (excluded.Count > 0 ? " AND m.SystemMenuCode NOT IN @excluded" : string.Empty),
                new { appModuleCodes = appModuleCodes ?? new List<int>(), excluded });
        }

        public List<SystemMenuModel> GetSystemMenuByListModuelDetails(List<int> appModuleCodes)
        {
            return GetSystemMenuByModuelDetails(appModuleCodes);
        }

        public List<SystemMenuModel> GetSystemMenuDetails()
        {
            return Menus(string.Empty);
        }

        /// <summary>
        /// The menu with the modules it belongs to.
        /// </summary>
        public SystemMenuModel GetById(int id)
        {
            var menu = Menus("WHERE m.SystemMenuCode = @id", new { id }).FirstOrDefault();
            if (menu != null)
            {
                using (var connection = new SqlConnection(ConnectionString))
                {
                    menu.SystemMenuModules = connection.Query<SystemMenuModuleModel>(
                        "SELECT SystemMenuCode, AppModuleCode FROM SystemMenuModule WHERE SystemMenuCode = @id", new { id }).ToList();
                }
            }
            return menu;
        }

        /// <summary>
        /// Adds the menu under the next free code, with its modules, in one transaction; returns the code.
        /// </summary>
        public int Add(SystemMenuModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    int code = connection.ExecuteScalar<int>("SELECT ISNULL(MAX(SystemMenuCode), 0) + 1 FROM SystemMenu WITH (UPDLOCK, HOLDLOCK)", null, transaction);
                    model.SystemMenuCode = code;
                    int written = connection.Execute(
                        "INSERT INTO SystemMenu (SystemMenuCode, Name, Arabic_Name, ParentID, ControllerName, ActionName, ImageURL, HTTPMethod, Sequence, IsVisible, ShowInPrivilegePage) " +
                        "VALUES (@SystemMenuCode, @Name, @Arabic_Name, @ParentID, @ControllerName, @ActionName, @ImageURL, @HTTPMethod, @Sequence, @IsVisible, @ShowInPrivilegePage)",
                        model, transaction);
                    written += SaveModules(connection, transaction, model);
                    transaction.Commit();
                    OperationResult = written;
                    return code;
                }
            }
        }

        /// <summary>
        /// Updates the menu and replaces its modules in one transaction.
        /// </summary>
        public void Edit(SystemMenuModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    int written = connection.Execute(
                        "UPDATE SystemMenu SET Name = @Name, Arabic_Name = @Arabic_Name, ParentID = @ParentID, ControllerName = @ControllerName, ActionName = @ActionName, " +
                        "ImageURL = @ImageURL, HTTPMethod = @HTTPMethod, Sequence = @Sequence, IsVisible = @IsVisible, ShowInPrivilegePage = @ShowInPrivilegePage " +
                        "WHERE SystemMenuCode = @SystemMenuCode", model, transaction);
                    connection.Execute("DELETE FROM SystemMenuModule WHERE SystemMenuCode = @SystemMenuCode", model, transaction);
                    SaveModules(connection, transaction, model);
                    transaction.Commit();
                    OperationResult = written;
                }
            }
        }

        private static int SaveModules(SqlConnection connection, SqlTransaction transaction, SystemMenuModel model)
        {
            int written = 0;
            foreach (var module in model.SystemMenuModules ?? new List<SystemMenuModuleModel>())
            {
                module.SystemMenuCode = model.SystemMenuCode.GetValueOrDefault();
                written += connection.Execute("INSERT INTO SystemMenuModule (SystemMenuCode, AppModuleCode) VALUES (@SystemMenuCode, @AppModuleCode)", module, transaction);
            }
            return written;
        }

        /// <summary>
        /// 1 when the menu belongs to the module, else 0.
        /// </summary>
        public int SystemMenuModuleCode(int systemMenuCode, int appModuleCode)
        {
            return Scalar("SELECT COUNT(1) FROM SystemMenuModule WHERE SystemMenuCode = @systemMenuCode AND AppModuleCode = @appModuleCode", new { systemMenuCode, appModuleCode });
        }

        /// <summary>
        /// The highest sequence of the menus under the parent (0 when it has none).
        /// </summary>
        public int GetSequence(int parentID)
        {
            return Scalar("SELECT ISNULL(MAX(Sequence), 0) FROM SystemMenu WHERE ParentID = @parentID", new { parentID });
        }

        /// <summary>
        /// The next free privilege code of a module's block, which runs from oldPrivilegeCode up to newPrivilegeCode.
        /// </summary>
        public int GetNewPrivilegeId(int oldPrivilegeCode, int newPrivilegeCode)
        {
            return Scalar("SELECT ISNULL(MAX(ID), @oldPrivilegeCode) + 1 FROM SecurityPrivilege WHERE ID >= @oldPrivilegeCode AND ID < @newPrivilegeCode",
                new { oldPrivilegeCode, newPrivilegeCode });
        }

        public int GetNewSecurityPrivilegeActionsId()
        {
            return Scalar("SELECT ISNULL(MAX(ID), 0) + 1 FROM SecurityPrivilegeActions");
        }

        public int GetMaxSecurityPrivEndPointId()
        {
            return Scalar("SELECT ISNULL(MAX(Id), 0) + 1 FROM SecurityPrivilegeEndPoints");
        }

        public int GetSecurityPrivEndPointsDetailId()
        {
            return Scalar("SELECT ISNULL(MAX(Id), 0) + 1 FROM SecurityPrivilegeEndPointsDetails");
        }

        public int GetNewEmailTemplateTypeCode()
        {
            return Scalar("SELECT ISNULL(MAX(EmailTemplateTypeCode), 0) + 1 FROM EmailTemplateType");
        }

        public int GetNewEmailTemplateCode()
        {
            return Scalar("SELECT ISNULL(MAX(EmailTemplateCode), 0) + 1 FROM EmailTemplate");
        }

        /// <summary>
        /// Writes the privileges in one transaction; returns the rows written.
        /// </summary>
        public int SaveSecurityPrivilege(List<SecurityPrivilegeModel> privileges)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    int written = connection.Execute(
                        "INSERT INTO SecurityPrivilege (ID, DescriptionAR, DescriptionEN, SystemMenuCode, PrivilegeType) VALUES (@ID, @DescriptionAR, @DescriptionEN, @SystemMenuCode, @PrivilegeType)",
                        privileges ?? new List<SecurityPrivilegeModel>(), transaction);
                    transaction.Commit();
                    OperationResult = written;
                    return written;
                }
            }
        }
    }
}
