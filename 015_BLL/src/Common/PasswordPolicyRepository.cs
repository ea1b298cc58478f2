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
    /// The PasswordPolicy table on SQL Server (one policy a security group), read and written with Dapper.
    /// </summary>
    public class PasswordPolicyRepository : BaseRepository, IRepository<PasswordPolicyModel, int>
    {
        private string Select
        {
            get
            {
                return "SELECT p.PasswordPolicyCode, p.SecurityGroupCode, " + (LanguageId == Languages.Arabic ? "g.Arabic_Name" : "g.Name") + " AS SecurityGroupName, " +
                    "p.SecurityPasswordCount, p.SecurityPasswordNumber, p.SecurityPasswordCharacters, p.SecurityPasswordSymbols, p.CreatedBy, p.CreationDate, " +
                    "p.ModifiedBy, p.ModificationDate FROM PasswordPolicy p LEFT JOIN SecurityGroup g ON g.SecurityGroupCode = p.SecurityGroupCode ";
            }
        }

        public PasswordPolicyRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public List<PasswordPolicyModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<PasswordPolicyModel>(Select + "ORDER BY p.PasswordPolicyCode").ToList();
            }
        }

        /// <summary>
        /// The policies of the groups whose Arabic or English name holds the quick search text, or all of them
        /// when the quick search is off or empty.
        /// </summary>
        public List<PasswordPolicyModel> GetAll(QuickSearchModel search)
        {
            if (search == null || !search.IsQuickSearch || string.IsNullOrWhiteSpace(search.SrchQuickSearch))
                return GetAll();

            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<PasswordPolicyModel>(
                    Select + "WHERE g.Name LIKE @text OR g.Arabic_Name LIKE @text ORDER BY p.PasswordPolicyCode",
                    new { text = "%" + search.SrchQuickSearch.Trim() + "%" }).ToList();
            }
        }

        public PasswordPolicyModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<PasswordPolicyModel>(Select + "WHERE p.PasswordPolicyCode = @id", new { id });
            }
        }

        public int Add(PasswordPolicyModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>(
                    "INSERT INTO PasswordPolicy (SecurityGroupCode, SecurityPasswordCount, SecurityPasswordNumber, SecurityPasswordCharacters, SecurityPasswordSymbols, CreatedBy, CreationDate) " +
                    "VALUES (@SecurityGroupCode, @SecurityPasswordCount, @SecurityPasswordNumber, @SecurityPasswordCharacters, @SecurityPasswordSymbols, @CreatedBy, @CreationDate); " +
                    "SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(PasswordPolicyModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE PasswordPolicy SET SecurityGroupCode = @SecurityGroupCode, SecurityPasswordCount = @SecurityPasswordCount, SecurityPasswordNumber = @SecurityPasswordNumber, " +
                    "SecurityPasswordCharacters = @SecurityPasswordCharacters, SecurityPasswordSymbols = @SecurityPasswordSymbols, ModifiedBy = @ModifiedBy, " +
                    "ModificationDate = @ModificationDate WHERE PasswordPolicyCode = @PasswordPolicyCode", model);
            }
        }

        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM PasswordPolicy WHERE PasswordPolicyCode = @id", new { id });
            }
        }

        public void Dispose()
        {
        }
    }
}
