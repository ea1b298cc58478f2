using System.Data.SqlClient;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class TrackRepository
    {
        /// <summary>The track a request type's requests follow when no employee track is set: its default track, else its first
        /// (null when the type has none).</summary>
        public EmployeeTrackModel GetTrackByRequestType(int requestTypeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<EmployeeTrackModel>(
                    "SELECT TOP 1 TrackId, " + (LanguageId == Models.Base.Languages.Arabic ? "TrackName" : "TrackNameEn") + " AS TrackName, RequestTypeId " +
                    "FROM WF_Track WHERE RequestTypeId = @requestTypeId ORDER BY ISNULL(IsDefault, 0) DESC, TrackId", new { requestTypeId });
            }
        }
    }
}
