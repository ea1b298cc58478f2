using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.AdminComm;
using Models.Base;
using Models.Common;
using SSTArchitectureBase.Paging;

namespace BLL.AdminComm
{
    /// <summary>
    /// The users' authorities screen (SecurityUserAuthority, changes kept in SecurityUserAuthorityHistory). A user may not hold one
    /// authority twice (-1), nor more than one authority in a location when one of them is the CEO's (kind 1) or the administrative
    /// communications' (kind 2) (-2). A row is kept while the user issued transactions (-1) or decisions (-2) from it, or while it is the
    /// user's default authority and the user holds others there (-3).
    /// </summary>
    public partial class SecurityUserAuthorityRepository
    {
        private const int CeoKind = 1;
        private const int AcKind = 2;

        private string Select => "SELECT ua.SecurityUserAuthorityCode, ua.SecurityUserCode, u.UserName, ua.AuthorityCode, " +
            (LanguageId == Languages.Arabic ? "a.Arabic_Name" : "a.Name") + " AS AuthorityName, a.LocationCode, ua.IsDefault, ua.CreatedBy, ua.CreationDate " +
            "FROM SecurityUserAuthority ua INNER JOIN Authority a ON a.AuthorityCode = ua.AuthorityCode LEFT JOIN SecurityUser u ON u.SecurityUserCode = ua.SecurityUserCode ";

        public PagingResult<SecurityUserAuthorityModel> GetAllUserAuthorities(UserAuthoritySearch search, PagingRequest paging) =>
            AdminCommPaging.Page<SecurityUserAuthorityModel>(ConnectionString, Select + "WHERE (@location IS NULL OR a.LocationCode = @location) " +
                "AND (@user IS NULL OR ua.SecurityUserCode = @user) AND (@authority IS NULL OR ua.AuthorityCode = @authority)", "UserName",
                new { location = search?.SrcLocationCode, user = search?.SrcSecurityUserCode, authority = search?.SrcAuthorityCode }, paging);

        public SecurityUserAuthorityModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<SecurityUserAuthorityModel>(Select + "WHERE ua.SecurityUserAuthorityCode = @id", new { id });
            }
        }

        /// <summary>True when the user has a default authority in the location.</summary>
        public bool GetCheckAuthorityHaveDefault(int userCode, int? locationCode) => DefaultCount(userCode, locationCode, null) > 0;

        /// <summary>True when the user has a default authority in the location other than the row being edited.</summary>
        public bool GetCheckAuthorityHaveDefaultForEdit(int userCode, int? locationCode, int securityUserAuthorityCode) => DefaultCount(userCode, locationCode, securityUserAuthorityCode) > 0;

        private int DefaultCount(int userCode, int? locationCode, int? except)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM SecurityUserAuthority ua INNER JOIN Authority a ON a.AuthorityCode = ua.AuthorityCode " +
                    "WHERE ua.SecurityUserCode = @userCode AND ua.IsDefault = 1 AND (@locationCode IS NULL OR a.LocationCode = @locationCode) AND (@except IS NULL OR ua.SecurityUserAuthorityCode <> @except)",
                    new { userCode, locationCode, except });
            }
        }

        /// <summary>The number of authorities the user holds in the location.</summary>
        public int GetAuthorityCount(int userCode, int? locationCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM SecurityUserAuthority ua INNER JOIN Authority a ON a.AuthorityCode = ua.AuthorityCode " +
                    "WHERE ua.SecurityUserCode = @userCode AND (@locationCode IS NULL OR a.LocationCode = @locationCode)", new { userCode, locationCode });
            }
        }

        /// <summary>The result a save would have for the row: 0 allowed, -1 the user already holds the authority, -2 CEO/AC authority with others.</summary>
        private static int CheckAssign(SqlConnection connection, SecurityUserAuthorityModel model)
        {
            var others = connection.Query<(int AuthorityCode, int? AuthorityKind)>("SELECT a.AuthorityCode, a.AuthorityKind FROM SecurityUserAuthority ua INNER JOIN Authority a ON a.AuthorityCode = ua.AuthorityCode " +
                "WHERE ua.SecurityUserCode = @SecurityUserCode AND a.LocationCode = (SELECT LocationCode FROM Authority WHERE AuthorityCode = @AuthorityCode) " +
                "AND (@SecurityUserAuthorityCode IS NULL OR ua.SecurityUserAuthorityCode <> @SecurityUserAuthorityCode)", model).ToList();
            if (others.Any(o => o.AuthorityCode == model.AuthorityCode))
                return -1;
            int? kind = connection.ExecuteScalar<int?>("SELECT AuthorityKind FROM Authority WHERE AuthorityCode = @AuthorityCode", model);
            if (others.Count > 0 && (kind == CeoKind || kind == AcKind || others.Any(o => o.AuthorityKind == CeoKind || o.AuthorityKind == AcKind)))
                return -2;
            return 0;
        }

        public int Add(SecurityUserAuthorityModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = CheckAssign(connection, model);
                if (OperationResult < 0)
                    return 0;
                if (model.IsDefault)
                    connection.Execute("UPDATE ua SET IsDefault = 0 FROM SecurityUserAuthority ua INNER JOIN Authority a ON a.AuthorityCode = ua.AuthorityCode " +
                        "WHERE ua.SecurityUserCode = @SecurityUserCode AND a.LocationCode = (SELECT LocationCode FROM Authority WHERE AuthorityCode = @AuthorityCode)", model);
                int code = connection.ExecuteScalar<int>("INSERT INTO SecurityUserAuthority (SecurityUserCode, AuthorityCode, IsDefault, CreatedBy, CreationDate) " +
                    "VALUES (@SecurityUserCode, @AuthorityCode, @IsDefault, @CreatedBy, @CreationDate); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(SecurityUserAuthorityModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = CheckAssign(connection, model);
                if (OperationResult < 0)
                    return;
                if (model.IsDefault)
                    connection.Execute("UPDATE ua SET IsDefault = 0 FROM SecurityUserAuthority ua INNER JOIN Authority a ON a.AuthorityCode = ua.AuthorityCode " +
                        "WHERE ua.SecurityUserCode = @SecurityUserCode AND ua.SecurityUserAuthorityCode <> @SecurityUserAuthorityCode " +
                        "AND a.LocationCode = (SELECT LocationCode FROM Authority WHERE AuthorityCode = @AuthorityCode)", model);
                OperationResult = connection.Execute("UPDATE SecurityUserAuthority SET SecurityUserCode = @SecurityUserCode, AuthorityCode = @AuthorityCode, IsDefault = @IsDefault " +
                    "WHERE SecurityUserAuthorityCode = @SecurityUserAuthorityCode", model);
            }
        }

        /// <summary>Keeps the row as it was before a change or a deletion.</summary>
        public void AddSecurityUserAuthorityHistory(SecurityUserAuthorityModel oldEntity, DateTime date, int userCode)
        {
            if (oldEntity == null)
                return;
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("INSERT INTO SecurityUserAuthorityHistory (SecurityUserAuthorityCode, SecurityUserCode, AuthorityCode, IsDefault, ChangeDate, ChangedBy) " +
                    "VALUES (@SecurityUserAuthorityCode, @SecurityUserCode, @AuthorityCode, @IsDefault, @date, @userCode)",
                    new { oldEntity.SecurityUserAuthorityCode, oldEntity.SecurityUserCode, oldEntity.AuthorityCode, oldEntity.IsDefault, date, userCode });
            }
        }

        public void Delete(int id, DateTime date, int userCode)
        {
            var entity = GetById(id);
            if (entity == null)
            {
                OperationResult = 0;
                return;
            }
            using (var connection = new SqlConnection(ConnectionString))
            {
                var args = new { entity.SecurityUserCode, entity.AuthorityCode };
                if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM AC_Transaction WHERE AuthorityCode = @AuthorityCode AND CreatedBy = @SecurityUserCode", args) > 0)
                    OperationResult = -1;
                else if (connection.ExecuteScalar<int>("SELECT COUNT(1) FROM AC_Decision WHERE AuthorityCode = @AuthorityCode AND CreatedBy = @SecurityUserCode", args) > 0)
                    OperationResult = -2;
                else if (entity.IsDefault && GetAuthorityCount(entity.SecurityUserCode, entity.LocationCode) > 1)
                    OperationResult = -3;
                else
                {
                    AddSecurityUserAuthorityHistory(entity, date, userCode);
                    OperationResult = connection.Execute("DELETE FROM SecurityUserAuthority WHERE SecurityUserAuthorityCode = @id", new { id });
                }
            }
        }

        public List<SecurityUserModel> GetSecurityUserByLocation(int? locationCode) => GetSecurityUserByLocation(locationCode, null);

        /// <summary>The active users of the location, or the one user when securityUserCode is given.</summary>
        public List<SecurityUserModel> GetSecurityUserByLocation(int? locationCode, int? securityUserCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserModel>("SELECT SecurityUserCode, UserName, Name, Arabic_Name, Email, EmployeeCode, LocationCode, IsActive FROM SecurityUser " +
                    "WHERE IsActive = 1 AND (@locationCode IS NULL OR LocationCode = @locationCode) AND (@securityUserCode IS NULL OR SecurityUserCode = @securityUserCode) ORDER BY UserName",
                    new { locationCode, securityUserCode }).ToList();
            }
        }
    }
}
