using System;

namespace Models.Dashboard.Payroll
{
    /// <summary>The filter of the salary and promotion statistics lists: the dashboard's search and the department clicked.</summary>
    public partial class EmployeeSalaryStatisticsSearch : DashboardModelSearch
    {
        public string DepartmentCode { get; set; }
    }

    /// <summary>An employee of a payroll dashboard's list: who, where.</summary>
    public abstract class PayrollDashboardEmployeeModel
    {
        public int EmployeeCode { get; set; }
        public string EmpCode { get; set; }
        public string EmployeeName { get; set; }
        public string DepartmentCode { get; set; }
        public string DepartmentName { get; set; }
        public string SectionCode { get; set; }
        public string SectionName { get; set; }
    }

    /// <summary>An employee's salary of the payroll month.</summary>
    public partial class EmployeeSalaryStatisticsModel : PayrollDashboardEmployeeModel
    {
        public decimal GrossSalary { get; set; }
        public decimal NetSalary { get; set; }
    }

    /// <summary>An employee's promotion in the date range.</summary>
    public partial class EmployeePromotionStatisticsModel : PayrollDashboardEmployeeModel
    {
        public int PromotionRequestCode { get; set; }
        public DateTime? EffectDate { get; set; }
        public string PromotionReasonName { get; set; }
    }

    /// <summary>A loan whose installment falls in the payroll month.</summary>
    public partial class MonthlyLoansModel : PayrollDashboardEmployeeModel
    {
        public int LoanRequestId { get; set; }
        public string LoanType { get; set; }
        public decimal LoanAmount { get; set; }
        public int? NumberOfInstallments { get; set; }
        public int PYear { get; set; }
        public int Period { get; set; }
    }

    /// <summary>An employee's end of service award of the payroll month.</summary>
    public partial class EmployeeEndOfServiceModel : PayrollDashboardEmployeeModel
    {
        public DateTime? HiringDate { get; set; }
        public DateTime? EndOfServiceDate { get; set; }
        public decimal Amount { get; set; }
    }

    /// <summary>An employee's salary cost of the period (gross or net).</summary>
    public partial class EmployeesCostDistributionModel : PayrollDashboardEmployeeModel
    {
        public decimal Salary { get; set; }
    }

    /// <summary>An employee hired or resigned in the month.</summary>
    public partial class NewHiringEmployeeModel : PayrollDashboardEmployeeModel
    {
        public DateTime? HiringDate { get; set; }
        public DateTime? ResignationDate { get; set; }
    }

    /// <summary>A month of the year's hirings and resignations chart.</summary>
    public partial class EmployeeHiringResignationModel
    {
        public int Month { get; set; }
        public int HiringCount { get; set; }
        public int ResignationCount { get; set; }
        /// <summary>The hirings of the current country's nationals.</summary>
        public int NationalHiringCount { get; set; }
    }

    /// <summary>The service charge rate of a payroll month.</summary>
    public partial class ServiceChargeRatesModel
    {
        public int PYear { get; set; }
        public int Period { get; set; }
        public string MonthName { get; set; }
        public decimal Rate { get; set; }
        public decimal Amount { get; set; }
    }
}
