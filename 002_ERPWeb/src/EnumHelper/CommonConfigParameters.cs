namespace ERPWeb.EnumHelper
{
    /// <summary>The keys of the configuration parameters (ConfigParameter.ConfigKey) that CommonHelper.GetConfigParameter reads.</summary>
    public static class CommonConfigParameters
    {
        public const string AlternateReceiveEmail = "AlternateReceiveEmail";
        public const string PaySlipMailHost = "PaySlipMailHost";
        public const string PaySlipMailIsEnableSSL = "PaySlipMailIsEnableSSL";
        public const string PaySlipMailPassword = "PaySlipMailPassword";
        public const string PaySlipMailPort = "PaySlipMailPort";
        public const string PaySlipMailSenderName = "PaySlipMailSenderName";
        public const string PaySlipMailUserName = "PaySlipMailUserName";
        public const string ReadTimeAttandancePayRoll = "ReadTimeAttandancePayRoll";
        public const string RemoveDecimalPointVacation = "RemoveDecimalPointVacation";
        public const string SalHaveMoreCalc = "SalHaveMoreCalc";
        public const string VacationDueViewNewFormat = "VacationDueViewNewFormat";
        public const string WFMonthOfEndYear = "WFMonthOfEndYear";
        public const string WFReCalcOpenAndAnnualBalanc = "WFReCalcOpenAndAnnualBalanc";
        public const string WFStartPeriodTransaction = "WFStartPeriodTransaction";
        public const string WFVacationBalanceSource = "WFVacationBalanceSource";
        public const string WorkByPort465 = "WorkByPort465";
    }
}
