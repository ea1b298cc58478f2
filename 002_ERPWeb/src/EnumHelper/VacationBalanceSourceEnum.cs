namespace ERPWeb.EnumHelper
{
    /// <summary>Where the vacation balance comes from (config parameter WFVacationBalanceSource).</summary>
    public enum VacationBalanceSourceEnum
    {
        VacationTransaction = 1,
        VacationBalance = 2
    }
}
