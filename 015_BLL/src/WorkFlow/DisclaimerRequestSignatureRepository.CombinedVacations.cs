using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The disclaimer signatures of combined vacation requests (RequestTypeId 11, the request's unit number as its code).</summary>
    public partial class DisclaimerRequestSignatureRepository
    {
        public List<DisclaimerRequestSignatureModel> GetAllByRequestIdz(List<double> unitNumbers) => GetAllByIdz(unitNumbers.Select(u => (int)u).ToList());

        public long GetSignatureIdForNotificationFirstSign(double unitNumber)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT TOP 1 DisclaimerRequestSignatureCode FROM WF_DisclaimerRequestSignature WHERE ResignationRequestCode = @code " +
                    "AND RequestTypeId = 11 AND ISNULL(Turn, 0) = 0 ORDER BY StepNumber", new { code = (int)unitNumber }) ?? 0;
            }
        }
    }
}
