using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Transactions;
using Dapper;
using Models.AdminComm;
using Models.Base;

namespace BLL.AdminComm
{
    /// <summary>
    /// The users' privileges screen: the levels, transaction types and export authorities given to a user, or (no user) to the users
    /// of a group: an item is shown selected when a user of the group has it, and saving gives every user of the group the same set.
    /// </summary>
    public partial class UserAdminCommPrivilegeRepository
    {
        private string Name(string alias) => LanguageId == Languages.Arabic ? alias + ".Arabic_Name" : alias + ".Name";

        /// <summary>The users the screen shows: the user, else the group's users.</summary>
        private const string Holders = "(SELECT SecurityUserCode FROM SecurityUser WHERE (@userId IS NOT NULL AND SecurityUserCode = @userId) OR (@userId IS NULL AND SecurityGroupCode = @groupId))";

        public List<SecurityUserLevelModel> GetUserTypeLevel(int groupId, int? userId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserLevelModel>("SELECT l.LevelCode, l.Name, l.Arabic_Name, " + Name("l") + " AS DisplayName, @userId AS SecurityUserCode, " +
                    "CAST(CASE WHEN EXISTS (SELECT 1 FROM AC_SecurityUserLevel u WHERE u.LevelCode = l.LevelCode AND u.SecurityUserCode IN " + Holders + ") THEN 1 ELSE 0 END AS bit) AS IsSelected " +
                    "FROM AC_Level l ORDER BY l.LevelCode", new { groupId, userId }).ToList();
            }
        }

        public List<SecurityUserTransTypeModel> GetUserTransType(int groupId, int? userId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserTransTypeModel>("SELECT t.TransactionTypeCode, t.Name, t.Arabic_Name, " + Name("t") + " AS DisplayName, @userId AS SecurityUserCode, " +
                    "CAST(CASE WHEN EXISTS (SELECT 1 FROM AC_SecurityUserTransType u WHERE u.TransactionTypeCode = t.TransactionTypeCode AND u.SecurityUserCode IN " + Holders + ") THEN 1 ELSE 0 END AS bit) AS IsSelected " +
                    "FROM AC_TransactionType t ORDER BY t.TransactionTypeCode", new { groupId, userId }).ToList();
            }
        }

        /// <summary>The authorities of the location, each marked when given.</summary>
        public List<SecurityUserExportAuthorityModel> GetUserExportAuthority(int groupId, int? userId, int? locationCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserExportAuthorityModel>("SELECT a.AuthorityCode, a.Name, a.Arabic_Name, " + Name("a") + " AS DisplayName, @userId AS SecurityUserCode, " +
                    "CAST(CASE WHEN EXISTS (SELECT 1 FROM AC_SecurityUserExportAuthority u WHERE u.AuthorityCode = a.AuthorityCode AND u.SecurityUserCode IN " + Holders + ") THEN 1 ELSE 0 END AS bit) AS IsSelected " +
                    "FROM Authority a WHERE (@locationCode IS NULL OR a.LocationCode = @locationCode) ORDER BY a.AuthorityCode", new { groupId, userId, locationCode }).ToList();
            }
        }

        public List<SecurityUserLevelModel> GetUserTypeLevelsForLog(List<int> users) =>
            ForLog<SecurityUserLevelModel>("SELECT u.SecurityUserCode, u.LevelCode, CAST(1 AS bit) AS IsSelected FROM AC_SecurityUserLevel u WHERE u.SecurityUserCode IN @users", users, null);

        public List<SecurityUserTransTypeModel> GetUserTransTypesForLog(List<int> users) =>
            ForLog<SecurityUserTransTypeModel>("SELECT u.SecurityUserCode, u.TransactionTypeCode, CAST(1 AS bit) AS IsSelected FROM AC_SecurityUserTransType u WHERE u.SecurityUserCode IN @users", users, null);

        public List<SecurityUserExportAuthorityModel> GetUserExportAuthoritiesForLog(List<int> users, int? locationCode) =>
            ForLog<SecurityUserExportAuthorityModel>("SELECT u.SecurityUserCode, u.AuthorityCode, CAST(1 AS bit) AS IsSelected FROM AC_SecurityUserExportAuthority u " +
                "INNER JOIN Authority a ON a.AuthorityCode = u.AuthorityCode WHERE u.SecurityUserCode IN @users AND (@locationCode IS NULL OR a.LocationCode = @locationCode)", users, locationCode);

        private List<T> ForLog<T>(string sql, List<int> users, int? locationCode)
        {
            if (users == null || users.Count == 0)
                return new List<T>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<T>(sql, new { users, locationCode }).ToList();
            }
        }

        /// <summary>
        /// Gives each user exactly the selected levels, transaction types and export authorities (of the location); OperationResult 1
        /// when saved, 0 when there is no user.
        /// </summary>
        public void SaveUserAdminCommPrivilege(List<int> users, List<SecurityUserLevelModel> levels, List<SecurityUserTransTypeModel> transTypes,
            List<SecurityUserExportAuthorityModel> exportAuthorities, int? locationCode)
        {
            OperationResult = 0;
            if (users == null || users.Count == 0)
                return;
            var levelCodes = (levels ?? new List<SecurityUserLevelModel>()).Where(p => p.IsSelected).Select(p => p.LevelCode).Distinct().ToList();
            var typeCodes = (transTypes ?? new List<SecurityUserTransTypeModel>()).Where(p => p.IsSelected).Select(p => p.TransactionTypeCode).Distinct().ToList();
            var authorityCodes = (exportAuthorities ?? new List<SecurityUserExportAuthorityModel>()).Where(p => p.IsSelected).Select(p => p.AuthorityCode).Distinct().ToList();
            using (var scope = new TransactionScope(TransactionScopeOption.Required))
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("DELETE FROM AC_SecurityUserLevel WHERE SecurityUserCode IN @users", new { users });
                connection.Execute("DELETE FROM AC_SecurityUserTransType WHERE SecurityUserCode IN @users", new { users });
                connection.Execute("DELETE FROM AC_SecurityUserExportAuthority WHERE SecurityUserCode IN @users AND AuthorityCode IN " +
                    "(SELECT AuthorityCode FROM Authority WHERE @locationCode IS NULL OR LocationCode = @locationCode)", new { users, locationCode });
                foreach (int user in users)
                {
                    connection.Execute("INSERT INTO AC_SecurityUserLevel (SecurityUserCode, LevelCode) VALUES (@user, @code)", levelCodes.Select(code => new { user, code }));
                    connection.Execute("INSERT INTO AC_SecurityUserTransType (SecurityUserCode, TransactionTypeCode) VALUES (@user, @code)", typeCodes.Select(code => new { user, code }));
                    connection.Execute("INSERT INTO AC_SecurityUserExportAuthority (SecurityUserCode, AuthorityCode) VALUES (@user, @code)", authorityCodes.Select(code => new { user, code }));
                }
                scope.Complete();
                OperationResult = 1;
            }
        }
    }
}
