using System.Data.SqlClient;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The kinds of letter (table WF_LetterType, assumed) the introduction letter requests name. PARTIAL.</summary>
    public partial class letterTypesRepository : BaseRepository
    {
        public letterTypesRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>One kind of letter by its code; an empty one when there is none.</summary>
        public letterTypeModel GetById(int letterTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<letterTypeModel>(
                    "SELECT letterTypeCode, ISNULL(IsShowAccordingFinancial, 0) AS IsShowAccordingFinancial, ReportName FROM WF_LetterType WHERE letterTypeCode = @letterTypeCode",
                    new { letterTypeCode }) ?? new letterTypeModel();
            }
        }
    }
}
