using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.AdminComm;
using Models.Base;

namespace BLL.AdminComm
{
    /// <summary>
    /// The authorities' statistics reports, with Dapper: a transaction counts for an authority it was sent to (AC_TransactionAuthority,
    /// by SendingDate) as received, and for the authority that issued it (AC_Transaction.AuthorityCode, by TransactionDate) as exported;
    /// it is pending while the authority has not replied (IsReplied) and the transaction is open, finished otherwise.
    /// systemTableCode, the table the reports' rows are (SystemTables.Authorities), is taken as the callers give it.
    /// </summary>
    public class TransactionAuthoritiesReportRepository : BaseRepository, IDisposable
    {
        private const int ClosedStatus = 3;

        public TransactionAuthoritiesReportRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Name(string alias) => LanguageId == Languages.Arabic ? alias + ".Arabic_Name" : alias + ".Name";

        private CultureInfo Culture => new CultureInfo(LanguageId == Languages.Arabic ? "ar-SA" : "en-US");

        /// <summary>The transactions received by each authority (of the locations) in each month of the year.</summary>
        private List<(int AuthorityCode, string AuthorityName, int Month, int Count)> ReceivedPerMonth(List<int> locations, int year, List<int> authorities)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<(int, string, int, int)>("SELECT a.AuthorityCode, " + Name("a") + " AS AuthorityName, ISNULL(MONTH(ta.SendingDate), 0) AS Month, COUNT(ta.AuthorityCode) AS Count " +
                    "FROM Authority a LEFT JOIN AC_TransactionAuthority ta ON ta.AuthorityCode = a.AuthorityCode AND YEAR(ta.SendingDate) = @year WHERE 1 = 1 " +
                    ((locations?.Count ?? 0) > 0 ? "AND a.LocationCode IN @locations " : "") + ((authorities?.Count ?? 0) > 0 ? "AND a.AuthorityCode IN @authorities " : "") +
                    "GROUP BY a.AuthorityCode, " + Name("a") + ", MONTH(ta.SendingDate)", new { year, locations, authorities }).ToList();
            }
        }

        public List<TransactionAuthoritiesMonthsReportModel> GetTransactionAuthStatisticsPerMonth(List<int> locations, int year, List<int> authorities, int systemTableCode)
        {
            return ReceivedPerMonth(locations, year, authorities).GroupBy(r => new { r.AuthorityCode, r.AuthorityName }).Select(g =>
            {
                Func<int, int> month = m => g.Where(r => r.Month == m).Sum(r => r.Count);
                return new TransactionAuthoritiesMonthsReportModel
                {
                    AuthorityCode = g.Key.AuthorityCode, AuthorityName = g.Key.AuthorityName, AuthorityShortName = g.Key.AuthorityName, SrchYear = year,
                    TransJanuaryCount = month(1), TransFebruaryCount = month(2), TransMarchCount = month(3), TransAprilCount = month(4), TransMayCount = month(5), TransJuneCount = month(6),
                    TransJulyCount = month(7), TransAugustCount = month(8), TransSeptemberCount = month(9), TransOctoberCount = month(10), TransNovemberCount = month(11), TransDecemberCount = month(12),
                    AVG = Math.Round(g.Sum(r => r.Count) / 12m, 2)
                };
            }).OrderBy(p => p.AuthorityName).ToList();
        }

        /// <summary>One bar a month: the month's name and the transactions of every authority in it.</summary>
        public List<TransactionAuthoritiesMonthsReportModel> GetTransactionAuthStatisticMonthChart(List<TransactionAuthoritiesMonthsReportModel> report)
        {
            Func<TransactionAuthoritiesMonthsReportModel, int>[] months =
            {
                p => p.TransJanuaryCount, p => p.TransFebruaryCount, p => p.TransMarchCount, p => p.TransAprilCount, p => p.TransMayCount, p => p.TransJuneCount,
                p => p.TransJulyCount, p => p.TransAugustCount, p => p.TransSeptemberCount, p => p.TransOctoberCount, p => p.TransNovemberCount, p => p.TransDecemberCount
            };
            return months.Select((count, i) => new TransactionAuthoritiesMonthsReportModel
            {
                MonthName = Culture.DateTimeFormat.GetMonthName(i + 1),
                MonthCount = (report ?? new List<TransactionAuthoritiesMonthsReportModel>()).Sum(count)
            }).ToList();
        }

        /// <summary>Each authority's transactions in the chosen months (up to six, in their order) of the year.</summary>
        public List<TransactionAuthoritiesMonthsReportModel> GetTransactionAuthStatisticsQuarterlyAndSemiAnnually(List<int> locations, int year, List<int> authorities, List<int> months, int systemTableCode)
        {
            months = (months ?? new List<int>()).Take(6).ToList();
            return ReceivedPerMonth(locations, year, authorities).GroupBy(r => new { r.AuthorityCode, r.AuthorityName }).Select(g =>
            {
                Func<int, int> nth = i => i < months.Count ? g.Where(r => r.Month == months[i]).Sum(r => r.Count) : 0;
                return new TransactionAuthoritiesMonthsReportModel
                {
                    AuthorityCode = g.Key.AuthorityCode, AuthorityName = g.Key.AuthorityName, AuthorityShortName = g.Key.AuthorityName, SrchYear = year, Months = months,
                    TransFirstMonthCount = nth(0), TransSecondMonthCount = nth(1), TransThirdMonthCount = nth(2), TransFourthtMonthCount = nth(3), TransFifthMonthCount = nth(4), TransSixthMonthCount = nth(5),
                    AVG = months.Count == 0 ? 0 : Math.Round(Enumerable.Range(0, months.Count).Sum(nth) / (decimal)months.Count, 2),
                    TransFirstMonthName = MonthName(months, 0), TransSecondMonthName = MonthName(months, 1), TransThirdMonthName = MonthName(months, 2),
                    TransFourthtMonthName = MonthName(months, 3), TransFifthMonthName = MonthName(months, 4), TransSixthMonthName = MonthName(months, 5)
                };
            }).OrderBy(p => p.AuthorityName).ToList();
        }

        private string MonthName(List<int> months, int i) => i < months.Count && months[i] >= 1 && months[i] <= 12 ? Culture.DateTimeFormat.GetMonthName(months[i]) : null;

        /// <summary>One bar for each of the first countOfMonths chosen months: its name and the transactions of every authority in it.</summary>
        public List<TransactionAuthoritiesMonthsReportModel> GetTransactionAuthStatisticQuarterlyAndSemiAnnuallyChart(List<TransactionAuthoritiesMonthsReportModel> report, int countOfMonths)
        {
            report = report ?? new List<TransactionAuthoritiesMonthsReportModel>();
            var months = report.Select(p => p.Months).FirstOrDefault() ?? new List<int>();
            Func<TransactionAuthoritiesMonthsReportModel, int>[] counts =
                { p => p.TransFirstMonthCount, p => p.TransSecondMonthCount, p => p.TransThirdMonthCount, p => p.TransFourthtMonthCount, p => p.TransFifthMonthCount, p => p.TransSixthMonthCount };
            return Enumerable.Range(0, Math.Min(Math.Max(countOfMonths, 0), counts.Length)).Select(i => new TransactionAuthoritiesMonthsReportModel
            {
                MonthName = MonthName(months, i) ?? (i + 1).ToString(),
                MonthCount = report.Sum(counts[i])
            }).ToList();
        }

        /// <summary>Each authority's received and exported transactions between the dates, in all, pending and finished.</summary>
        public List<TransactionAuthoritiesReportModel> GetTransactionsStaticsReport(List<int> locations, DateTime fromDate, DateTime toDate, List<int> authorities, int systemTableCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var list = connection.Query<TransactionAuthoritiesReportModel>("SELECT a.AuthorityCode, " + Name("a") + " AS AuthorityName, " + Name("l") + " AS LocationName, " +
                    "(SELECT COUNT(1) FROM AC_TransactionAuthority ta WHERE ta.AuthorityCode = a.AuthorityCode AND ta.SendingDate BETWEEN @fromDate AND @toDate) AS TransactionsCount, " +
                    "(SELECT COUNT(1) FROM AC_TransactionAuthority ta INNER JOIN AC_Transaction t ON t.TransactionCode = ta.TransactionCode WHERE ta.AuthorityCode = a.AuthorityCode " +
                    "AND ta.SendingDate BETWEEN @fromDate AND @toDate AND ISNULL(ta.IsReplied, 0) = 0 AND t.TransactionStatusCode <> @closed) AS TransactionsPendingCount, " +
                    "(SELECT COUNT(1) FROM AC_Transaction t WHERE t.AuthorityCode = a.AuthorityCode AND t.TransactionDate BETWEEN @fromDate AND @toDate) AS TransactionsExportCount, " +
                    "(SELECT COUNT(1) FROM AC_Transaction t WHERE t.AuthorityCode = a.AuthorityCode AND t.TransactionDate BETWEEN @fromDate AND @toDate AND t.TransactionStatusCode <> @closed) AS TransactionsExportPendingCount " +
                    "FROM Authority a LEFT JOIN Location l ON l.LocationCode = a.LocationCode WHERE 1 = 1 " +
                    ((locations?.Count ?? 0) > 0 ? "AND a.LocationCode IN @locations " : "") + ((authorities?.Count ?? 0) > 0 ? "AND a.AuthorityCode IN @authorities " : "") + "ORDER BY 2",
                    new { fromDate, toDate, closed = ClosedStatus, locations, authorities }).ToList();
                foreach (var item in list)
                {
                    item.AuthorityShortName = item.AuthorityName;
                    item.TransactionsFinishedCount = item.TransactionsCount - item.TransactionsPendingCount;
                    item.TransactionsExportFinishedCount = item.TransactionsExportCount - item.TransactionsExportPendingCount;
                    item.DateFrom = fromDate;
                    item.DateTo = toDate;
                    item.TransactionsPercentage = item.TransactionsCount == 0 ? 0 : Math.Round(item.TransactionsFinishedCount * 100m / item.TransactionsCount, 2);
                }
                return list;
            }
        }

        /// <summary>
        /// The transactions of the locations, filtered by serial, status, kind (1 external, 2 internal), dates, issuing authorities, the
        /// authorities they wait at and the user who registered them; each with the authority it waits at.
        /// </summary>
        public List<TransactionModel> GetTransactionsTrackingReport(TransactionSearch search)
        {
            var locations = search.srchUserLocations ?? new List<int>();
            var issuers = (search.SrchAuthorityCodeList ?? new List<int?>()).Where(p => p.HasValue).Select(p => p.Value).ToList();
            var pendingAt = (search.SrchOnAuthorityPending ?? new List<int?>()).Where(p => p.HasValue).Select(p => p.Value).ToList();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<TransactionModel>("SELECT t.TransactionCode, t.TransactionNo, t.Subject, t.AuthorityCode, t.TransactionStatusCode, t.TransactionDate, t.TransactionDateHijri, " +
                    "t.IsExternal, t.LocationCode, " + Name("a") + " AS AuthorityName, " + Name("s") + " AS TransactionStatusName, p.AuthorityCode AS PendingAuthorityCode, " +
                    Name("pa") + " AS PendingAuthorityName, p.SendingDate, ISNULL(p.SendingDate, t.TransactionDate) AS ReferralDate, t.TransactionNo AS TransactionEncode FROM AC_Transaction t LEFT JOIN Authority a ON a.AuthorityCode = t.AuthorityCode " +
                    "LEFT JOIN AC_TransactionStatus s ON s.TransactionStatusCode = t.TransactionStatusCode " +
                    "OUTER APPLY (SELECT TOP 1 ta.AuthorityCode, ta.SendingDate FROM AC_TransactionAuthority ta WHERE ta.TransactionCode = t.TransactionCode AND ISNULL(ta.IsReplied, 0) = 0 " +
                    (pendingAt.Count > 0 ? "AND ta.AuthorityCode IN @pendingAt " : "") + "ORDER BY ta.SendingDate DESC) p LEFT JOIN Authority pa ON pa.AuthorityCode = p.AuthorityCode " +
                    "WHERE (@serial IS NULL OR t.TransactionSerial = @serial) AND (@status IS NULL OR t.TransactionStatusCode = @status) " +
                    "AND (@kind IS NULL OR t.IsExternal = CASE @kind WHEN 1 THEN 1 ELSE 0 END) AND (@fromDate IS NULL OR t.TransactionDate >= @fromDate) AND (@toDate IS NULL OR t.TransactionDate <= @toDate) " +
                    (locations.Count > 0 ? "AND t.LocationCode IN @locations " : "") + (issuers.Count > 0 ? "AND t.AuthorityCode IN @issuers " : "") +
                    (pendingAt.Count > 0 ? "AND p.AuthorityCode IS NOT NULL " : "") + (search.SrchSecurityUserCode > 0 ? "AND t.CreatedBy = @user " : "") + "ORDER BY t.TransactionDate DESC",
                    new { serial = search.SrchTransactionSerial, status = search.SrchTransactionStatusCode, kind = search.SrchIsExternal, fromDate = search.SrchTransactionDate,
                        toDate = search.SrchToTransactionDate, locations, issuers, pendingAt, user = search.SrchSecurityUserCode }).ToList();
            }
        }

        public void Dispose()
        {
        }
    }
}
