using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Common;

namespace BLL.Common
{
    /// <summary>The users as the areas' screens list them: by location and group, and the users of the portal.</summary>
    public partial class SecurityUserRepository
    {
        /// <summary>
        /// The active users of a location, of one group when groupCode is set, whose group ranks at or below the
        /// group of user userCode; with employeeList, only the users that are none of the employees or one of those.
        /// </summary>
        public List<SecurityUserModel> FindUsersByGroup(int? locationCode, int userCode, int? groupCode = null, List<int?> employeeList = null)
        {
            string sql = Select + "WHERE IsActive = 1 AND (@locationCode IS NULL OR LocationCode = @locationCode) AND (@groupCode IS NULL OR SecurityGroupCode = @groupCode) " +
                "AND ISNULL(SecurityLevel, 0) <= ISNULL((SELECT ug.SecurityLevel FROM SecurityUser u INNER JOIN SecurityGroup ug ON ug.SecurityGroupCode = u.SecurityGroupCode WHERE u.SecurityUserCode = @userCode), 0) ";
            if (employeeList != null)
                sql += "AND (EmployeeCode IS NULL OR EmployeeCode IN @employees) ";
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserModel>(sql + "ORDER BY UserName",
                    new { locationCode, userCode, groupCode, employees = (employeeList ?? new List<int?>()).Where(p => p.HasValue).Select(p => p.Value).ToList() }).ToList();
            }
        }

        /// <summary>The active users of a location in one group (every group when groupCode is null).</summary>
        public List<SecurityUserModel> GetUsersByGroup(int? locationCode, int? groupCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserModel>(Select + "WHERE IsActive = 1 AND (@locationCode IS NULL OR LocationCode = @locationCode) AND (@groupCode IS NULL OR SecurityGroupCode = @groupCode) ORDER BY UserName",
                    new { locationCode, groupCode }).ToList();
            }
        }

        /// <summary>The active users of a location that a recruitment stage or job may be given to.</summary>
        public List<SecurityUserModel> GetUsersForRecruitMent(int? locationCode)
        {
            return GetUsersByGroup(locationCode, null);
        }

        /// <summary>The employee's sex: true for a man, false for a woman, null when not recorded.</summary>
        public bool? GetSex(int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<bool?>("SELECT Sex FROM Employee WHERE EmployeeCode = @employeeCode", new { employeeCode });
            }
        }

        /// <summary>True when any group or any user holds the privilege.</summary>
        public bool CheckPrivilageExist(int privilegeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT CASE WHEN EXISTS (SELECT 1 FROM SecurityGroupDetail WHERE PrivilegeID = @privilegeCode) " +
                    "OR EXISTS (SELECT 1 FROM SecurityUserDetail WHERE PrivilegeID = @privilegeCode) THEN 1 ELSE 0 END", new { privilegeCode }) == 1;
            }
        }

        /// <summary>The client's users of the portal (table ClientUser of the application database).</summary>
        public List<SecurityUserModel> GetClientUser(string appConnectionString)
        {
            using (var connection = new SqlConnection(appConnectionString))
            {
                return connection.Query<SecurityUserModel>("SELECT ClientUserCode, UserName, Name, Arabic_Name, Email FROM ClientUser ORDER BY UserName").ToList();
            }
        }
    }
}
