namespace Models.Common
{
    /// <summary>Keys of the configuration parameters (table ConfigParameter), read by their name.</summary>
    public enum ConfigKeys
    {
        /// <summary>The day of the month the transaction (payroll) period starts on.</summary>
        WFStartPeriodTransaction
    }
}
