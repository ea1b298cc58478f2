using System;
using System.Data.SqlClient;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The compensation/allowance types of the workflow and their factor types (table WF_FactorType: FactorTypeCode, Name,
    /// Arabic_Name), as the compensation request screens read them. Partial.
    /// </summary>
    public partial class CompensationAllowanceTypeRepository : BaseRepository, IDisposable
    {
        public CompensationAllowanceTypeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The factor type of the given code (null when there is none).</summary>
        public FactorTypeModel GetFactorTypeById(int factorTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<FactorTypeModel>(
                    "SELECT FactorTypeCode, Name, Arabic_Name FROM WF_FactorType WHERE FactorTypeCode = @factorTypeCode", new { factorTypeCode });
            }
        }

        public void Dispose()
        {
        }
    }
}
