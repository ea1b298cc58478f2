using System.Data.SqlClient;
using Dapper;

namespace BLL.Common
{
    public partial class SecurityUserRepository
    {
        /// <summary>Deletes every user that can be edited, with their privileges; the built-in users (IsEditable = 0) stay.</summary>
        public void DeleteAllSecurityUser()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute(
                    "DELETE FROM SecurityUserDetail WHERE SecurityUserID IN (SELECT SecurityUserCode FROM SecurityUser WHERE ISNULL(IsEditable, 1) = 1); " +
                    "DELETE FROM SecurityUser WHERE ISNULL(IsEditable, 1) = 1");
            }
        }
    }
}
