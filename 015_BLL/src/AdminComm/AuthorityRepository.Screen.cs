using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.AdminComm;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.AdminComm
{
    /// <summary>The authorities' screen: list, one authority, add, edit, delete (-1 while the system uses it), uniqueness checks.</summary>
    public partial class AuthorityRepository
    {
        private string AuthorityName(string alias) => LanguageId == Languages.Arabic ? alias + ".Arabic_Name" : alias + ".Name";

        private string AuthoritySelect => "SELECT a.AuthorityCode, a.Name, a.Arabic_Name, " + AuthorityName("a") + " AS DisplayName, a.LocationCode, a.AuthorityKind, " +
            "a.AuthoritySerial, a.ExternalAuthoritySerial, a.AuthorityLevel, a.DepartmentCode, " + AuthorityName("l") + " AS LocationName FROM Authority a LEFT JOIN Location l ON l.LocationCode = a.LocationCode ";

        /// <summary>The authorities of the location (every location when null), a page at a time.</summary>
        public PagingResult<AuthorityModel> GetAuthoritySearch(int? locationCode, PagingRequest paging) =>
            AdminCommPaging.Page<AuthorityModel>(ConnectionString, AuthoritySelect + "WHERE (@locationCode IS NULL OR a.LocationCode = @locationCode)", "AuthorityCode",
                new { locationCode }, paging);

        public AuthorityModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<AuthorityModel>(AuthoritySelect + "WHERE a.AuthorityCode = @id", new { id });
            }
        }

        public List<AuthorityModel> GetAllAuthorities()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<AuthorityModel>(AuthoritySelect + "ORDER BY " + AuthorityName("a")).ToList();
            }
        }

        /// <summary>The authorities of the other locations (to delegate to or send to).</summary>
        public List<AuthorityModel> GetAuthoritiesByLocationOther(int? locationCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<AuthorityModel>(AuthoritySelect + "WHERE @locationCode IS NULL OR a.LocationCode <> @locationCode ORDER BY " + AuthorityName("a"), new { locationCode }).ToList();
            }
        }

        /// <summary>The authorities of the location given to the user (SecurityUserAuthority).</summary>
        public List<AuthorityModel> GetUserAuthorities(int userCode, int? locationCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<AuthorityModel>(AuthoritySelect + "INNER JOIN SecurityUserAuthority ua ON ua.AuthorityCode = a.AuthorityCode " +
                    "WHERE ua.SecurityUserCode = @userCode AND (@locationCode IS NULL OR a.LocationCode = @locationCode) ORDER BY a.AuthorityCode", new { userCode, locationCode }).ToList();
            }
        }

        public int Add(AuthorityModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int code = connection.ExecuteScalar<int>("INSERT INTO Authority (Name, Arabic_Name, LocationCode, AuthorityKind, AuthoritySerial, ExternalAuthoritySerial, AuthorityLevel, DepartmentCode) " +
                    "VALUES (@Name, @Arabic_Name, @LocationCode, @AuthorityKind, @AuthoritySerial, @ExternalAuthoritySerial, @AuthorityLevel, @DepartmentCode); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(AuthorityModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE Authority SET Name = @Name, Arabic_Name = @Arabic_Name, LocationCode = @LocationCode, AuthorityKind = @AuthorityKind, " +
                    "AuthoritySerial = @AuthoritySerial, ExternalAuthoritySerial = @ExternalAuthoritySerial, AuthorityLevel = @AuthorityLevel, DepartmentCode = @DepartmentCode WHERE AuthorityCode = @AuthorityCode", model);
            }
        }

        /// <summary>Deletes the authority; -1 (kept) while a transaction, a user or a delegation refers to it.</summary>
        public void Delete(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (connection.ExecuteScalar<int>("SELECT (SELECT COUNT(1) FROM AC_Transaction WHERE AuthorityCode = @id) + (SELECT COUNT(1) FROM AC_TransactionAuthority WHERE AuthorityCode = @id) + " +
                    "(SELECT COUNT(1) FROM SecurityUserAuthority WHERE AuthorityCode = @id) + (SELECT COUNT(1) FROM AC_AuthorityDelegation WHERE RowStatusCode = 1 AND (AuthorityCode = @id OR DelegatedAuthorityCode = @id))", new { id }) > 0)
                {
                    OperationResult = -1;
                    return;
                }
                OperationResult = connection.Execute("DELETE FROM Authority WHERE AuthorityCode = @id", new { id });
            }
        }

        public bool IsAuthoritySerialExist(int? authorityCode, string authoritySerial) => Exists("AuthoritySerial", authorityCode, authoritySerial);

        public bool IsExternalAuthoritySerialExist(int? authorityCode, string externalAuthoritySerial) => Exists("ExternalAuthoritySerial", authorityCode, externalAuthoritySerial);

        public bool IsEnglishNameAvailableExist(int? authorityCode, string name) => Exists("Name", authorityCode, name);

        public bool IsArabicNameAvailableExist(int? authorityCode, string arabicName) => Exists("Arabic_Name", authorityCode, arabicName);

        /// <summary>True when another authority (not the one being edited) has the value in the column.</summary>
        private bool Exists(string column, int? authorityCode, string value)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM Authority WHERE " + column + " = @value AND (@authorityCode IS NULL OR AuthorityCode <> @authorityCode)",
                    new { value, authorityCode }) > 0;
            }
        }
    }
}
