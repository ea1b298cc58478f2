using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;

namespace BLL.Common
{
    /// <summary>The users' registered mobile devices (table MobileToken: SecurityUserCode, Token).</summary>
    public partial class SecurityRepository
    {
        /// <summary>Those of the given users who have at least one registered mobile token.</summary>
        public List<int> GetUsersFromMobileToken(List<int> userIdz)
        {
            if (userIdz == null || userIdz.Count == 0)
                return new List<int>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<int>("SELECT DISTINCT SecurityUserCode FROM MobileToken WHERE SecurityUserCode IN @userIdz", new { userIdz }).ToList();
            }
        }

        /// <summary>The mobile (FCM) tokens of one user.</summary>
        public List<string> GetUserFcmToken(int userCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<string>("SELECT Token FROM MobileToken WHERE SecurityUserCode = @userCode", new { userCode }).ToList();
            }
        }
    }
}
