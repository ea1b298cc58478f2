using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class OverTimeRequestRepository
    {
        /// <summary>The overtime request that a final (after attendance) signature is about, for its details form.</summary>
        public OverTimeRequestModel GetFinalDetailsById(long id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<OverTimeRequestModel>("SELECT * FROM WF_OverTimeRequest WHERE OverTimeRequestId = @id", new { id }).FirstOrDefault();
            }
        }
    }
}
