using System;
using System.Data.SqlClient;
using BLL.Base;
using Dapper;
using Models.Base;

namespace BLL.WorkFlow
{
    /// <summary>Tracks as the screens for other employees' requests use them. Partial: an area adds its own members in its own file.</summary>
    public partial class OtherEmployeeTrackRepository : BaseRepository, IDisposable
    {
        public OtherEmployeeTrackRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>Whether the track is the one for requests over the budget (WF_Track.IsOverloadBudget).</summary>
        public bool IsOverloadBudget(int trackId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<bool?>("SELECT IsOverloadBudget FROM WF_Track WHERE TrackId = @trackId", new { trackId }) ?? false;
            }
        }

        public void Dispose()
        {
        }
    }
}
