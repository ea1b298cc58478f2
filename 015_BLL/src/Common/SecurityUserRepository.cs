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
    /// The application's users (table SecurityUser), read with Dapper. The class is partial: an area that needs
    /// more of it adds its own part.
    /// </summary>
    public partial class SecurityUserRepository : BaseRepository, IDisposable
    {
        public SecurityUserRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private const string Select = "SELECT SecurityUserCode, ClientUserCode, UserName, Password, Name, Arabic_Name, Email, EmployeeCode, SecurityGroupCode, SecurityLevel, " +
            "DefaultBranchId, LocationCode, IsActive, IsGeneral, IsHr, IsEditable, RecieveEmailNotifications, RandomPasswordStatus, UserImage, SignaturePhoto, Skin, MobileLang, UserId FROM SecurityUser ";

        public SecurityUserModel GetById(int securityUserCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<SecurityUserModel>(Select + "WHERE SecurityUserCode = @securityUserCode", new { securityUserCode });
            }
        }

        public List<SecurityUserModel> GetAll()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserModel>(Select + "ORDER BY UserName").ToList();
            }
        }

        /// <summary>The users that match every filter of the search that is set.</summary>
        public List<SecurityUserModel> GetAll(SecurityUserSearch search)
        {
            var where = new List<string>();
            var parameters = new DynamicParameters();
            if (!string.IsNullOrWhiteSpace(search.SrchUserName)) { where.Add("UserName LIKE @SrchUserName"); parameters.Add("SrchUserName", "%" + search.SrchUserName.Trim() + "%"); }
            if (search.SrchEmpCode.HasValue) { where.Add("EmployeeCode = @SrchEmpCode"); parameters.Add("SrchEmpCode", search.SrchEmpCode); }
            if (search.SrchIsActive.HasValue) { where.Add("IsActive = @SrchIsActive"); parameters.Add("SrchIsActive", search.SrchIsActive == 1); }
            if (search.SrchSecurityGroupCode.HasValue) { where.Add("SecurityGroupCode = @SrchSecurityGroupCode"); parameters.Add("SrchSecurityGroupCode", search.SrchSecurityGroupCode); }
            if (search.SrchRandomPasswordStatus.HasValue) { where.Add("RandomPasswordStatus = @SrchRandomPasswordStatus"); parameters.Add("SrchRandomPasswordStatus", search.SrchRandomPasswordStatus); }
            if (search.SrchLocationCode.HasValue) { where.Add("LocationCode = @SrchLocationCode"); parameters.Add("SrchLocationCode", search.SrchLocationCode); }
            if (search.SrchLocationCodeList != null && search.SrchLocationCodeList.Count > 0) { where.Add("LocationCode IN @SrchLocationCodeList"); parameters.Add("SrchLocationCodeList", search.SrchLocationCodeList); }
            if (search.SrchUserEmployees != null) { where.Add("(EmployeeCode IS NULL OR EmployeeCode IN @SrchUserEmployees)"); parameters.Add("SrchUserEmployees", search.SrchUserEmployees.Where(p => p.HasValue).ToList()); }
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserModel>(Select + (where.Count > 0 ? "WHERE " + string.Join(" AND ", where) + " " : "") + "ORDER BY UserName", parameters).ToList();
            }
        }

        /// <summary>The code of the employee's user, or null when the employee has none.</summary>
        public int? GetUserCodeByEmployeeCode(int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<int?>("SELECT SecurityUserCode FROM SecurityUser WHERE EmployeeCode = @employeeCode", new { employeeCode });
            }
        }

        /// <summary>The code of the employee's user, 0 when the employee has none.</summary>
        public int GetSecurityUsersCode(int employeeCode)
        {
            return GetUserCodeByEmployeeCode(employeeCode) ?? 0;
        }

        public List<SecurityUserModel> GetUsersByIds(List<int> securityUserCodes)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserModel>(Select + "WHERE SecurityUserCode IN @securityUserCodes", new { securityUserCodes }).ToList();
            }
        }

        /// <summary>The users of these employees.</summary>
        public List<SecurityUserModel> GetEmployeesUsers(List<int> employeeCodes)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserModel>(Select + "WHERE EmployeeCode IN @employeeCodes", new { employeeCodes }).ToList();
            }
        }

        /// <summary>The active users of human resources.</summary>
        public List<SecurityUserModel> GetUsersIsHr()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserModel>(Select + "WHERE IsHr = 1 AND IsActive = 1").ToList();
            }
        }

        public void Dispose()
        {
        }
    }
}
