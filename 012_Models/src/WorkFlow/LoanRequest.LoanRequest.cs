using System;

namespace Models.WorkFlow
{
    /// <summary>The loan type's rules as the loan request screen checks them (table WF_LoanTypeDetials).</summary>
    public partial class LoanTypeDetialsModel
    {
        public int? LoanTypeDetialsCode { get; set; }
        public int? LoanTypeCode { get; set; }
        /// <summary>What the loan is measured against: 2 the total salary, 3 the standard net, otherwise the SalaryItems.</summary>
        public int? LoanDependOnCode { get; set; }
        public int? LoanPercentFromSalaryTypeCode { get; set; }
        public int? HiringFromMonthCount { get; set; }
        public int? HiringGuarantorFromMonthCount { get; set; }
        public int? GuaranteeEmployeeCountYear { get; set; }
        public bool GuarantorApprovalRequired { get; set; }
        public bool NoLoanDuringGuaranteeEmployee { get; set; }
        public bool LoanInstallmentsExceedEmployeeContractEnd { get; set; }
        /// <summary>Monthly loans (category 2).</summary>
        public int? LoanMonthlyStartingFrom { get; set; }
        public int? LoanMonthlyNumberPerMonth { get; set; }
        public int? MaxLoanMonthlyNumberPerYear { get; set; }
        public int? MaxNumberForInstallmentsCount { get; set; }
        public double? LoanMonthlyPercentageFromSalary { get; set; }
        /// <summary>Annual loans (category 3).</summary>
        public int? LoanAnnualNumberPerYear { get; set; }
        public int? LoanAnnuaNumberInstallments { get; set; }
        public int? LoansAnnuaMaximumExceedSalary { get; set; }
        public decimal? LoansAnnuaMaximumExceedAmount { get; set; }
        public double? MaximumLoanpercent { get; set; }
        /// <summary>RepeatLoanModel: when the same loan type may be asked for again; RepeatNumber counts its months or years.</summary>
        public short? RepeatLoan { get; set; }
        public int? RepeatNumber { get; set; }
    }

    public partial class LoanTypeModel
    {
        /// <summary>The salary band the loan is paid under (WF_LoanType.LoanBandCode).</summary>
        public int? LoanBandCode { get; set; }
    }

    public partial class LoanTypeSplitModel
    {
        public int? LoanTypeSplitCode { get; set; }
        public double LoanPercentage { get; set; }
        public int? CalculateNumber { get; set; }
        public int? MaxInstallmentsCount { get; set; }
    }

    /// <summary>
    /// WF_LoanTypeDetials.RepeatLoan: NeverRepeat, the same loan type once only; otherwise again only RepeatNumber months/years
    /// after the last one. Stored in a short column, so not in this helper's 50001 block: 1-3.
    /// </summary>
    public enum RepeatLoanModel : short
    {
        NeverRepeat = 1,
        AfterMonths = 2,
        AfterYears = 3
    }

    /// <summary>A request's RequesStatus (byte column): UnApproved = a request still in its track (0, as DepartmentApproval.Draft).
    /// Other screens append their members here.</summary>
    public enum RequestStatus : byte
    {
        UnApproved = 0
    }

    /// <summary>Push notice templates (codes of the mobile notification templates) the request screens send. Block 50001; other screens append.</summary>
    public enum MobileNotificationTemplateCodes
    {
        WillBeSentForSignature = 50001
    }
}
