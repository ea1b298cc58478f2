using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;
using Models.SSTWebClients;

namespace BLL.Common
{
    /// <summary>
    /// The AppModule table of a branch database on SQL Server, read and written with Dapper: the modules
    /// and the licence state copied from the client's licences.
    /// </summary>
    public partial class AppModuleRepository : BaseRepository
    {
        public AppModuleRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select
        {
            get
            {
                return "SELECT m.AppModuleCode, m.Name, m.Arabic_Name, m." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") +
                    " AS DisplayName, m.IsLicensed, m.LicenseNumber FROM AppModule m ";
            }
        }

        private List<AppModuleModel> Query(string where, object param)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<AppModuleModel>(Select + where, param).ToList();
            }
        }

        public List<AppModuleModel> GetAll()
        {
            return Query("ORDER BY m.AppModuleCode", null);
        }

        /// <summary>
        /// Every module with its licence flag (the application settings and drop-down lists).
        /// </summary>
        public List<AppModuleModel> GetAppModules()
        {
            return GetAll();
        }

        public List<AppModuleModel> GetLicensedAppModules()
        {
            return Query("WHERE m.IsLicensed = 1 ORDER BY m.AppModuleCode", null);
        }

        /// <summary>
        /// The licensed modules that have e-mail template types, for the template levels screen.
        /// </summary>
        public List<AppModuleModel> GetLicensedAppModulesForEmailTemplate(int userCode)
        {
            return Query("WHERE m.IsLicensed = 1 AND EXISTS (SELECT 1 FROM EmailTemplateType t WHERE t.AppModuleCode = m.AppModuleCode) " +
                "ORDER BY m.AppModuleCode", null);
        }

        public AppModuleModel GetById(int id)
        {
            return Query("WHERE m.AppModuleCode = @id", new { id }).FirstOrDefault();
        }

        public int Add(AppModuleModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO AppModule (Name, Arabic_Name, IsLicensed) VALUES (@Name, @Arabic_Name, 0); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                model.AppModuleCode = code;
                return code;
            }
        }

        /// <summary>
        /// Changes the module's names only: the licence comes from the client's licences.
        /// </summary>
        public void Edit(AppModuleModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE AppModule SET Name = @Name, Arabic_Name = @Arabic_Name WHERE AppModuleCode = @AppModuleCode", model);
            }
        }

        /// <summary>
        /// Copies the client's module licences (licensed by client) into the branch database.
        /// </summary>
        public void UpdateAppModulesLicenses(List<AppModuleClientModel> licenses)
        {
            UpdateLicenses(licenses);
        }

        /// <summary>
        /// Copies the branch's own module licences (licensed by branch) into the branch database.
        /// </summary>
        public void UpdateAppModuleBranchLLicenses(List<AppModuleClientModel> licenses)
        {
            UpdateLicenses(licenses);
        }

        private void UpdateLicenses(List<AppModuleClientModel> licenses)
        {
            if (licenses == null) return;
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE AppModule SET IsLicensed = @IsLicensed, LicenseNumber = @LicenseNumber WHERE AppModuleCode = @AppModuleCode", licenses);
            }
        }
    }
}
