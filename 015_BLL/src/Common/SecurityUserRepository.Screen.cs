using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Common;
using Models.Personal;
using SSTWebClients;

namespace BLL.Common
{
    /// <summary>The security users screen: the user list, save, delete, activation and the users' pickers.</summary>
    public partial class SecurityUserRepository
    {
        private const string RankAtOrBelow = "ISNULL(SecurityLevel, 0) <= ISNULL((SELECT ug.SecurityLevel FROM SecurityUser u INNER JOIN SecurityGroup ug ON ug.SecurityGroupCode = u.SecurityGroupCode WHERE u.SecurityUserCode = @userCode), 0) ";

        /// <summary>
        /// The users of the search's locations that match its filters; a user who is no admin sees only the users
        /// whose group ranks at or below their own.
        /// </summary>
        public List<SecurityUserModel> GetAllByLocationList(SecurityUserSearch search)
        {
            List<SecurityUserModel> users = GetAll(search);
            if (search.SrchIsAdmin == 1 || !search.SrchUserCode.HasValue)
                return users;
            using (var connection = new SqlConnection(ConnectionString))
            {
                var visible = new HashSet<int>(connection.Query<int>("SELECT SecurityUserCode FROM SecurityUser WHERE " + RankAtOrBelow, new { userCode = search.SrchUserCode }));
                return users.Where(p => p.SecurityUserCode.HasValue && visible.Contains(p.SecurityUserCode.Value)).ToList();
            }
        }

        /// <summary>
        /// Adds the user; returns the new code. OperationResult: 1 saved, -1 the user name is taken, -2 the employee has a user.
        /// </summary>
        public int Add(SecurityUserModel user)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = CheckUnique(connection, user);
                if (OperationResult < 0) return 0;
                int code = connection.ExecuteScalar<int>("INSERT INTO SecurityUser (UserName, Password, Name, Arabic_Name, Email, EmployeeCode, SecurityGroupCode, SecurityLevel, DefaultBranchId, " +
                    "LocationCode, IsActive, IsGeneral, IsHr, IsEditable, RecieveEmailNotifications, RandomPasswordStatus, UserImage, SignaturePhoto) VALUES (@UserName, @Password, @Name, @Arabic_Name, @Email, " +
                    "@EmployeeCode, @SecurityGroupCode, @SecurityLevel, @DefaultBranchId, @LocationCode, @IsActive, @IsGeneral, @IsHr, @IsEditable, @RecieveEmailNotifications, @RandomPasswordStatus, " +
                    "@UserImage, @SignaturePhoto); SELECT CAST(SCOPE_IDENTITY() AS int)", user);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        /// <summary>Saves the user. OperationResult as for Add.</summary>
        public void Edit(SecurityUserModel user)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = CheckUnique(connection, user);
                if (OperationResult < 0) return;
                OperationResult = connection.Execute("UPDATE SecurityUser SET UserName = @UserName, Password = @Password, Name = @Name, Arabic_Name = @Arabic_Name, Email = @Email, " +
                    "EmployeeCode = @EmployeeCode, SecurityGroupCode = @SecurityGroupCode, SecurityLevel = @SecurityLevel, DefaultBranchId = @DefaultBranchId, LocationCode = @LocationCode, " +
                    "IsActive = @IsActive, IsGeneral = @IsGeneral, IsHr = @IsHr, IsEditable = @IsEditable, RecieveEmailNotifications = @RecieveEmailNotifications, " +
                    "SignaturePhoto = @SignaturePhoto WHERE SecurityUserCode = @SecurityUserCode", user);
            }
        }

        /// <summary>-1 when another user has the user name, -2 when another user has the employee, else 1.</summary>
        private static int CheckUnique(SqlConnection connection, SecurityUserModel user)
        {
            if (connection.ExecuteScalar<int>("SELECT COUNT(*) FROM SecurityUser WHERE UserName = @UserName AND SecurityUserCode <> ISNULL(@SecurityUserCode, 0)", user) > 0)
                return -1;
            if (user.EmployeeCode.HasValue && connection.ExecuteScalar<int>("SELECT COUNT(*) FROM SecurityUser WHERE EmployeeCode = @EmployeeCode AND SecurityUserCode <> ISNULL(@SecurityUserCode, 0)", user) > 0)
                return -2;
            return 1;
        }

        public void Delete(int securityUserCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("DELETE FROM SecurityUser WHERE SecurityUserCode = @securityUserCode", new { securityUserCode });
            }
        }

        public void ActivateUser(int securityUserCode, bool isActive)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE SecurityUser SET IsActive = @isActive WHERE SecurityUserCode = @securityUserCode", new { securityUserCode, isActive });
            }
        }

        /// <summary>Frees the user's mobile sign-in from the device it is bound to.</summary>
        public void ResetUserDeviceId(int securityUserCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE SecurityUser SET UserId = NULL WHERE SecurityUserCode = @securityUserCode", new { securityUserCode });
            }
        }

        /// <summary>
        /// The users of a location whose user name or names hold the filter: of one group when groupCode is set, ranking at or
        /// below user userCode, and with employeeList only the users that are none of the employees or one of those.
        /// </summary>
        public List<SecurityUserModel> FindAllUsersByGroup(int locationCode, int userCode, int? groupCode, List<int?> employeeList, string filter)
        {
            return FindUsers(false, locationCode, userCode, groupCode, employeeList, filter);
        }

        /// <summary>The active users of FindAllUsersByGroup. The list is the same for every country.</summary>
        public List<SecurityUserModel> FindAllUsersActiveByGroup(int locationCode, int userCode, int? groupCode, List<int?> employeeList, string filter, string country)
        {
            return FindUsers(true, locationCode, userCode, groupCode, employeeList, filter);
        }

        /// <summary>The active users of a location whose names hold the filter, of any rank. The list is the same for every country.</summary>
        public List<SecurityUserModel> FindAllUsersActive(int locationCode, int userCode, int? groupCode, List<int?> employeeList, string filter, string country)
        {
            return FindUsers(true, locationCode, null, groupCode, employeeList, filter);
        }

        private List<SecurityUserModel> FindUsers(bool activeOnly, int locationCode, int? userCode, int? groupCode, List<int?> employeeList, string filter)
        {
            string sql = Select + "WHERE LocationCode = @locationCode AND (@groupCode IS NULL OR SecurityGroupCode = @groupCode) " +
                "AND (@filter = '' OR UserName LIKE @filter OR Name LIKE @filter OR Arabic_Name LIKE @filter) ";
            if (activeOnly) sql += "AND IsActive = 1 ";
            if (userCode.HasValue) sql += "AND " + RankAtOrBelow;
            if (employeeList != null) sql += "AND (EmployeeCode IS NULL OR EmployeeCode IN @employees) ";
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserModel>(sql + "ORDER BY UserName", new
                {
                    locationCode, userCode, groupCode,
                    filter = string.IsNullOrWhiteSpace(filter) ? "" : "%" + filter.Trim() + "%",
                    employees = (employeeList ?? new List<int?>()).Where(p => p.HasValue).Select(p => p.Value).ToList()
                }).ToList();
            }
        }

        /// <summary>The codes of the employees given to the user at the location.</summary>
        public List<int> GetUserEmployees(int userCode, byte locationCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<int>("SELECT EmployeeCode FROM SecurityUserEmployee WHERE SecurityUserCode = @userCode AND LocationCode = @locationCode",
                    new { userCode, locationCode }).ToList();
            }
        }

        /// <summary>The users kept in every branch of the client.</summary>
        public List<SecurityUserModel> GetGeneralUser()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserModel>(Select + "WHERE IsGeneral = 1 ORDER BY UserName").ToList();
            }
        }

        /// <summary>Copies each employee's names and e-mail to the employee's user. True when it ran.</summary>
        public bool UpdateSecurityUserFromEmployee()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("UPDATE u SET u.Name = e.English_Name, u.Arabic_Name = e.Arabic_Name, u.Email = e.EMail FROM SecurityUser u INNER JOIN Employee e ON e.EmployeeCode = u.EmployeeCode");
                return true;
            }
        }

        /// <summary>The employees (code and e-mail) of the codes.</summary>
        public List<EmployeeModel> EmployeeByEmployeeCode(List<int?> employeeCodes)
        {
            var codes = (employeeCodes ?? new List<int?>()).Where(p => p.HasValue).Select(p => p.Value).Distinct().ToList();
            if (codes.Count == 0) return new List<EmployeeModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeModel>("SELECT EmployeeCode, EMail FROM Employee WHERE EmployeeCode IN @codes", new { codes }).ToList();
            }
        }

        /// <summary>
        /// Adds the user, as saved here, to every other branch of the client that has no user of that user name; the
        /// branches are read from the application database (user.AppConnectionString).
        /// </summary>
        public void AddUserToAllBranches(SecurityUserModel user, string clientCode, int selectedBranchId)
        {
            List<BranchModel> branches = new ErpClientRepository(user.AppConnectionString).GetBranchListByClientCode(clientCode);
            foreach (BranchModel branch in branches.Where(b => b.BranchId != selectedBranchId && !string.IsNullOrEmpty(b.BranchAppConnection)))
            {
                using (var connection = new SqlConnection(branch.BranchAppConnection))
                {
                    connection.Execute("IF NOT EXISTS (SELECT 1 FROM SecurityUser WHERE UserName = @UserName) INSERT INTO SecurityUser (UserName, Password, Name, Arabic_Name, Email, " +
                        "SecurityGroupCode, SecurityLevel, IsActive, IsGeneral, RandomPasswordStatus) VALUES (@UserName, @Password, @Name, @Arabic_Name, @Email, @SecurityGroupCode, @SecurityLevel, " +
                        "@IsActive, @IsGeneral, @RandomPasswordStatus)", user);
                }
            }
        }
    }
}
