using System.Data.SqlClient;
using Dapper;

namespace BLL.Common
{
    public partial class NotificationRepository
    {
        /// <summary>Marks the notifications of the entity and type as acted on (Notification.IsActionTaken), those of the authority or of none.</summary>
        public void UpdateNotificationActionTaken(int entityCode, int authorityCode, int notificationTypeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("UPDATE Notification SET IsActionTaken = 1 WHERE EntityCode = @entityCode AND NotificationTypeCode = @notificationTypeCode " +
                    "AND (AuthorityCode IS NULL OR AuthorityCode = @authorityCode)", new { entityCode, authorityCode, notificationTypeCode });
            }
        }
    }
}
