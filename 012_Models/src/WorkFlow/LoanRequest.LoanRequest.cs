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
    /// after the last one. Stored in a short column: 1-3.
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
        UnApproved = 0,
        // A time permission's MainType: 0 a request still in its track, 3 a request that cancels an earlier one (CancelRequestNumber).
        Pending = 0,
        Cancelled = 3,
        // A signer's reply as the fingerprint signature mails read it.
        Approved = 1,
        Rejected = 2,
        // The resignation request's MainType: New a request, Cancel a request that cancels an earlier one (as the penalty's 1).
        New = 0,
        Cancel = 1
    }

    /// <summary>Push notice templates (codes of the mobile notification templates) the request screens send; other screens append.</summary>
    public enum MobileNotificationTemplateCodes
    {
        WillBeSentForSignature = 50001,
        // The fingerprint and compensation requests' first-signer notices.
        FingerPrintRequestNotification = 50041,
        CPRequestNeedApprovalSignNotification = 50042,
        CPRequestNeedCancelApproveNotification = 50043,
        // The resignation request's first-signer notices (a new request, a cancel request).
        AdvanceOrGeneralLoanRequestIsPending = 50061,
        CancelRequestIsPending = 50062,
        // The monthly effects request's first-signer notices (a new request, a cancel request).
        NewRequest = 50081,
        CancelRequest = 50082,
        // The new hire request's first-signer notice (the screen casts it to byte).
        SubmittedRequest = 1,
        // The combined vacation request's first-signer notice.
        FirstRequestToEmployee = 50111
    }
}
