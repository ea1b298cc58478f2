using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.AdminComm;
using Models.Base;

namespace BLL.AdminComm
{
    /// <summary>The transactions waiting for an authority's answer.</summary>
    public partial class ACDashboardRepository
    {
        /// <summary>
        /// The open transactions sent to an authority that has not answered yet (AC_TransactionAuthority.IsReplied), in the location:
        /// type 1 those waiting at the authority asked for (the administrative communications authority when none), type 2 those
        /// waiting at the CEO's authority, any other type those waiting at the other authorities (or at the one asked for). With
        /// pendingOnOneAuthority a transaction waits only at the authority it was last sent to. acMode is the branch's ACMode setting.
        /// </summary>
        public List<TransactionModel> GetTransactionModelsPending(int? authorityCode, int acAuthorityCode, int ceoAuthorityCode, int acMode, int type, int? locationCode, bool pendingOnOneAuthority)
        {
            string authorityFilter;
            switch (type)
            {
                case 1:
                    authorityFilter = "ta.AuthorityCode = ISNULL(@authorityCode, @acAuthorityCode) ";
                    break;
                case 2:
                    authorityFilter = "ta.AuthorityCode = @ceoAuthorityCode ";
                    break;
                default:
                    authorityFilter = "ta.AuthorityCode NOT IN (@acAuthorityCode, @ceoAuthorityCode) AND (@authorityCode IS NULL OR ta.AuthorityCode = @authorityCode) ";
                    break;
            }
            string name = LanguageId == Languages.Arabic ? "Arabic_Name" : "Name";
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransactionModel>(
                    "SELECT t.TransactionCode, t.TransactionNo, t.Subject, t.AuthorityCode, t.TransactionStatusCode, t.TransactionDate, t.TransactionDateHijri, t.IsExternal, t.LocationCode, " +
                    "a." + name + " AS AuthorityName, ta.AuthorityCode AS PendingAuthorityCode, p." + name + " AS PendingAuthorityName, ta.SendingDate " +
                    "FROM AC_TransactionAuthority ta INNER JOIN AC_Transaction t ON t.TransactionCode = ta.TransactionCode " +
                    "LEFT JOIN Authority a ON a.AuthorityCode = t.AuthorityCode LEFT JOIN Authority p ON p.AuthorityCode = ta.AuthorityCode " +
                    "WHERE t.TransactionStatusCode <> @closed AND ISNULL(ta.IsReplied, 0) = 0 AND (@locationCode IS NULL OR t.LocationCode = @locationCode) AND " + authorityFilter +
                    (pendingOnOneAuthority ? "AND ta.TransactionAuthorityCode = (SELECT MAX(l.TransactionAuthorityCode) FROM AC_TransactionAuthority l WHERE l.TransactionCode = t.TransactionCode) " : "") +
                    "ORDER BY ta.SendingDate",
                    new { authorityCode, acAuthorityCode, ceoAuthorityCode, locationCode, closed = ClosedStatus, acMode }).ToList();
            }
        }
    }
}
