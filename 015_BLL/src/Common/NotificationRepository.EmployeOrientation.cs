using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;

namespace BLL.Common
{
    /// <summary>
    /// The notifications an orientation sent, for marking the reader's one read.
    /// </summary>
    public partial class NotificationRepository
    {
        /// <summary>The notifications about this entity of this type.</summary>
        public List<long> GetNotificationCodeListByEntityCodeAndType(long entityCode, int notificationTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<long>("SELECT NotificationCode FROM Notification WHERE EntityCode = @entityCode AND NotificationTypeCode = @notificationTypeCode",
                    new { entityCode, notificationTypeCode }).ToList();
            }
        }

        /// <summary>The one of these notifications that went to the user (the latest), or null.</summary>
        public long? GetNotificationCodeFromNotificationUsers(List<long> notificationCodes, int userCode)
        {
            if (notificationCodes == null || notificationCodes.Count == 0) return null;
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<long?>(
                    "SELECT MAX(NotificationCode) FROM NotificationUser WHERE UserCode = @userCode AND NotificationCode IN @notificationCodes",
                    new { userCode, notificationCodes });
            }
        }
    }
}
