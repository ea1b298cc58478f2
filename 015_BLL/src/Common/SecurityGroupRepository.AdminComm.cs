using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;

namespace BLL.Common
{
    public partial class SecurityGroupRepository
    {
        /// <summary>The codes of the groups of the users.</summary>
        public List<int> GetGroupsBySecurityUserList(List<int> users)
        {
            if (users == null || users.Count == 0)
                return new List<int>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<int>("SELECT DISTINCT SecurityGroupCode FROM SecurityUser WHERE SecurityUserCode IN @users AND SecurityGroupCode IS NOT NULL", new { users }).ToList();
            }
        }
    }
}
