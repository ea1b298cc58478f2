using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The notifications screen's members: a user's notifications a page at a time, and marking them read.
    /// </summary>
    public partial class NotificationRepository
    {
        private const string UserWhere = "WHERE u.UserCode = @UserCode AND (@NotificationTypeCode IS NULL OR n.NotificationTypeCode = @NotificationTypeCode) " +
            "AND (@IsReaded IS NULL OR u.IsReaded = @IsReaded) ";

        /// <summary>
        /// The user's notifications of the search, newest first, from the start row on (every row when pageSize is 0);
        /// totalRecordCount is the count of all of them.
        /// </summary>
        public List<NotificationModel> GetAll(NotificationSearch search, int start, int pageSize, out int totalRecordCount)
        {
            var parameters = new DynamicParameters(search);
            parameters.Add("start", Math.Max(start, 0));
            parameters.Add("take", pageSize > 0 ? pageSize : int.MaxValue);
            using (var connection = new SqlConnection(ConnectionString))
            {
                totalRecordCount = connection.ExecuteScalar<int>("SELECT COUNT(1) FROM Notification n INNER JOIN NotificationUser u ON u.NotificationCode = n.NotificationCode " + UserWhere, parameters);
                return connection.Query<NotificationModel>(
                    "SELECT n.NotificationCode, n.NotificationTypeCode, n.EntityCode, n.Subject, n.Body, n.NotificationUrl, n.CreatedBy, n.CreationDate " +
                    "FROM Notification n INNER JOIN NotificationUser u ON u.NotificationCode = n.NotificationCode " + UserWhere +
                    "ORDER BY n.NotificationCode DESC OFFSET @start ROWS FETCH NEXT @take ROWS ONLY", parameters).ToList();
            }
        }

        public NotificationModel GetNotificationByCode(int notificationCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<NotificationModel>(
                    "SELECT NotificationCode, NotificationTypeCode, EntityCode, Subject, Body, NotificationUrl, CreatedBy, CreationDate FROM Notification WHERE NotificationCode = @notificationCode",
                    new { notificationCode });
            }
        }

        /// <summary>
        /// Marks every unread notification of the type read for the user, on the given date.
        /// </summary>
        public void MarkAsReadByType(int notificationTypeCode, int userCode, DateTime readDate)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "UPDATE u SET u.IsReaded = 1, u.ReadDate = @readDate FROM NotificationUser u INNER JOIN Notification n ON n.NotificationCode = u.NotificationCode " +
                    "WHERE u.UserCode = @userCode AND n.NotificationTypeCode = @notificationTypeCode AND u.IsReaded = 0", new { notificationTypeCode, userCode, readDate });
            }
        }

        /// <summary>
        /// Opening the list of a type from the notification bell marks its unread notifications read, which clears
        /// that type's count on the bell.
        /// </summary>
        public void MarkAllAsOpened(int notificationTypeCode, int userCode)
        {
            MarkAsReadByType(notificationTypeCode, userCode, DateTime.Now);
        }
    }
}
