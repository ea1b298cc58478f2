using System.Collections.Generic;

namespace Models.AdminComm
{
    /// <summary>An authority's transactions counted per month of a year (or per chosen month of a quarter/half year), and one bar of their chart.</summary>
    public class TransactionAuthoritiesMonthsReportModel
    {
        public int AuthorityCode { get; set; }
        public string AuthorityName { get; set; }
        public string AuthorityShortName { get; set; }
        public int SrchYear { get; set; }
        public int TransJanuaryCount { get; set; }
        public int TransFebruaryCount { get; set; }
        public int TransMarchCount { get; set; }
        public int TransAprilCount { get; set; }
        public int TransMayCount { get; set; }
        public int TransJuneCount { get; set; }
        public int TransJulyCount { get; set; }
        public int TransAugustCount { get; set; }
        public int TransSeptemberCount { get; set; }
        public int TransOctoberCount { get; set; }
        public int TransNovemberCount { get; set; }
        public int TransDecemberCount { get; set; }
        public int TransFirstMonthCount { get; set; }
        public int TransSecondMonthCount { get; set; }
        public int TransThirdMonthCount { get; set; }
        public int TransFourthtMonthCount { get; set; }
        public int TransFifthMonthCount { get; set; }
        public int TransSixthMonthCount { get; set; }
        public string TransFirstMonthName { get; set; }
        public string TransSecondMonthName { get; set; }
        public string TransThirdMonthName { get; set; }
        public string TransFourthtMonthName { get; set; }
        public string TransFifthMonthName { get; set; }
        public string TransSixthMonthName { get; set; }
        /// <summary>The months (1-12) counted in TransFirstMonthCount, TransSecondMonthCount, ...</summary>
        public List<int> Months { get; set; } = new List<int>();
        /// <summary>The monthly average over the months counted.</summary>
        public decimal AVG { get; set; }
        public string MonthName { get; set; }
        public int MonthCount { get; set; }
    }

    /// <summary>An authority's transactions over a period: received (sent to it) and exported (issued by it), in all, still pending and finished.</summary>
    public class TransactionAuthoritiesReportModel
    {
        public int AuthorityCode { get; set; }
        public string AuthorityName { get; set; }
        public string AuthorityShortName { get; set; }
        public string LocationName { get; set; }
        public int TransactionsCount { get; set; }
        public int TransactionsPendingCount { get; set; }
        public int TransactionsFinishedCount { get; set; }
        public int TransactionsExportCount { get; set; }
        public int TransactionsExportPendingCount { get; set; }
        public int TransactionsExportFinishedCount { get; set; }
        /// <summary>The share (%) of the received transactions that are finished.</summary>
        public decimal TransactionsPercentage { get; set; }
        public System.DateTime DateFrom { get; set; }
        public System.DateTime DateTo { get; set; }
    }
}
