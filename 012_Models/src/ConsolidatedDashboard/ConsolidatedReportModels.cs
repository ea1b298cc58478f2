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

namespace Models.ConsolidatedDashboard
{
    using System.Collections.Generic;

    /// <summary>The filter of the consolidated employees report (the report viewer passes it in the report's address).</summary>
    public partial class ConsolidatedReportSearch
    {
        /// <summary>The branches read; all the client's when none were chosen.</summary>
        public List<int> BranchCodeList { get; set; }
        public int ReportCode { get; set; }
        /// <summary>The employee code range; 0 leaves that end open.</summary>
        public int FromEmployeeCode { get; set; }
        public int ToEmployeeCode { get; set; }
        public DateTime? HiringFromDate { get; set; }
        public DateTime? HiringToDate { get; set; }
        public DateTime? ResignationFromDate { get; set; }
        public DateTime? ResignationToDate { get; set; }
        /// <summary>The central (group-wide) codes of the divisions, departments and sections chosen; none chosen: all.</summary>
        public List<string> DivisionCentralCodeList { get; set; }
        public List<string> DepartmentCentralCodeList { get; set; }
        public List<string> SectionCentralCodeList { get; set; }
        public int Month { get; set; }
        public int Year { get; set; }
        public DateTime? FirstAttendaceDate { get; set; }
        public DateTime? SecondAttendaceDate { get; set; }
        /// <summary>1 active employees, 0 the others, null all.</summary>
        public byte? IsActive { get; set; }
    }

    /// <summary>An employee row of the consolidated employees report, with the logo of the employee's location.</summary>
    public partial class BranchConsolidatedReportModel : ConsolidatedBranchRowModel
    {
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public int? LocationCode { get; set; }
        public string LocationName { get; set; }
        public string DivisionName { get; set; }
        public string DepartmentName { get; set; }
        public string SectionName { get; set; }
        public string PositionName { get; set; }
        public DateTime? HiringDate { get; set; }
        public DateTime? ResignationDate { get; set; }
        public bool Active { get; set; }
        /// <summary>The location's logo (PNG), set by the report's resolver.</summary>
        public byte[] ImageLogo { get; set; }
    }
}
