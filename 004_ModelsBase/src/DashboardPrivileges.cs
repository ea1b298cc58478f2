namespace Models.Base
{
    /// <summary>
    /// Privilege codes: each number is the code of the privilege in the security tables.
    /// </summary>
    public enum DashboardPrivileges
    {
        EmployeeStatisticsDashboard = 11001,
        MissedNotificationsDashboard = 11002,
        RequiredDocumentDashboard = 11003,
        EmployeeSalaryStatistics = 44001,
        EmployeePromotionStatistics = 44002,
        MonthlyLoans = 44003,
        EmployeeEndOfService = 44004
    }
}
