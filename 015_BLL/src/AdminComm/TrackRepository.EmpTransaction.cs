using System.Data.SqlClient;
using Dapper;
using Models.WorkFlow;

namespace BLL.AdminComm.Tracks
{
    public partial class TrackRepository
    {
        /// <summary>The track's step of the given number and/or user type (the first of them); null when there is none.</summary>
        public TrackDetailModel GetTrackDetail(int trackCode, int? stepNumber, int? userTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<TrackDetailModel>("SELECT TrackDetailCode, TrackCode, UserTypeCode, StepNumber FROM AC_TrackDetail WHERE TrackCode = @trackCode " +
                    "AND (@stepNumber IS NULL OR StepNumber = @stepNumber) AND (@userTypeCode IS NULL OR UserTypeCode = @userTypeCode) ORDER BY StepNumber", new { trackCode, stepNumber, userTypeCode });
            }
        }
    }
}
