using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The signatures a time permission request is filed with (the request screen).</summary>
    public partial class PermissionRequestSignatureRepository
    {
        public List<PermissionRequestSignatureModel> GetAllByPermissionRequest(long permissionRequestId) => GetAllByIdz(new List<long> { permissionRequestId });

        /// <summary>Writes the requests' signature rows, in place of the rows they had (an edited request goes through its track again).</summary>
        public void AddRange(List<PermissionRequestSignatureModel> signatures)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("DELETE FROM WF_PermissionRequestSignature WHERE PermissionRequestId IN @ids",
                    new { ids = signatures.Select(s => s.PermissionRequestId).Distinct().ToList() });
                OperationResult = connection.Execute("INSERT INTO WF_PermissionRequestSignature (PermissionRequestId, StepNumber, UserId, UserCode, Turn, Approved) " +
                    "VALUES (@PermissionRequestId, @StepNumber, @UserId, @UserId, @Turn, @Approved)", signatures);
            }
        }

        /// <summary>The signature whose turn comes first on the request (null when there is none).</summary>
        public long? GetSignatureIdForNotificationFirstSign(long permissionRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.ExecuteScalar<long?>("SELECT TOP 1 PermissionRequestSignatureId FROM WF_PermissionRequestSignature WHERE PermissionRequestId = @permissionRequestId " +
                    "AND ISNULL(Turn, 0) = 0 ORDER BY StepNumber", new { permissionRequestId });
        }
    }
}
