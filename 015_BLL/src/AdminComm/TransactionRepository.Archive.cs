using System.Linq;
using Models.AdminComm;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.AdminComm
{
    /// <summary>The closed (archived) transactions of the user's authorities.</summary>
    public partial class TransactionRepository
    {
        /// <summary>The status of a closed transaction (AC_TransactionStatus).</summary>
        private const int ClosedStatus = 3;

        internal string TransactionSelect =>
            "SELECT t.TransactionCode, t.TransactionNo, t.Subject, t.AuthorityCode, t.TransactionStatusCode, t.TransactionDate, t.TransactionDateHijri, t.IsExternal, t.LocationCode, " +
            (LanguageId == Languages.Arabic ? "a.Arabic_Name" : "a.Name") + " AS AuthorityName, " + (LanguageId == Languages.Arabic ? "s.Arabic_Name" : "s.Name") + " AS TransactionStatusName " +
            "FROM AC_Transaction t LEFT JOIN Authority a ON a.AuthorityCode = t.AuthorityCode LEFT JOIN AC_TransactionStatus s ON s.TransactionStatusCode = t.TransactionStatusCode ";

        /// <summary>
        /// The closed transactions that one of the user's authorities issued or was sent, in the user's location, filtered by the
        /// search's serial, subject, dates and kind; newest first.
        /// </summary>
        public PagingResult<TransactionModel> GetArchivedTransactions(TransactionSearch search, PagingRequest paging)
        {
            var authorities = (search.MyAuthoritiesIdz ?? Enumerable.Empty<int?>()).Where(p => p.HasValue).Select(p => p.Value).ToList();
            string query = TransactionSelect + "WHERE t.TransactionStatusCode = @closed " +
                "AND (t.AuthorityCode IN @authorities OR EXISTS (SELECT 1 FROM AC_TransactionAuthority ta WHERE ta.TransactionCode = t.TransactionCode AND ta.AuthorityCode IN @authorities)) " +
                "AND (@locationCode IS NULL OR t.LocationCode = @locationCode) AND (@serial IS NULL OR t.TransactionSerial = @serial) AND (@subject IS NULL OR t.Subject LIKE @subject) " +
                "AND (@fromDate IS NULL OR t.TransactionDate >= @fromDate) AND (@toDate IS NULL OR t.TransactionDate <= @toDate) AND (@isExternal IS NULL OR t.IsExternal = CASE @isExternal WHEN 1 THEN 1 ELSE 0 END)";
            return AdminCommPaging.Page<TransactionModel>(ConnectionString, query, "TransactionDate DESC", new
            {
                closed = ClosedStatus,
                authorities = authorities.Count > 0 ? authorities : new System.Collections.Generic.List<int> { 0 },
                locationCode = search.LocationCode,
                serial = search.SrchTransactionSerial,
                subject = string.IsNullOrWhiteSpace(search.SrchSubject) ? null : "%" + search.SrchSubject.Trim() + "%",
                fromDate = search.SrchTransactionDate,
                toDate = search.SrchToTransactionDate,
                isExternal = search.SrchIsExternal
            }, paging);
        }
    }
}
