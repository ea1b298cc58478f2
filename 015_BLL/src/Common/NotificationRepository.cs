using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.Common
{
    /// <summary>
    /// The users' notifications (tables Notification and NotificationUser), read and written with Dapper. The
    /// class is partial: an area that needs more of it adds its own part.
    /// </summary>
    public partial class NotificationRepository : BaseRepository, IDisposable
    {
        public NotificationRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>Adds the notification with its users, in one transaction; OperationResult is 1 when done.</summary>
        public void Add(NotificationModel model)
        {
            AddRange(new List<NotificationModel> { model });
        }

        public void AddRange(List<NotificationModel> models)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var model in models)
                    {
                        model.NotificationCode = connection.ExecuteScalar<long>(
                            "INSERT INTO Notification (NotificationTypeCode, EntityCode, Subject, Body, NotificationUrl, CreatedBy, CreationDate) " +
                            "VALUES (@NotificationTypeCode, @EntityCode, @Subject, @Body, @NotificationUrl, @CreatedBy, @CreationDate); SELECT CAST(SCOPE_IDENTITY() AS bigint);",
                            model, transaction);
                        connection.Execute("INSERT INTO NotificationUser (NotificationCode, UserCode, IsReaded) VALUES (@NotificationCode, @UserCode, @IsReaded)",
                            model.NotificationUsers.Where(p => p.UserCode.HasValue).Select(p => new { model.NotificationCode, p.UserCode, p.IsReaded }), transaction);
                    }
                    transaction.Commit();
                    OperationResult = 1;
                }
            }
        }

        /// <summary>The user's unread notifications, one item a type with the number of them and the latest one's text.</summary>
        public List<NotificationModel> GetActiveNotifications(int userCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<NotificationModel>(
                    "SELECT n.NotificationTypeCode, COUNT(1) AS NotificationsCount, MAX(n.NotificationCode) AS NotificationCode, " +
                    "(SELECT TOP 1 l.Subject FROM Notification l WHERE l.NotificationCode = MAX(n.NotificationCode)) AS Subject, " +
                    "(SELECT TOP 1 l.NotificationUrl FROM Notification l WHERE l.NotificationCode = MAX(n.NotificationCode)) AS NotificationUrl " +
                    "FROM Notification n INNER JOIN NotificationUser u ON u.NotificationCode = n.NotificationCode " +
                    "WHERE u.UserCode = @userCode AND u.IsReaded = 0 GROUP BY n.NotificationTypeCode", new { userCode }).ToList();
            }
        }

        /// <summary>The latest notification about this entity of one of these types, 0 when there is none.</summary>
        public int GetNotificationCodeByEntityCodeAndType(long entityCode, params int[] notificationTypeCodes)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<int?>(
                    "SELECT MAX(NotificationCode) FROM Notification WHERE EntityCode = @entityCode AND NotificationTypeCode IN @notificationTypeCodes",
                    new { entityCode, notificationTypeCodes }) ?? 0;
            }
        }

        /// <summary>Marks the notification read by the user, on the date given.</summary>
        public void MarkAsRead(long notificationCode, int userCode, DateTime readDate)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE NotificationUser SET IsReaded = 1, ReadDate = @readDate WHERE NotificationCode = @notificationCode AND UserCode = @userCode",
                    new { notificationCode, userCode, readDate });
            }
        }

        public void Dispose()
        {
        }
    }
}
