using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.AdminComm;
using Models.Base;
using SSTArchitectureBase.Paging;

namespace BLL.AdminComm
{
    /// <summary>
    /// The incoming transactions of the user's authorities (AC_Transaction sent to them through AC_TransactionAuthority), their
    /// referral (release to the required authorities or return to the sender) with its steps (AC_TransactionHistory), the
    /// transactions tied to them (AC_TransactionRelated), the locations that saw them (AC_TransactionLocation) and their enquiries.
    /// </summary>
    public partial class TransactionRepository
    {
        private string IncomingName(string alias) => LanguageId == Languages.Arabic ? alias + ".Arabic_Name" : alias + ".Name";

        private string IncomingSelect =>
            "SELECT t.TransactionCode, t.TransactionNo, ISNULL(t.TransactionNo, CAST(t.TransactionCode AS NVARCHAR(20))) AS TransactionEncode, t.TransactionSerial, t.TransactionYear, " +
            "t.AuthoritySerial, t.Subject, t.Body, t.AuthorityCode, t.TransactionStatusCode, t.TransactionDate, t.TransactionDateHijri, t.IsExternal, t.LocationCode, t.PriorityDegreeCode, " +
            IncomingName("a") + " AS AuthorityName, " + IncomingName("s") + " AS TransactionStatusName, " + IncomingName("p") + " AS PriorityDegreeName, " +
            "(SELECT MAX(x.SendingDate) FROM AC_TransactionAuthority x WHERE x.TransactionCode = t.TransactionCode) AS SendingDate " +
            "FROM AC_Transaction t LEFT JOIN Authority a ON a.AuthorityCode = t.AuthorityCode LEFT JOIN AC_TransactionStatus s ON s.TransactionStatusCode = t.TransactionStatusCode " +
            "LEFT JOIN AC_PriorityDegree p ON p.PriorityDegreeCode = t.PriorityDegreeCode ";

        private static List<int> AuthorityIds(TransactionSearch search)
        {
            var ids = (search?.MyAuthoritiesIdz ?? Enumerable.Empty<int?>()).Where(a => a.HasValue).Select(a => a.Value).ToList();
            return ids.Count > 0 ? ids : new List<int> { 0 };
        }

        /// <summary>
        /// The transactions waiting at the user's authorities (not answered there, not closed) or, for the related transactions'
        /// window (<paramref name="isRelated"/>), every transaction the user's authorities issued or were sent; in the location,
        /// filtered by the search.
        /// </summary>
        private string IncomingQuery(bool isRelated) => IncomingSelect + "WHERE " +
            (isRelated
                ? "(t.AuthorityCode IN @ids OR EXISTS (SELECT 1 FROM AC_TransactionAuthority ta WHERE ta.TransactionCode = t.TransactionCode AND ta.AuthorityCode IN @ids)) "
                : "t.TransactionStatusCode <> @closed AND EXISTS (SELECT 1 FROM AC_TransactionAuthority ta WHERE ta.TransactionCode = t.TransactionCode AND ta.AuthorityCode IN @ids AND ta.IsReplied = 0) ") +
            "AND (@locationCode IS NULL OR t.LocationCode = @locationCode) AND (@serial IS NULL OR t.TransactionSerial = @serial) AND (@subject IS NULL OR t.Subject LIKE @subject) " +
            "AND (@fromDate IS NULL OR t.TransactionDate >= @fromDate) AND (@toDate IS NULL OR t.TransactionDate <= @toDate) " +
            "AND (@statusCode IS NULL OR t.TransactionStatusCode = @statusCode) AND (@isExternal IS NULL OR t.IsExternal = CASE @isExternal WHEN 1 THEN 1 ELSE 0 END)";

        private object IncomingParameters(TransactionSearch search) => new
        {
            ids = AuthorityIds(search),
            closed = (int)TransactionStatus.Closed,
            locationCode = search.LocationCode,
            serial = search.SrchTransactionSerial,
            subject = string.IsNullOrWhiteSpace(search.SrchSubject) ? null : "%" + search.SrchSubject.Trim() + "%",
            fromDate = search.SrchTransactionDate,
            toDate = search.SrchToTransactionDate,
            statusCode = search.SrchTransactionStatusCode,
            isExternal = search.SrchIsExternal
        };

        public PagingResult<TransactionModel> GetIncomingTransactionsPaging(TransactionSearch search, TimeZoneInfo timeZone, bool isRelated, int transferMonitoredAuthorityCode, PagingRequest paging) =>
            AdminCommPaging.Page<TransactionModel>(ConnectionString, IncomingQuery(isRelated), "TransactionDate DESC", IncomingParameters(search), paging);

        public List<TransactionModel> GetIncomingTransactions(TransactionSearch search, TimeZoneInfo timeZone, bool isRelated)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransactionModel>(IncomingQuery(isRelated) + " ORDER BY t.TransactionDate DESC", IncomingParameters(search)).ToList();
            }
        }

        /// <summary>The incoming transactions not yet received at the user's authorities.</summary>
        public int GetPendingTransactionsCount(TransactionSearch search)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(DISTINCT t.TransactionCode) FROM AC_TransactionAuthority ta INNER JOIN AC_Transaction t ON t.TransactionCode = ta.TransactionCode " +
                    "WHERE ta.AuthorityCode IN @ids AND ta.IsReplied = 0 AND ta.IsReceived = 0 AND t.TransactionStatusCode <> @closed AND (@locationCode IS NULL OR t.LocationCode = @locationCode)",
                    new { ids = AuthorityIds(search), closed = (int)TransactionStatus.Closed, locationCode = search.LocationCode });
            }
        }

        public int GetPendingOutGoingTransactionsCount(TransactionSearch search) => GetOutgoingTransactionsCount(search);

        /// <summary>The next serial of the location's transactions of the year, of the kind (external or internal).</summary>
        public long? GetNextTransactionSerial(int? locationCode, byte transactionYear, bool isExternal)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<long?>(
                    "SELECT ISNULL(MAX(TransactionSerial), 0) + 1 FROM AC_Transaction WHERE (LocationCode = @locationCode OR (@locationCode IS NULL AND LocationCode IS NULL)) " +
                    "AND TransactionYear = @transactionYear AND IsExternal = @isExternal", new { locationCode, transactionYear, isExternal });
            }
        }

        /// <summary>Whether another transaction of the location, year and kind has the serial.</summary>
        public bool IsTransactionSerialExist(int? locationCode, int? transactionCode, long? transactionSerial, byte? transactionYear, bool isExternal)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM AC_Transaction WHERE (LocationCode = @locationCode OR (@locationCode IS NULL AND LocationCode IS NULL)) AND TransactionSerial = @transactionSerial " +
                    "AND TransactionYear = @transactionYear AND IsExternal = @isExternal AND (@transactionCode IS NULL OR TransactionCode <> @transactionCode)",
                    new { locationCode, transactionCode, transactionSerial, transactionYear, isExternal }) > 0;
            }
        }

        /// <summary>The transaction with the authorities it was sent to and its steps (what its log records).</summary>
        public TransactionModel GetTransactionForLog(int transactionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var model = connection.QueryFirstOrDefault<TransactionModel>(IncomingSelect + "WHERE t.TransactionCode = @transactionCode", new { transactionCode });
                if (model == null)
                    return null;
                model.TransactionAuthorities = connection.Query<TransactionAuthorityModel>(
                    "SELECT ta.TransactionAuthorityCode, ta.TransactionCode, ta.AuthorityCode, " + IncomingName("a") + " AS AuthorityName, ta.ActionTypeCode, ta.SendingDate, ta.IsReplied " +
                    "FROM AC_TransactionAuthority ta LEFT JOIN Authority a ON a.AuthorityCode = ta.AuthorityCode WHERE ta.TransactionCode = @transactionCode ORDER BY ta.TransactionAuthorityCode",
                    new { transactionCode }).ToList();
                model.TransactionHistories = connection.Query<TransactionHistoryModel>(
                    "SELECT TransactionHistoryCode, TransactionCode, TransactionStatusCode, ChangedBy, ChangeDate, ChangeDateHijri, Comment, AuthorityReleaseCode, AuthorityExportCode " +
                    "FROM AC_TransactionHistory WHERE TransactionCode = @transactionCode ORDER BY TransactionHistoryCode", new { transactionCode }).ToList();
                return model;
            }
        }

        public TransactionModel GetTransactionById(int transactionCode) => GetTransactionForLog(transactionCode);

        /// <summary>
        /// Saves the referral: a new transaction (no code) is entered, an existing one takes the status, serial and priority
        /// given; the releasing authority's copy is answered, the required authorities are sent the transaction and the steps
        /// are recorded. OperationResult is the transaction's code.
        /// </summary>
        public void ReferralTransaction(TransactionModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                if (!model.TransactionCode.HasValue || model.TransactionCode == 0)
                {
                    model.TransactionCode = connection.ExecuteScalar<int>(
                        "INSERT INTO AC_Transaction (TransactionNo, Subject, Body, AuthorityCode, TransactionStatusCode, TransactionDate, TransactionDateHijri, IsExternal, LocationCode, " +
                        "PriorityDegreeCode, CreatedBy, CreationDate) VALUES (@TransactionNo, @Subject, @Body, @AuthorityCode, @TransactionStatusCode, @TransactionDate, @TransactionDateHijri, " +
                        "@IsExternal, @LocationCode, @PriorityDegreeCode, @ModifiedBy, @ModificationDate); SELECT CAST(SCOPE_IDENTITY() AS int)", model);
                }
                if (model.TransactionSerial.HasValue && string.IsNullOrEmpty(model.TransactionNo))
                    model.TransactionNo = (string.IsNullOrEmpty(model.AuthoritySerial) ? "" : model.AuthoritySerial + "/") + model.TransactionSerial + "/" + model.TransactionYear;
                OperationResult = connection.Execute(
                    "UPDATE AC_Transaction SET TransactionStatusCode = @TransactionStatusCode, TransactionSerial = @TransactionSerial, TransactionYear = @TransactionYear, " +
                    "AuthoritySerial = @AuthoritySerial, TransactionNo = @TransactionNo, PriorityDegreeCode = ISNULL(@PriorityDegreeCode, PriorityDegreeCode), " +
                    "ModifiedBy = @ModifiedBy, ModificationDate = @ModificationDate, ModificationDateHijri = @ModificationDateHijri WHERE TransactionCode = @TransactionCode", model) > 0
                    ? model.TransactionCode.Value : 0;
                if (OperationResult == 0)
                    return;

                foreach (var releaseCode in model.TransactionHistories.Select(h => h.AuthorityReleaseCode).Where(c => c.HasValue).Distinct())
                {
                    connection.Execute("UPDATE AC_TransactionAuthority SET IsReplied = 1 WHERE TransactionCode = @transactionCode AND AuthorityCode = @releaseCode AND IsReplied = 0",
                        new { transactionCode = model.TransactionCode, releaseCode });
                }
                if (model.TransactionStatusCode == (int)TransactionStatus.Released)
                {
                    foreach (var authority in model.TransactionAuthorities)
                    {
                        connection.Execute("INSERT INTO AC_TransactionAuthority (TransactionCode, AuthorityCode, ActionTypeCode, SendingDate) VALUES (@TransactionCode, @AuthorityCode, @ActionTypeCode, @SendingDate)",
                            new { model.TransactionCode, authority.AuthorityCode, authority.ActionTypeCode, SendingDate = model.ModificationDate ?? DateTime.Now });
                    }
                }
                foreach (var history in model.TransactionHistories)
                {
                    history.TransactionCode = model.TransactionCode.Value;
                    AddHistory(connection, history);
                }
            }
        }

        private static void AddHistory(SqlConnection connection, TransactionHistoryModel history)
        {
            connection.Execute(
                "INSERT INTO AC_TransactionHistory (TransactionCode, TransactionStatusCode, ChangedBy, ChangeDate, ChangeDateHijri, Comment, AuthorityReleaseCode, AuthorityExportCode) " +
                "VALUES (@TransactionCode, @TransactionStatusCode, @ChangedBy, @ChangeDate, @ChangeDateHijri, @Comment, @AuthorityReleaseCode, @AuthorityExportCode)", history);
        }

        /// <summary>Records that the location saw the transaction (once).</summary>
        public void SaveTransactionLocations(int transactionCode, int? locationCode)
        {
            if (!locationCode.HasValue)
                return;
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute(
                    "INSERT INTO AC_TransactionLocation (TransactionCode, LocationCode) SELECT @transactionCode, @locationCode " +
                    "WHERE NOT EXISTS (SELECT 1 FROM AC_TransactionLocation WHERE TransactionCode = @transactionCode AND LocationCode = @locationCode)", new { transactionCode, locationCode });
            }
        }

        /// <summary>Changes the transaction's priority and records the step.</summary>
        public void ChangePriorityDegree(int transactionCode, int priorityDegreeCode, TransactionHistoryModel history)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE AC_Transaction SET PriorityDegreeCode = @priorityDegreeCode WHERE TransactionCode = @transactionCode", new { transactionCode, priorityDegreeCode });
                if (OperationResult > 0)
                    AddHistory(connection, history);
            }
        }

        /// <summary>The transactions tied to the transaction, as the user's authorities may see them.</summary>
        public List<TransactionModel> GetTransactionRelated(int transactionCode, TransactionSearch search, TimeZoneInfo timeZone, int transferMonitoredAuthorityCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransactionModel>(IncomingSelect +
                    "WHERE t.TransactionCode IN (SELECT RelatedTransactionCode FROM AC_TransactionRelated WHERE TransactionCode = @transactionCode) " +
                    "AND (@locationCode IS NULL OR t.LocationCode = @locationCode) ORDER BY t.TransactionDate DESC", new { transactionCode, locationCode = search?.LocationCode }).ToList();
            }
        }

        /// <summary>Replaces the transactions tied to the transaction; OperationResult is the rows saved (1 when the list is emptied).</summary>
        public void SaveTransactionRelated(List<TransactionRelatedModel> transactionRelated, int transactionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                int deleted = connection.Execute("DELETE FROM AC_TransactionRelated WHERE TransactionCode = @transactionCode", new { transactionCode });
                int saved = 0;
                foreach (var related in transactionRelated ?? new List<TransactionRelatedModel>())
                {
                    related.TransactionCode = transactionCode;
                    saved += connection.Execute("INSERT INTO AC_TransactionRelated (TransactionCode, RelatedTransactionCode, CreatedBy, CreationDate, CreationDateHijri) " +
                        "VALUES (@TransactionCode, @RelatedTransactionCode, @CreatedBy, @CreationDate, @CreationDateHijri)", related);
                }
                OperationResult = saved > 0 ? saved : (transactionRelated == null || transactionRelated.Count == 0 ? 1 : 0);
            }
        }

        /// <summary>The authorities the transaction waits at (with <paramref name="onlyLast"/> only the one it was last sent to).</summary>
        public List<AuthorityModel> GetPendingAuthorities(int transactionCode, bool onlyLast)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<AuthorityModel>(
                    "SELECT a.AuthorityCode, a.Name, a.Arabic_Name, " + IncomingName("a") + " AS DisplayName, a.LocationCode, a.AuthorityKind FROM AC_TransactionAuthority ta " +
                    "INNER JOIN Authority a ON a.AuthorityCode = ta.AuthorityCode WHERE ta.TransactionCode = @transactionCode AND ta.IsReplied = 0 " +
                    (onlyLast ? "AND ta.TransactionAuthorityCode = (SELECT MAX(l.TransactionAuthorityCode) FROM AC_TransactionAuthority l WHERE l.TransactionCode = ta.TransactionCode) " : "") +
                    "ORDER BY ta.TransactionAuthorityCode", new { transactionCode }).ToList();
            }
        }

        /// <summary>Whether an enquiry on the transaction is still open (not finished).</summary>
        public bool CheckTransHaveOpenEnquiry(int transactionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM AC_TransactionEnquiry WHERE TransactionCode = @transactionCode AND Status <> @finished",
                    new { transactionCode, finished = (byte)Models.AdminComm.Constants.EnquiryStatusKinds.Finished }) > 0;
            }
        }

        public PagingResult<TransactionEnquiryModel> GetTransactionEnquiry(int transactionCode, PagingRequest paging) => GetAllTransEnquiryForReply(transactionCode, paging);
    }

    public partial class AuthorityRepository
    {
        /// <summary>Every authority (the referral's choice of required authorities).</summary>
        public List<AuthorityModel> GetAll() => GetAllAuthorities();
    }

    public partial class AuthorityDelegationRepository
    {
        /// <summary>The authority the authority's work is delegated to on the date (an active delegation), null when none.</summary>
        public int? GetDelegatedAuthority(int authorityCode, DateTime date)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>(
                    "SELECT TOP 1 DelegatedAuthorityCode FROM AC_AuthorityDelegation WHERE AuthorityCode = @authorityCode AND RowStatusCode = 1 AND DelegatedAuthorityCode IS NOT NULL " +
                    "AND FromDate <= @date AND ToDate >= @date ORDER BY DelegationCode DESC", new { authorityCode, date = date.Date });
            }
        }
    }
}

namespace BLL.Common
{
    public partial class LookupRepository
    {
        /// <summary>The kinds of action taken on a transaction (the AC lookup's list).</summary>
        public List<LookupModel> GetActionTypes()
        {
            using (var repository = new BLL.AdminComm.LookupRepository(ConnectionString, LanguageId))
            {
                return repository.GetActionTypes();
            }
        }
    }
}
