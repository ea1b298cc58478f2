using System.Data.SqlClient;
using Dapper;

namespace BLL.Common
{
    public partial class NotificationRepository
    {
        /// <summary>The enquiries on administrative transactions sent to the user and not answered yet.</summary>
        public int GetEnquiryTransactionNotificationCount(int userCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM AC_TransactionEnquiryReply WHERE UserCode = @userCode AND ReplyContent IS NULL", new { userCode });
            }
        }
    }
}
