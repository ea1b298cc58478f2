using System.Collections.Generic;

namespace Models.AdminComm
{
    /// <summary>Privilege codes the administrative communications dashboard checks (codes in the security tables).</summary>
    public enum Authorization
    {
        VAC_Dashboard = 47001,
        AC_OutTransactions = 47002,
        AC_InTransactions = 47003,
        AC_WF_Transactions = 47004,
        AC_Decisions = 47005,
        AC_Statistics_Dashboard_Decision_Transactions_Services_Authorities_Locations = 47006,
        AC_Statistics_Dashboard_DecisionPerAuthType = 47007,
        AC_Statistics_Dashboard_TransactionPerAuthType = 47008,
        AC_Statistics_Dashboard_TransactionsPerMonthPerAuthority = 47009,
        AC_Authorities = 47010,
        AC_Statistics_Dashboard_Authorities = 47011
    }

    /// <summary>The branch's ACMode setting (ConfigParameter "ACMode"): 0 when the administrative communications authority is not used.</summary>
    public enum ACModes
    {
        Disable = 0,
        /// <summary>The centralized mode: the transactions pass through the location's AC authority.</summary>
        DALTATOMode = (int)Models.Base.ModesSettings.GalvobexCentralized,
        TransactionsReferralToDepartment = DALTATOMode,
        TransactionsReferralToAdministrationLocationWise = 2
    }

    /// <summary>Authority.AuthorityKind (as CommonHelper.GetAuthorityKinds lists them).</summary>
    public enum Authoritykind
    {
        CEO = 1,
        AC = 2,
        Other = 3
    }

    /// <summary>One figure of a dashboard statistic: what is counted (code and name in the user's language) and how many.</summary>
    public partial class TransactionStatistic
    {
        public int? Code { get; set; }
        public string Name { get; set; }
        public int Count { get; set; }
        /// <summary>The share (%) of the figure in its statistic, where the statistic gives one.</summary>
        public decimal Percentage { get; set; }
    }

    /// <summary>The search of the decisions: the user's authorities and location. PARTIAL: the decisions screen adds its filters.</summary>
    public partial class DecisionSearch
    {
        public List<int> MyAuthoritiesIdz { get; set; }
        public int? SrchLocationCode { get; set; }
    }
}
