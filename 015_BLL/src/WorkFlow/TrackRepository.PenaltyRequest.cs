using System.Data.SqlClient;
using Dapper;

namespace BLL.WorkFlow
{
    public partial class TrackRepository
    {
        /// <summary>The request type's main (default) track when a step of it may be skipped: the track a user may pick for a request of his own.</summary>
        public int? GetSkippableMainTrack(int requestTypeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT TOP 1 t.TrackId FROM WF_Track t WHERE t.RequestTypeId = @requestTypeId AND t.IsDefault = 1 " +
                    "AND EXISTS (SELECT 1 FROM WF_TrackDetail d WHERE d.TrackId = t.TrackId AND d.Skippable = 1) ORDER BY t.TrackId", new { requestTypeId });
            }
        }
    }
}
