using System;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The workflow tracks (table WF_Track) and their steps (WF_TrackDetail), read with Dapper. The class is
    /// partial: an area that needs more of it adds its own part.
    /// </summary>
    public partial class TrackRepository : BaseRepository, IDisposable
    {
        public TrackRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The track with its steps in step order, or null.</summary>
        public TrackModel GetById(int trackId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var track = connection.QueryFirstOrDefault<TrackModel>(
                    "SELECT TrackId, TrackName, TrackNameEn, RequestTypeId, IsOrdered, IsDefault, IgnoreDuplicateUser, SendEmailAfterTrack, SkippSendEmailAfterTrack, " +
                    "SendEmailAfterTrackToUserTypes, EmailAfterTrackTemplateCode, EmailUserTypeAfterTrackTemplateCode, EmailUserTypeRefusedAfterTrackTemplateCode, TrackMaxDaysId " +
                    "FROM WF_Track WHERE TrackId = @trackId", new { trackId });
                if (track != null)
                    track.WF_TrackDetail = connection.Query<TrackDetailModel>(
                        "SELECT d.TrackDetailId, d.TrackId, d.StepNumber, d.UserId, d.UserTypeId, " + (LanguageId == Languages.Arabic ? "t.Arabic_Name" : "t.Name") +
                        " AS UserTypeName, d.Skippable FROM WF_TrackDetail d LEFT JOIN WF_UserType t ON t.UserTypeId = d.UserTypeId WHERE d.TrackId = @trackId ORDER BY d.StepNumber",
                        new { trackId }).ToList();
                return track;
            }
        }

        public void Dispose()
        {
        }
    }
}
