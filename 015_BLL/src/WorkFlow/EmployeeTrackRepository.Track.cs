using System.Data.SqlClient;
using Dapper;

namespace BLL.WorkFlow
{
    public partial class EmployeeTrackRepository
    {
        /// <summary>Puts the employees of one track on its copy too.</summary>
        public void CopyEmployeeTrack(int trackId, int newTrackId)
        {
            using (var connection = new SqlConnection(ConnectionString))
                OperationResult = connection.Execute("INSERT INTO WF_EmployeeTrack (EmployeeCode, UserId, RequestTypeId, TrackId) " +
                    "SELECT EmployeeCode, UserId, RequestTypeId, @newTrackId FROM WF_EmployeeTrack WHERE TrackId = @trackId", new { trackId, newTrackId });
        }
    }
}
