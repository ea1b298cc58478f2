using System;

namespace Models.WorkFlow
{
    /// <summary>A penalty request as its printed report shows it.</summary>
    public partial class PenaltyRequestReportModel
    {
        public int PenaltyRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public DateTime? PenaltyDate { get; set; }
        public string PenaltyDateHijri { get; set; }
        public decimal? DiscountByDay { get; set; }
        public decimal? DiscountByValue { get; set; }
    }

    /// <summary>A promotion request (one row a salary item when the salary details are shown) as its printed report shows it.</summary>
    public partial class ReportPromotionRequestModel
    {
        public int PromotionRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public DateTime? EffectDate { get; set; }
        public string EffectDateHijri { get; set; }
        public string SalaryItemName { get; set; }
        public decimal? OldAmount { get; set; }
        public decimal? NewAmount { get; set; }
    }

    /// <summary>A loan request (one row a signature in the signed template) as its printed report shows it.</summary>
    public partial class LoanRequestReportModel
    {
        public long LoanRequestId { get; set; }
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public DateTime? RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public decimal? LoanAmount { get; set; }
        public int? NumberOfInstallments { get; set; }
        public string SignerName { get; set; }
        public int? StepNumber { get; set; }
        public byte? Approved { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureComment { get; set; }
        /// <summary>The signer's signature image under the application folder.</summary>
        public string SignatureImagePath { get; set; }
    }
}
