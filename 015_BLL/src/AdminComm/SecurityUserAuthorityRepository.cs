using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Common;

namespace BLL.AdminComm
{
    /// <summary>The users that transactions can be sent to, read with Dapper.</summary>
    public partial class SecurityUserAuthorityRepository : BaseRepository
    {
        public SecurityUserAuthorityRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The active users of a location whose name or user name holds the filter.</summary>
        public List<SecurityUserModel> GetSecurityUserByLocation(byte locationCode, string filter)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserModel>("SELECT SecurityUserCode, UserName, Name, Arabic_Name, Email, EmployeeCode, LocationCode, IsActive FROM SecurityUser " +
                    "WHERE IsActive = 1 AND LocationCode = @locationCode AND (@filter IS NULL OR Name LIKE '%' + @filter + '%' OR Arabic_Name LIKE '%' + @filter + '%' OR UserName LIKE '%' + @filter + '%') " +
                    "ORDER BY UserName", new { locationCode, filter = string.IsNullOrEmpty(filter) ? null : filter }).ToList();
            }
        }
    }
}
