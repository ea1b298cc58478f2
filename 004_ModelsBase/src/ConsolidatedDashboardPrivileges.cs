namespace Models.Base
{
    /// <summary>
    /// Privilege codes: each number is the code of the privilege in the security tables.
    /// </summary>
    public enum ConsolidatedDashboardPrivileges
    {
        AddBranchGroup = 7001,
        ConsolidatedBranchesReportPage = 7002,
        ConsolidatedReportPage = 7003,
        ContractEmployeeStatisticsPage = 7004,
        DailyAttandanceBranchPage = 7005,
        DeleteBranchGroup = 7006,
        EditBranchGroup = 7007,
        EmployeeCostDistributionBranchPage = 7008,
        EmployeeDistributionBranchPage = 7009,
        EmployeeSalaryStatisticsBranchPage = 7010,
        EmployeesStatusStaticsPage = 7011,
        ManageCentralCostTyepPage = 7012,
        ManageCentralCostTyepPage_AddOption = 7013,
        ManageCentralCostTyepPage_DeleteOption = 7014,
        ManageCentralCostTyepPage_EditOption = 7015,
        ManageCentralCostTyepPage_SaveOption = 7016,
        SaveBranch = 7017,
        SaveBranchGroup = 7018,
        ViewBranch = 7019,
        ViewBranchGroup = 7020,
        ViewBranchPrivilege = 7021,
        ViewEditBranch = 7022
    }
}
