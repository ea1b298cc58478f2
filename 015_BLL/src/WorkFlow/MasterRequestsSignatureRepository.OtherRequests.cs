using System.Data.SqlClient;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class MasterRequestsSignatureRepository
    {
        /// <summary>One signature row of a master request by its code (null when there is none).</summary>
        public MasterRequestsSignatureModel GetSignaturesById(int masterRequestSignatureCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<MasterRequestsSignatureModel>(
                    "SELECT * FROM " + SignatureTable + " WHERE MasterRequestSignatureCode = @masterRequestSignatureCode",
                    new { masterRequestSignatureCode });
            }
        }
    }
}
