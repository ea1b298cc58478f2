using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The users' notification choices per request type and track (table WF_UserTrackNotification). Partial: the
    /// screen that edits them adds its members in a file of its own.
    /// </summary>
    public partial class UserTrackNotificationRepository : BaseRepository
    {
        private const string SelectColumns =
            "SELECT UserTrackNotificationId, UserId, RequestTypeId, TrackId, RecieveEmailNotifications, RecieveMobileNotifications FROM WF_UserTrackNotification ";

        public UserTrackNotificationRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The saved choices of the given users for one request type and track.</summary>
        public List<UserTrackNotificationModel> GetUsersTrackNotification(IEnumerable<int?> userIds, RequestType requestType, int trackId)
        {
            var ids = (userIds ?? Enumerable.Empty<int?>()).Where(p => p.HasValue).Select(p => p.Value).Distinct().ToList();
            if (!ids.Any())
                return new List<UserTrackNotificationModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<UserTrackNotificationModel>(SelectColumns + "WHERE UserId IN @ids AND RequestTypeId = @requestTypeId AND TrackId = @trackId",
                    new { ids, requestTypeId = (int)requestType, trackId }).ToList();
            }
        }

        /// <summary>The user's overall e-mail switch (SecurityUser.RecieveEmailNotifications); false for no such user.</summary>
        public bool UserIsRecieveEmailNotifications(int? userId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<bool?>("SELECT RecieveEmailNotifications FROM SecurityUser WHERE SecurityUserCode = @userId", new { userId }) ?? false;
            }
        }
    }
}
