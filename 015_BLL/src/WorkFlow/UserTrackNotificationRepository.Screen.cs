using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    /// <summary>The members of the users' track notification screen (UsersTrackNotificationController).</summary>
    public partial class UserTrackNotificationRepository
    {
        /// <summary>The saved choices, filtered by user and request type where given.</summary>
        public List<UserTrackNotificationModel> GetUsersTrackNotification(int? userId, int? requestTypeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<UserTrackNotificationModel>(SelectColumns +
                    "WHERE (@userId IS NULL OR UserId = @userId) AND (@requestTypeId IS NULL OR RequestTypeId = @requestTypeId) ORDER BY RequestTypeId, TrackId",
                    new { userId, requestTypeId }).ToList();
            }
        }

        /// <summary>The saved choices with the given ids.</summary>
        public List<UserTrackNotificationModel> GetUsersTrackNotification(IEnumerable<int?> ids)
        {
            var lstIds = (ids ?? Enumerable.Empty<int?>()).Where(p => p.HasValue).Select(p => p.Value).Distinct().ToList();
            if (!lstIds.Any())
                return new List<UserTrackNotificationModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<UserTrackNotificationModel>(SelectColumns + "WHERE UserTrackNotificationId IN @lstIds", new { lstIds }).ToList();
            }
        }

        public UserTrackNotificationModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<UserTrackNotificationModel>(SelectColumns + "WHERE UserTrackNotificationId = @id", new { id });
            }
        }

        /// <summary>
        /// Updates the rows that have an id and inserts the others (the new id is set on the model), in one transaction;
        /// OperationResult is the number of rows written (0 when nothing was saved).
        /// </summary>
        public void SaveUserTrackNotification(List<UserTrackNotificationModel> lstUsersTrackNotification)
        {
            OperationResult = 0;
            if (lstUsersTrackNotification == null || !lstUsersTrackNotification.Any())
                return;
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    int count = 0;
                    foreach (var item in lstUsersTrackNotification)
                    {
                        if (item.UserTrackNotificationId.HasValue)
                        {
                            count += connection.Execute("UPDATE WF_UserTrackNotification SET UserId = @UserId, RequestTypeId = @RequestTypeId, TrackId = @TrackId, " +
                                "RecieveEmailNotifications = @RecieveEmailNotifications, RecieveMobileNotifications = @RecieveMobileNotifications " +
                                "WHERE UserTrackNotificationId = @UserTrackNotificationId", item, transaction);
                        }
                        else
                        {
                            item.UserTrackNotificationId = connection.ExecuteScalar<int>("INSERT INTO WF_UserTrackNotification (UserId, RequestTypeId, TrackId, RecieveEmailNotifications, RecieveMobileNotifications) " +
                                "VALUES (@UserId, @RequestTypeId, @TrackId, @RecieveEmailNotifications, @RecieveMobileNotifications); SELECT CAST(SCOPE_IDENTITY() AS int)", item, transaction);
                            count++;
                        }
                    }
                    transaction.Commit();
                    OperationResult = count;
                }
            }
        }
    }
}
