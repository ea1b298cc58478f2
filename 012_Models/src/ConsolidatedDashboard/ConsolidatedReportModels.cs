using System;

namespace Models.ConsolidatedDashboard
{
    /// <summary>A row of a consolidated report: read from one branch's database and stamped with that branch.</summary>
    public class ConsolidatedBranchRowModel
    {
        public int BranchCode { get; set; }
        public string BranchName { get; set; }
    }

    /// <summary>A department's total salaries of a payroll month (the consolidated total salaries report).</summary>
    public partial class DepartmentTotalSalariesReportModel : ConsolidatedBranchRowModel
    {
        public string DepartmentCode { get; set; }
        public string DepartmentName { get; set; }
        public int EmployeesCount { get; set; }
        public decimal TotalSalaries { get; set; }
    }

    /// <summary>A department's turnover of a month: head count at the start, hirings, resignations and the rate.</summary>
    public partial class TurnOverDepartmentReportModel : ConsolidatedBranchRowModel
    {
        public string DepartmentCode { get; set; }
        public string DepartmentName { get; set; }
        public int EmployeesAtStart { get; set; }
        public int HiredCount { get; set; }
        public int ResignedCount { get; set; }
        /// <summary>Resignations per hundred of the month's average head count.</summary>
        public decimal TurnOverRate { get; set; }
    }

    /// <summary>A department's monthly employee cost (the payroll's gross and net totals) for a payroll period.</summary>
    public partial class EmployeeMonthlyCostReportModel : ConsolidatedBranchRowModel
    {
        public string DepartmentCode { get; set; }
        public string DepartmentName { get; set; }
        public int EmployeesCount { get; set; }
        public decimal GrossSalary { get; set; }
        public decimal NetSalary { get; set; }
    }

    /// <summary>An employee hired or resigned in the period (the hirings and resignations report).</summary>
    public partial class HiringAndResignationReportModel : ConsolidatedBranchRowModel
    {
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string DepartmentName { get; set; }
        public string PositionName { get; set; }
        public DateTime? HiringDate { get; set; }
        public DateTime? ResignationDate { get; set; }
    }
}
