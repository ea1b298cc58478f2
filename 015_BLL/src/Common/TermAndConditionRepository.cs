using System.Data.SqlClient;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The TermAndCondition table on SQL Server, read with Dapper. DisplayDescription is the text in the
    /// repository's language.
    /// </summary>
    public class TermAndConditionRepository : BaseRepository
    {
        public TermAndConditionRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Select
        {
            get
            {
                return "SELECT TermAndConditionCode, Description, Arabic_Description, " +
                    (LanguageId == Languages.Arabic ? "Arabic_Description" : "Description") + " AS DisplayDescription FROM TermAndCondition ";
            }
        }

        /// <summary>
        /// The current terms (the latest saved), or null when none were saved.
        /// </summary>
        public TermAndConditionModel GetTermAndCondition()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<TermAndConditionModel>(Select + "ORDER BY TermAndConditionCode DESC");
            }
        }

        public TermAndConditionModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<TermAndConditionModel>(Select + "WHERE TermAndConditionCode = @id", new { id });
            }
        }
    }
}
