using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class MasterRequestsSignatureRepository
    {
        /// <summary>A master request's signature rows, step by step.</summary>
        public List<MasterRequestsSignatureModel> GetMasterRequestsSignatures(int masterRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<MasterRequestsSignatureModel>(
                    "SELECT * FROM WF_MasterRequestsSignature WHERE MasterRequestCode = @masterRequestCode ORDER BY StepNumber, MasterRequestSignatureCode",
                    new { masterRequestCode }).ToList();
            }
        }
    }
}
