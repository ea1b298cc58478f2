using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.AdminComm;
using Models.Base;
using Models.Common;

namespace BLL.AdminComm
{
    /// <summary>
    /// The features of a transaction (TransactionFeatureController): its sending to authorities (AC_TransactionAuthority) and of
    /// its image (AC_TransactionAuthorityImage), its closing (which puts it in the archive), its referral to the main company
    /// (a reply, AC_TransactionReply) and the revoke of a referral; every step is written to AC_TransactionHistory.
    /// </summary>
    public partial class TransactionRepository
    {
        private const string HistoryInsert = "INSERT INTO AC_TransactionHistory (TransactionCode, TransactionStatusCode, ChangedBy, ChangeDate, ChangeDateHijri, Comment, AuthorityReleaseCode, AuthorityExportCode, TransactionReplyCode) " +
            "VALUES (@TransactionCode, @TransactionStatusCode, @ChangedBy, @ChangeDate, @ChangeDateHijri, @Comment, @AuthorityReleaseCode, @AuthorityExportCode, @TransactionReplyCode)";

        public List<TransactionHistoryModel> GetTransactionHistoryForLog(int transactionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<TransactionHistoryModel>("SELECT * FROM AC_TransactionHistory WHERE TransactionCode = @transactionCode ORDER BY TransactionHistoryCode", new { transactionCode }).ToList();
        }

        public int? GetTransactionStatus(int transactionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.ExecuteScalar<int?>("SELECT TransactionStatusCode FROM AC_Transaction WHERE TransactionCode = @transactionCode", new { transactionCode });
        }

        /// <summary>Adds the steps; OperationResult is the rows added.</summary>
        public void SaveTransactionHistories(List<TransactionHistoryModel> histories)
        {
            using (var connection = new SqlConnection(ConnectionString))
                OperationResult = histories.Sum(h => connection.Execute(HistoryInsert, h));
        }

        /// <summary>The transaction with its issuer and whether it went to more than one location.</summary>
        public TransactionModel GetTransactionDetail(int transactionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var model = connection.QueryFirstOrDefault<TransactionModel>(IncomingSelect + "WHERE t.TransactionCode = @transactionCode", new { transactionCode });
                if (model != null)
                    model.IsTransactionHasMultiLocation = connection.ExecuteScalar<int>("SELECT COUNT(DISTINCT LocationCode) FROM AC_TransactionLocation WHERE TransactionCode = @transactionCode", new { transactionCode }) > 1;
                return model;
            }
        }

        /// <summary>Closes the transaction: closed status, answered at every authority, a step with the comment; OperationResult is the transactions closed.</summary>
        public void CloseTransaction(int transactionCode, int userCode, DateTime date, string dateHijri, string comment, int actionAuthorityCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE AC_Transaction SET TransactionStatusCode = @closed, ModifiedBy = @userCode, ModificationDate = @date, ModificationDateHijri = @dateHijri " +
                    "WHERE TransactionCode = @transactionCode AND TransactionStatusCode <> @closed", new { transactionCode, userCode, date, dateHijri, closed = (int)TransactionStatus.Closed });
                if (OperationResult == 0) return;
                connection.Execute("UPDATE AC_TransactionAuthority SET IsReplied = 1 WHERE TransactionCode = @transactionCode", new { transactionCode });
                connection.Execute(HistoryInsert, new TransactionHistoryModel { TransactionCode = transactionCode, TransactionStatusCode = (int)TransactionStatus.Closed, ChangedBy = userCode,
                    ChangeDate = date, ChangeDateHijri = dateHijri, Comment = comment, AuthorityReleaseCode = actionAuthorityCode });
            }
        }

        /// <summary>Refers the transaction to the main company's authority (the step's export authority), answered at the releasing one; OperationResult is the rows changed.</summary>
        public void ReferralTransactionToMainCompany(TransactionHistoryModel history, int? mainLocationCode, int exportAuthorityCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                OperationResult = connection.Execute("UPDATE AC_Transaction SET TransactionStatusCode = @TransactionStatusCode, ModifiedBy = @ChangedBy, ModificationDate = @ChangeDate WHERE TransactionCode = @TransactionCode", history);
                if (OperationResult == 0) return;
                connection.Execute("UPDATE AC_TransactionAuthority SET IsReplied = 1 WHERE TransactionCode = @TransactionCode AND AuthorityCode = @AuthorityReleaseCode", history);
                if (connection.Execute("UPDATE AC_TransactionAuthority SET IsReplied = 0, NeedReply = 1 WHERE TransactionCode = @TransactionCode AND AuthorityCode = @AuthorityExportCode", history) == 0)
                    connection.Execute("INSERT INTO AC_TransactionAuthority (TransactionCode, AuthorityCode, SendingDate, NeedReply) VALUES (@TransactionCode, @AuthorityExportCode, @ChangeDate, 1)", history);
                SaveTransactionLocations(history.TransactionCode, mainLocationCode);
                connection.Execute(HistoryInsert, history);
            }
        }

        public void RevokeTransaction(int transactionCode, int acAuthorityCode, DateTime date, string dateHijri, int userCode) =>
            RevokeSkippedTransaction(transactionCode, acAuthorityCode, date, dateHijri, userCode, acAuthorityCode);

        /// <summary>
        /// Takes the referral back: the authorities that have not answered lose the transaction, which waits again at the AC
        /// authority (released status, a step by <paramref name="releaseAuthorityCode"/>); OperationResult is the rows changed.
        /// </summary>
        public void RevokeSkippedTransaction(int transactionCode, int acAuthorityCode, DateTime date, string dateHijri, int userCode, int releaseAuthorityCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("DELETE FROM AC_TransactionAuthority WHERE TransactionCode = @transactionCode AND IsReplied = 0 AND AuthorityCode <> @acAuthorityCode", new { transactionCode, acAuthorityCode });
                if (connection.Execute("UPDATE AC_TransactionAuthority SET IsReplied = 0 WHERE TransactionCode = @transactionCode AND AuthorityCode = @acAuthorityCode", new { transactionCode, acAuthorityCode }) == 0)
                    connection.Execute("INSERT INTO AC_TransactionAuthority (TransactionCode, AuthorityCode, SendingDate) VALUES (@transactionCode, @acAuthorityCode, @date)", new { transactionCode, acAuthorityCode, date });
                OperationResult = connection.Execute("UPDATE AC_Transaction SET TransactionStatusCode = @released, ModifiedBy = @userCode, ModificationDate = @date WHERE TransactionCode = @transactionCode",
                    new { transactionCode, userCode, date, released = (int)TransactionStatus.Released });
                if (OperationResult > 0)
                    connection.Execute(HistoryInsert, new TransactionHistoryModel { TransactionCode = transactionCode, TransactionStatusCode = (int)TransactionStatus.Released, ChangedBy = userCode,
                        ChangeDate = date, ChangeDateHijri = dateHijri, AuthorityReleaseCode = releaseAuthorityCode, AuthorityExportCode = acAuthorityCode });
            }
        }

        /// <summary>The open transactions the user's authorities issued that wait at an authority outside the user's locations (AuthorityName: where).</summary>
        public List<TransactionModel> GetPendingTransactionLocation(List<UserLocationModel> userLocations, TransactionSearch search)
        {
            var locations = (userLocations ?? new List<UserLocationModel>()).Select(p => p.LocationCode).DefaultIfEmpty(0).ToList();
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<TransactionModel>(
                    "SELECT t.TransactionCode, t.TransactionNo, t.Subject, t.TransactionDate, t.TransactionStatusCode, t.IsExternal, t.AuthorityCode, " + IncomingName("a") + " AS AuthorityName " +
                    "FROM AC_Transaction t INNER JOIN AC_TransactionAuthority ta ON ta.TransactionCode = t.TransactionCode AND ta.IsReplied = 0 INNER JOIN Authority a ON a.AuthorityCode = ta.AuthorityCode " +
                    "WHERE t.TransactionStatusCode <> @closed AND t.AuthorityCode IN @ids AND a.LocationCode NOT IN @locations ORDER BY t.TransactionDate DESC",
                    new { closed = (int)TransactionStatus.Closed, ids = AuthorityIds(search), locations }).ToList();
        }
    }

    public partial class TransactionAuthorityRepository
    {
        private string Name(string alias) => LanguageId == Languages.Arabic ? alias + ".Arabic_Name" : alias + ".Name";

        /// <summary>
        /// The authorities of the location (but the user's own) a transaction can be sent to, by serial and name; those it was
        /// sent to carry their AC_TransactionAuthority row (TransactionAuthorityCode, NeedReply).
        /// </summary>
        public List<TransactionAuthorityModel> GetTransactionAuthorities(int locationCode, int transactionCode, string authoritySerial, string authorityName, int acMode, List<UserAuthorityModel> userAuthorities)
        {
            var own = (userAuthorities ?? new List<UserAuthorityModel>()).Select(p => p.AuthorityCode).DefaultIfEmpty(0).ToList();
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<TransactionAuthorityModel>(
                    "SELECT ISNULL(ta.TransactionAuthorityCode, 0) AS TransactionAuthorityCode, @transactionCode AS TransactionCode, a.AuthorityCode, " + Name("a") + " AS AuthorityName, " +
                    "ta.ActionTypeCode, ta.SendingDate, ISNULL(ta.IsReplied, 0) AS IsReplied, ISNULL(ta.NeedReply, 0) AS NeedReply FROM Authority a " +
                    "LEFT JOIN AC_TransactionAuthority ta ON ta.AuthorityCode = a.AuthorityCode AND ta.TransactionCode = @transactionCode " +
                    "WHERE a.LocationCode = @locationCode AND a.AuthorityCode NOT IN @own AND (@authoritySerial IS NULL OR a.AuthoritySerial LIKE @authoritySerial) " +
                    "AND (@authorityName IS NULL OR a.Name LIKE @authorityName OR a.Arabic_Name LIKE @authorityName) ORDER BY a.AuthorityCode",
                    new { locationCode, transactionCode, own, authoritySerial = string.IsNullOrWhiteSpace(authoritySerial) ? null : "%" + authoritySerial.Trim() + "%",
                        authorityName = string.IsNullOrWhiteSpace(authorityName) ? null : "%" + authorityName.Trim() + "%" }).ToList();
        }

        public List<TransactionAuthorityModel> GetTransactionAuthoritiesForLog(int transactionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<TransactionAuthorityModel>("SELECT * FROM AC_TransactionAuthority WHERE TransactionCode = @transactionCode ORDER BY TransactionAuthorityCode", new { transactionCode }).ToList();
        }

        public List<int> GetTransactionAuthoritiesIdz(int transactionCode) => GetTransactionAuthoritiesForLog(transactionCode).Select(p => p.AuthorityCode).ToList();

        /// <summary>The authorities the transaction was sent to, with their location and kind.</summary>
        public List<AuthorityModel> GetTransactionAuthoritiesInfo(int transactionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<AuthorityModel>("SELECT a.AuthorityCode, a.Name, a.Arabic_Name, " + Name("a") + " AS DisplayName, a.LocationCode, a.AuthorityKind FROM AC_TransactionAuthority ta " +
                    "INNER JOIN Authority a ON a.AuthorityCode = ta.AuthorityCode WHERE ta.TransactionCode = @transactionCode", new { transactionCode }).ToList();
        }

        /// <summary>
        /// Makes the chosen authorities those the transaction is sent to: the others not yet answered are dropped, the new ones
        /// added (sent now), the reply asked of each set; OperationResult is the authorities kept or added.
        /// </summary>
        public void SaveTransactionAuthorities(List<TransactionAuthorityModel> authorities, int locationCode)
        {
            var transactionCode = authorities[0].TransactionCode;
            var codes = authorities.Select(p => p.AuthorityCode).ToList();
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("DELETE FROM AC_TransactionAuthority WHERE TransactionCode = @transactionCode AND IsReplied = 0 AND AuthorityCode NOT IN @codes " +
                    "AND AuthorityCode IN (SELECT AuthorityCode FROM Authority WHERE LocationCode = @locationCode)", new { transactionCode, codes, locationCode });
                OperationResult = 0;
                foreach (var authority in authorities)
                {
                    var changed = connection.Execute("UPDATE AC_TransactionAuthority SET NeedReply = @NeedReply, ActionTypeCode = ISNULL(@ActionTypeCode, ActionTypeCode) " +
                        "WHERE TransactionCode = @TransactionCode AND AuthorityCode = @AuthorityCode", authority);
                    if (changed == 0)
                        changed = connection.Execute("INSERT INTO AC_TransactionAuthority (TransactionCode, AuthorityCode, ActionTypeCode, SendingDate, NeedReply) " +
                            "VALUES (@TransactionCode, @AuthorityCode, @ActionTypeCode, GETDATE(), @NeedReply)", authority);
                    OperationResult += changed;
                }
            }
        }

        /// <summary>The authorities of the locations a transaction's image can go to; those it went to carry SendImageDate.</summary>
        public List<TransactionAuthorityImageModel> GetAuthoritiesForSendTransactionImage(List<byte?> locationCode, int transactionCode, int? authorityCode)
        {
            var locations = locationCode.Where(p => p.HasValue).Select(p => (int)p.Value).DefaultIfEmpty(0).ToList();
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<TransactionAuthorityImageModel>(
                    "SELECT @transactionCode AS TransactionCode, a.AuthorityCode, " + Name("a") + " AS AuthorityName, i.SendImageDate, i.SendImageBy FROM Authority a " +
                    "LEFT JOIN AC_TransactionAuthorityImage i ON i.AuthorityCode = a.AuthorityCode AND i.TransactionCode = @transactionCode " +
                    "WHERE a.LocationCode IN @locations AND (@authorityCode IS NULL OR a.AuthorityCode = @authorityCode) ORDER BY a.AuthorityCode",
                    new { transactionCode, locations, authorityCode }).ToList();
        }

        public List<TransactionAuthorityImageModel> GetImageTransactionAuthoritiesForLog(int transactionCode, List<byte?> locationCode)
        {
            var locations = (locationCode ?? new List<byte?>()).Where(p => p.HasValue).Select(p => (int)p.Value).ToList();
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<TransactionAuthorityImageModel>("SELECT i.TransactionCode, i.AuthorityCode, i.SendImageDate, i.SendImageBy FROM AC_TransactionAuthorityImage i " +
                    "WHERE i.TransactionCode = @transactionCode AND (@all = 1 OR i.LocationCode IN @locations)",
                    new { transactionCode, all = locations.Count == 0 ? 1 : 0, locations = locations.DefaultIfEmpty(0).ToList() }).ToList();
        }

        /// <summary>Makes the chosen authorities those the image went to in their locations; OperationResult is the authorities saved.</summary>
        public void SaveSendTransactionImageAuthorities(List<TransactionAuthorityImageModel> authorities, int? locationCode)
        {
            var transactionCode = authorities[0].TransactionCode;
            var locations = (authorities[0].locationCode ?? new List<byte?>()).Where(p => p.HasValue).Select(p => (int)p.Value).DefaultIfEmpty(locationCode ?? 0).ToList();
            using (var connection = new SqlConnection(ConnectionString))
            {
                connection.Execute("DELETE FROM AC_TransactionAuthorityImage WHERE TransactionCode = @transactionCode AND LocationCode IN @locations", new { transactionCode, locations });
                OperationResult = authorities.Sum(p => connection.Execute("INSERT INTO AC_TransactionAuthorityImage (TransactionCode, AuthorityCode, LocationCode, SendImageDate, SendImageBy) " +
                    "SELECT @TransactionCode, AuthorityCode, LocationCode, @SendImageDate, @SendImageBy FROM Authority WHERE AuthorityCode = @AuthorityCode", p));
            }
        }

        /// <summary>The authorities the user exports under in the location (AC_SecurityUserExportAuthority, else the user's own), or the one asked.</summary>
        public List<AuthorityModel> GetUserExportAuthorities(int? locationCode, int userCode, int? authorityCode, int? transactionCode, bool isDelegate)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<AuthorityModel>("SELECT a.AuthorityCode, a.Name, a.Arabic_Name, " + Name("a") + " AS DisplayName, a.LocationCode, a.AuthorityKind FROM Authority a " +
                    "WHERE (@locationCode IS NULL OR a.LocationCode = @locationCode) AND (@authorityCode IS NULL OR a.AuthorityCode = @authorityCode) AND (a.AuthorityCode IN " +
                    "(SELECT AuthorityCode FROM AC_SecurityUserExportAuthority WHERE SecurityUserCode = @userCode) OR a.AuthorityCode IN (SELECT AuthorityCode FROM SecurityUserAuthority WHERE SecurityUserCode = @userCode))",
                    new { locationCode, userCode, authorityCode }).ToList();
        }
    }

    /// <summary>The replies on transactions (table AC_TransactionReply) the features write and notify.</summary>
    public class TransactionReplyRepository : BaseRepository
    {
        public TransactionReplyRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>Adds the reply; returns its code (OperationResult: 1 when added).</summary>
        public int? Add(TransactionReplyModel model)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var code = connection.ExecuteScalar<int?>("INSERT INTO AC_TransactionReply (TransactionCode, ReplyStatusCode, AuthorityCode, ExportAuthorityCode, ReplyBody, CreatedBy, CreationDate, CreationDateHijri, " +
                    "ConfidentialityDegree, BodyConfidentialityDegree) VALUES (@TransactionCode, @ReplyStatusCode, @AuthorityCode, @ExportAuthorityCode, @ReplyBody, @CreatedBy, @CreationDate, @CreationDateHijri, " +
                    "@ConfidentialityDegree, @BodyConfidentialityDegree); SELECT CAST(SCOPE_IDENTITY() AS INT)", model);
                OperationResult = code.HasValue ? 1 : 0;
                return code;
            }
        }

        /// <summary>The reply with its transaction's number, its authority and its writer.</summary>
        public TransactionReplyModel GetReplyMinDetail(int transactionReplyCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.QueryFirstOrDefault<TransactionReplyModel>(
                    "SELECT r.*, ISNULL(t.TransactionNo, CAST(t.TransactionCode AS NVARCHAR(20))) AS TransactionEncode, " + (LanguageId == Languages.Arabic ? "a.Arabic_Name" : "a.Name") + " AS AuthorityName, " +
                    "u.UserName AS CreatedByName FROM AC_TransactionReply r INNER JOIN AC_Transaction t ON t.TransactionCode = r.TransactionCode LEFT JOIN Authority a ON a.AuthorityCode = r.AuthorityCode " +
                    "LEFT JOIN SecurityUser u ON u.SecurityUserCode = r.CreatedBy WHERE r.TransactionReplyCode = @transactionReplyCode", new { transactionReplyCode });
        }

        public List<int> GetAllReplyByTransCode(int transactionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<int>("SELECT TransactionReplyCode FROM AC_TransactionReply WHERE TransactionCode = @transactionCode", new { transactionCode }).ToList();
        }
    }
}

namespace BLL.Common
{
    public partial class NotificationRepository
    {
        /// <summary>Marks the notifications of a closed transaction and of its replies as acted on.</summary>
        public void UpdateNotificationClosed(int transactionCode, List<int> replyCodes)
        {
            using (var connection = new SqlConnection(ConnectionString))
                connection.Execute("UPDATE Notification SET IsActionTaken = 1 WHERE EntityCode = @transactionCode OR EntityCode IN @replyCodes",
                    new { transactionCode, replyCodes = (replyCodes ?? new List<int>()).DefaultIfEmpty(0).Select(p => (long)p).ToList() });
        }
    }
}
