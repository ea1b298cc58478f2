using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    public partial class LookupRepository
    {
        /// <summary>The contracts a new hire may be put on (table ProjectContract): those of the project, or all when no project is given.</summary>
        public List<ProjectContractModel> GetNewHireContracts(int? projectCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ProjectContractModel>(
                    "SELECT ContractCode, ProjectCode, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " AS Name FROM ProjectContract " +
                    "WHERE @projectCode IS NULL OR ProjectCode = @projectCode ORDER BY ContractCode", new { projectCode }).ToList();
            }
        }
    }
}
