using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.AdminComm;
using Models.Base;

namespace BLL.AdminComm
{
    /// <summary>
    /// The authorities' delegations (table AC_AuthorityDelegation) with Dapper. Partial: each screen's members may live
    /// in a file of their own.
    /// </summary>
    public partial class AuthorityDelegationRepository : BaseRepository
    {
        public AuthorityDelegationRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The active delegations that end within the next <paramref name="days"/> days (today included).</summary>
        public List<AuthorityDelegationModel> GetAuthorityDelegation(int days)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<AuthorityDelegationModel>(
                    "SELECT DelegationCode, AuthorityCode, FromDate, ToDate, RowStatusCode, CreatedBy, CreationDate, CreationDateHijri, ModifiedBy, ModificationDate, " +
                    "ModificationDateHijri FROM AC_AuthorityDelegation WHERE RowStatusCode = 1 AND ToDate >= @today AND ToDate < @until ORDER BY ToDate",
                    new { today = DateTime.Today, until = DateTime.Today.AddDays(days + 1) }).ToList();
            }
        }
    }
}
