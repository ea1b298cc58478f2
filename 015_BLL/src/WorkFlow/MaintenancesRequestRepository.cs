using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>Maintenance requests (master requests of type MaintenanceRequest) as the approver screen reads them. PARTIAL.</summary>
    public partial class MaintenancesRequestRepository : BaseRepository
    {
        public MaintenancesRequestRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The signature rows of the given master requests as they stand (the state before a save, for the audit).</summary>
        public List<MasterRequestsSignatureModel> GetAllByIdz(List<int> masterRequestCodes)
        {
            if (masterRequestCodes == null || masterRequestCodes.Count == 0)
                return new List<MasterRequestsSignatureModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<MasterRequestsSignatureModel>(
                    "SELECT * FROM WF_MasterRequestsSignature WHERE MasterRequestCode IN @masterRequestCodes ORDER BY MasterRequestCode, StepNumber",
                    new { masterRequestCodes }).ToList();
            }
        }
    }
}
