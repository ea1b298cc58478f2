using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.AdminComm;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Dashboard;

namespace BLL.AdminComm
{
    /// <summary>The figures of the administrative communications dashboard (tables AC_Transaction, AC_TransactionAuthority, AC_TransactionStatus, AC_TransactionEnquiry, Authority).</summary>
    public partial class ACDashboardRepository
    {
        private const int ClosedStatus = 3;

        private string NameColumn(string alias) => LanguageId == Languages.Arabic ? alias + ".Arabic_Name" : alias + ".Name";

        /// <summary>The transactions issued by, or sent to, the authority (every authority when null) in the location, counted by status.</summary>
        public List<TransactionStatistic> GetTransactionsStatistics(int? authorityCode, int acMode, int? locationCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransactionStatistic>(
                    "SELECT t.TransactionStatusCode AS Code, MAX(" + NameColumn("s") + ") AS Name, COUNT(1) AS Count FROM AC_Transaction t " +
                    "LEFT JOIN AC_TransactionStatus s ON s.TransactionStatusCode = t.TransactionStatusCode " +
                    "WHERE (@locationCode IS NULL OR t.LocationCode = @locationCode) AND (@authorityCode IS NULL OR t.AuthorityCode = @authorityCode " +
                    "OR EXISTS (SELECT 1 FROM AC_TransactionAuthority ta WHERE ta.TransactionCode = t.TransactionCode AND ta.AuthorityCode = @authorityCode)) " +
                    "GROUP BY t.TransactionStatusCode ORDER BY t.TransactionStatusCode",
                    new { authorityCode, locationCode }).ToList();
            }
        }

        /// <summary>The transactions waiting at the authority asked for (or the AC authority), at the CEO's authority and at the other authorities.</summary>
        public List<TransactionStatistic> GetTransactionsPending(int? authorityCode, int acAuthorityCode, int ceoAuthorityCode, int acMode, int? locationCode, bool pendingOnOneAuthority)
        {
            var names = new[] { CommonRes.MsgAC, CommonRes.MsgCEO, CommonRes.MsgOther };
            return Enumerable.Range(1, 3).Select(type => new TransactionStatistic
            {
                Code = type,
                Name = names[type - 1],
                Count = GetTransactionModelsPending(authorityCode, acAuthorityCode, ceoAuthorityCode, acMode, type, locationCode, pendingOnOneAuthority).Count
            }).ToList();
        }

        /// <summary>The transactions the authority (every one when null) received between the dates in the locations: all, pending and finished.</summary>
        public List<TransactionStatistic> GetTransactionAuthoritiesStatistics(int? authorityCode, DateTime fromDate, DateTime toDate, List<int> locations)
        {
            var rows = Report(authorityCode.HasValue ? new List<int> { authorityCode.Value } : null, fromDate, toDate, locations);
            return new List<TransactionStatistic>
            {
                new TransactionStatistic { Code = 1, Name = "TransactionsCount", Count = rows.Sum(r => r.TransactionsCount) },
                new TransactionStatistic { Code = 2, Name = "TransactionsPendingCount", Count = rows.Sum(r => r.TransactionsPendingCount) },
                new TransactionStatistic { Code = 3, Name = "TransactionsFinishedCount", Count = rows.Sum(r => r.TransactionsFinishedCount) }
            };
        }

        /// <summary>Each of the authorities with the share (%) of its received transactions it finished between the dates.</summary>
        public List<TransactionStatistic> GetTransactionsAuthoritiesPercentageDashboard(List<int?> authorityCodes, DateTime fromDate, DateTime toDate, List<int> locations)
        {
            var ids = (authorityCodes ?? new List<int?>()).Where(a => a.HasValue).Select(a => a.Value).ToList();
            return Report(ids, fromDate, toDate, locations).Select(r => new TransactionStatistic
            {
                Code = r.AuthorityCode,
                Name = r.AuthorityName,
                Count = r.TransactionsFinishedCount,
                Percentage = r.TransactionsPercentage
            }).ToList();
        }

        /// <summary>Each authority's received and exported transactions between the dates (all, pending, finished).</summary>
        public List<TransactionAuthoritiesReportModel> GetTransactionAuthoritiesAllStatistics(int? authorityCode, DateTime fromDate, DateTime toDate, List<int> locations) =>
            Report(authorityCode.HasValue ? new List<int> { authorityCode.Value } : null, fromDate, toDate, locations);

        /// <summary>The transactions received in the locations in each month of the year (one bar a month).</summary>
        public List<ChartModel> GetTransactionAuthStatisticsPerMonth(int year, List<int> locations)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var counts = connection.Query<(int Month, int Count)>(
                    "SELECT MONTH(ta.SendingDate) AS Month, COUNT(1) AS Count FROM AC_TransactionAuthority ta INNER JOIN Authority a ON a.AuthorityCode = ta.AuthorityCode " +
                    "WHERE YEAR(ta.SendingDate) = @year" + ((locations?.Count ?? 0) > 0 ? " AND a.LocationCode IN @locations" : "") + " GROUP BY MONTH(ta.SendingDate)",
                    new { year, locations }).ToDictionary(r => r.Month, r => r.Count);
                var culture = LanguageId == Languages.Arabic ? new CultureInfo("ar-EG") : new CultureInfo("en-US");
                return Enumerable.Range(1, 12).Select(m => new ChartModel
                {
                    FieldCode = m,
                    FieldName = culture.DateTimeFormat.GetMonthName(m),
                    Value = counts.TryGetValue(m, out int c) ? c : 0
                }).ToList();
            }
        }

        /// <summary>
        /// The enquiries (AC_TransactionEnquiry) sent to the search's authorities on transactions of its location, counted by status; the
        /// administrative communications authority also sees those put to the CEO's user.
        /// </summary>
        public List<TransactionStatistic> GetTransEnquiryForReply(TransactionSearch search, int ceoUserCode, int? userCode)
        {
            var ids = (search?.MyAuthoritiesIdz ?? Enumerable.Empty<int?>()).Where(a => a.HasValue).Select(a => a.Value).ToList();
            if (ids.Count == 0)
                return new List<TransactionStatistic>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransactionStatistic>(
                    "SELECT e.Status AS Code, COUNT(1) AS Count FROM AC_TransactionEnquiry e INNER JOIN AC_Transaction t ON t.TransactionCode = e.TransactionCode " +
                    "WHERE e.AuthorityCode IN @ids AND (@locationCode IS NULL OR t.LocationCode = @locationCode) " +
                    "AND (e.AuthorityUserCode IS NULL OR e.AuthorityUserCode = @userCode OR (@isAc = 1 AND e.AuthorityUserCode = @ceoUserCode)) GROUP BY e.Status ORDER BY e.Status",
                    new { ids, locationCode = search.LocationCode, userCode, ceoUserCode, isAc = search.IsAcAuthority }).ToList();
            }
        }

        private List<TransactionAuthoritiesReportModel> Report(List<int> authorities, DateTime fromDate, DateTime toDate, List<int> locations)
        {
            // to the end of the last month asked for
            var to = toDate.AddMonths(1).AddTicks(-1);
            using (var report = new TransactionAuthoritiesReportRepository(ConnectionString, LanguageId))
            {
                return report.GetTransactionsStaticsReport(locations, fromDate, to, authorities, 0);
            }
        }
    }

    /// <summary>The dashboard's counts of the open transactions.</summary>
    public partial class TransactionRepository
    {
        /// <summary>The open transactions issued by the user's authorities.</summary>
        public int GetOutgoingTransactionsCount(TransactionSearch search)
        {
            var ids = (search?.MyAuthoritiesIdz ?? Enumerable.Empty<int?>()).Where(a => a.HasValue).Select(a => a.Value).ToList();
            if (ids.Count == 0)
                return 0;
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM AC_Transaction WHERE AuthorityCode IN @ids AND TransactionStatusCode <> @closed", new { ids, closed = ClosedStatus });
            }
        }

        /// <summary>The open transactions sent to the user's authorities in the location and not answered yet.</summary>
        public int GetIncomingTransactionsCount(TransactionSearch search)
        {
            var ids = (search?.MyAuthoritiesIdz ?? Enumerable.Empty<int?>()).Where(a => a.HasValue).Select(a => a.Value).ToList();
            if (ids.Count == 0)
                return 0;
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(DISTINCT t.TransactionCode) FROM AC_TransactionAuthority ta INNER JOIN AC_Transaction t ON t.TransactionCode = ta.TransactionCode " +
                    "WHERE ta.AuthorityCode IN @ids AND ISNULL(ta.IsReplied, 0) = 0 AND t.TransactionStatusCode <> @closed AND (@locationCode IS NULL OR t.LocationCode = @locationCode)",
                    new { ids, closed = ClosedStatus, locationCode = search.LocationCode });
            }
        }

        /// <summary>The default user of the main CEO authority (Authority.AuthorityKind 1); 0 when none.</summary>
        public int GetCeoUserCode()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>(
                    "SELECT TOP 1 ua.SecurityUserCode FROM SecurityUserAuthority ua INNER JOIN Authority a ON a.AuthorityCode = ua.AuthorityCode " +
                    "WHERE a.AuthorityKind = @ceo ORDER BY ua.IsDefault DESC, a.AuthorityCode", new { ceo = (int)Authoritykind.CEO }) ?? 0;
            }
        }
    }

    public partial class EmpTransactionRepository
    {
        /// <summary>The open employees' transactions of the location whose type the user is given (AC_SecurityUserTransType).</summary>
        public int GetEmpTransactionsCount(EmpTransactionSearch search)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>(
                    "SELECT COUNT(1) FROM AC_EmpTransaction t WHERE t.TransactionStatusCode <> @closed AND (@locationCode IS NULL OR t.LocationCode = @locationCode) " +
                    "AND t.TransactionTypeCode IN (SELECT TransactionTypeCode FROM AC_SecurityUserTransType WHERE SecurityUserCode = @userCode)",
                    new { closed = ClosedStatus, locationCode = search.SrchLocationCode, userCode = search.SrchUserCode });
            }
        }
    }

    public partial class AuthorityRepository
    {
        /// <summary>Authority.AuthorityKind of the authority (1 CEO, 2 AC, 3 other); 0 when unknown.</summary>
        public int GetAuthorityKind(int authorityCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int?>("SELECT AuthorityKind FROM Authority WHERE AuthorityCode = @authorityCode", new { authorityCode }) ?? 0;
            }
        }
    }

    public partial class SecurityUserAuthorityRepository
    {
        /// <summary>The users given the authority, the default ones first.</summary>
        public List<SecurityUserModel> GetAuthorityUsers(int authorityCode) => GetAuthoritiesUsers(new List<int> { authorityCode });

        /// <summary>The users given any of the authorities, the default ones first.</summary>
        public List<SecurityUserModel> GetAuthoritiesUsers(List<int> authorityCodes)
        {
            if (authorityCodes == null || authorityCodes.Count == 0)
                return new List<SecurityUserModel>();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<SecurityUserModel>(
                    "SELECT u.SecurityUserCode, u.UserName, u.Name, u.Arabic_Name, u.Email, u.EmployeeCode, u.LocationCode, u.IsActive FROM SecurityUserAuthority ua " +
                    "INNER JOIN SecurityUser u ON u.SecurityUserCode = ua.SecurityUserCode WHERE ua.AuthorityCode IN @authorityCodes ORDER BY ua.IsDefault DESC, u.SecurityUserCode",
                    new { authorityCodes }).ToList();
            }
        }
    }

    /// <summary>The decisions (table AC_Decision). PARTIAL: the decisions screen adds its members in its own file.</summary>
    public partial class DecisionRepository : BaseRepository, IDisposable
    {
        public DecisionRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The decisions of the user's authorities in the location.</summary>
        public int GetDecisionsCount(DecisionSearch search)
        {
            if (search?.MyAuthoritiesIdz == null || search.MyAuthoritiesIdz.Count == 0)
                return 0;
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<int>("SELECT COUNT(1) FROM AC_Decision WHERE AuthorityCode IN @ids AND (@locationCode IS NULL OR LocationCode = @locationCode)",
                    new { ids = search.MyAuthoritiesIdz, locationCode = search.SrchLocationCode });
            }
        }

        public void Dispose()
        {
        }
    }
}
