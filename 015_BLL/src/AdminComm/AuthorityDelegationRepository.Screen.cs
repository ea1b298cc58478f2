using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Dapper;
using Models.AdminComm;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.AdminComm
{
    /// <summary>
    /// The delegations' screen. A delegation is active while RowStatusCode is 1; deleting one sets it to 0. An authority may not be
    /// delegated twice over the same days (Add and Edit give -1).
    /// </summary>
    public partial class AuthorityDelegationRepository
    {
        private string Name(string alias) => LanguageId == Languages.Arabic ? alias + ".Arabic_Name" : alias + ".Name";

        private string Select => "SELECT d.DelegationCode, d.AuthorityCode, d.DelegatedAuthorityCode, d.FromDate, d.ToDate, d.Notes, d.RowStatusCode, d.CreatedBy, d.CreationDate, " +
            "d.CreationDateHijri, d.ModifiedBy, d.ModificationDate, d.ModificationDateHijri, " + Name("a") + " AS AuthorityName, " + Name("g") + " AS DelegatedAuthorityName " +
            "FROM AC_AuthorityDelegation d LEFT JOIN Authority a ON a.AuthorityCode = d.AuthorityCode LEFT JOIN Authority g ON g.AuthorityCode = d.DelegatedAuthorityCode ";

        /// <summary>The active delegations of the authorities (every authority when null), filtered by the delegated and delegating authority and the dates.</summary>
        public PagingResult<AuthorityDelegationModel> GetAll(List<int> authorities, PagingRequest paging, int? srcAuthority, int? srcDelegatorAuthority, DateTime? srcFromDate, DateTime? srcToDate) =>
            AdminCommPaging.Page<AuthorityDelegationModel>(ConnectionString, Select + "WHERE d.RowStatusCode = 1 " +
                (authorities != null ? "AND (d.AuthorityCode IN @authorities OR d.DelegatedAuthorityCode IN @authorities) " : "") +
                "AND (@srcAuthority IS NULL OR d.DelegatedAuthorityCode = @srcAuthority) AND (@srcDelegatorAuthority IS NULL OR d.AuthorityCode = @srcDelegatorAuthority) " +
                "AND (@srcFromDate IS NULL OR d.ToDate >= @srcFromDate) AND (@srcToDate IS NULL OR d.FromDate <= @srcToDate)", "FromDate DESC",
                new { authorities = authorities != null && authorities.Count == 0 ? new List<int> { 0 } : authorities, srcAuthority, srcDelegatorAuthority, srcFromDate, srcToDate }, paging);

        public AuthorityDelegationModel GetById(int id)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<AuthorityDelegationModel>(Select + "WHERE d.DelegationCode = @id", new { id });
            }
        }

        private static bool Overlaps(SqlConnection connection, AuthorityDelegationModel model) =>
            connection.ExecuteScalar<int>("SELECT COUNT(1) FROM AC_AuthorityDelegation WHERE RowStatusCode = 1 AND AuthorityCode = @AuthorityCode " +
                "AND FromDate <= @ToDate AND ToDate >= @FromDate AND (@DelegationCode IS NULL OR DelegationCode <> @DelegationCode)", model) > 0;

        public int Add(AuthorityDelegationModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (Overlaps(connection, model))
                {
                    OperationResult = -1;
                    return 0;
                }
                int code = connection.ExecuteScalar<int>("INSERT INTO AC_AuthorityDelegation (AuthorityCode, DelegatedAuthorityCode, FromDate, ToDate, Notes, RowStatusCode, CreatedBy, CreationDate, CreationDateHijri) " +
                    "VALUES (@AuthorityCode, @DelegatedAuthorityCode, @FromDate, @ToDate, @Notes, 1, @CreatedBy, @CreationDate, @CreationDateHijri); SELECT CAST(SCOPE_IDENTITY() AS int);", model);
                OperationResult = code > 0 ? 1 : 0;
                return code;
            }
        }

        public void Edit(AuthorityDelegationModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                if (Overlaps(connection, model))
                {
                    OperationResult = -1;
                    return;
                }
                OperationResult = connection.Execute("UPDATE AC_AuthorityDelegation SET AuthorityCode = @AuthorityCode, DelegatedAuthorityCode = @DelegatedAuthorityCode, FromDate = @FromDate, " +
                    "ToDate = @ToDate, Notes = @Notes, ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate, ModificationDateHijri = @ModificationDateHijri WHERE DelegationCode = @DelegationCode", model);
            }
        }

        /// <summary>Ends the delegation (RowStatusCode 0), recording who did it and when.</summary>
        public void Delete(int id, int userCode, DateTime date, string dateHijri)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE AC_AuthorityDelegation SET RowStatusCode = 0, ModifiedBy = @userCode, ModificationDate = @date, ModificationDateHijri = @dateHijri " +
                    "WHERE DelegationCode = @id", new { id, userCode, date, dateHijri });
            }
        }
    }
}
