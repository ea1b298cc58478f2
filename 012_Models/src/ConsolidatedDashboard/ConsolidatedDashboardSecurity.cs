namespace Models.ConsolidatedDashboard
{
    /// <summary>
    /// Privilege codes of the consolidated dashboard's statistics screens (codes in the security tables).
    /// </summary>
    public enum ScreenSecurity
    {
        EmployeeStatisticsBranch = 7023,
        EmployeesTurnOverStatics = 7024,
        ExpiryNotification = 7025,
        MonthlyCostTotalSalaries = 7026,
        Payroll = 7027
    }

    /// <summary>Privilege codes the consolidated report screens check as plain numbers.</summary>
    public static class Authorization
    {
        /// <summary>The consolidated total salaries report.</summary>
        public const int CD_TotalSalary = 7028;
    }
}
