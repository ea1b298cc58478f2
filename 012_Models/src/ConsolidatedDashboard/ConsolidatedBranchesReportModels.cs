using System;

namespace Models.ConsolidatedDashboard
{
    /// <summary>The reports of the consolidated branches report service (the third part of the report's address data).</summary>
    public enum ReportId
    {
        EmployeesBasicDataReport = 53001,
        BudgetAfterTaskForceDepartment = 53002,
        EmployeesTotalSalaries_PivotBranches = 53003,
        EmployeesTotalSalaries_PivotPositions = 53004,
        BudgetWithTaskForceDepartment = 53005
    }

    /// <summary>An employee's basic data beside the employee's last career level (professional classification).</summary>
    public partial class EmployeeBasicDataReportModel : ConsolidatedBranchRowModel
    {
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string DepartmentName { get; set; }
        public string SectionName { get; set; }
        public string PositionName { get; set; }
        public string LevelName { get; set; }
        public string NationalityName { get; set; }
        public DateTime? HiringDate { get; set; }
    }

    /// <summary>A department's budgeted posts, the task force's posts, the budget after the task force and the employees in service.</summary>
    public partial class BudgetAfterTaskForceDepartmentReportModel : ConsolidatedBranchRowModel
    {
        public string DepartmentCode { get; set; }
        public string DepartmentName { get; set; }
        public int BudgetCount { get; set; }
        public int TaskForceCount { get; set; }
        public int BudgetAfterTaskForce { get; set; }
        public int ActualCount { get; set; }
    }

    /// <summary>A department's budgeted posts beside the task force's posts (before the task force decisions are applied).</summary>
    public partial class BudgetWithTaskForceReportModel : ConsolidatedBranchRowModel
    {
        public string DepartmentCode { get; set; }
        public string DepartmentName { get; set; }
        public int BudgetCount { get; set; }
        public int TaskForceCount { get; set; }
        public int ActualCount { get; set; }
    }

    /// <summary>A position's employees and their total salaries in a branch (pivoted by branch or by position in the report).</summary>
    public partial class SalariesForEachPositionReportModel : ConsolidatedBranchRowModel
    {
        public string PositionCode { get; set; }
        public string PositionCentralCode { get; set; }
        public string PositionName { get; set; }
        public int EmployeesCount { get; set; }
        public decimal TotalSalaries { get; set; }
    }
}
