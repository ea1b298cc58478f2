namespace Models.WorkFlow
{
    /// <summary>One split row of a loan type (LoanTypeModel.LoanTypeSplitNavigation). Partial.</summary>
    public partial class LoanTypeSplitModel
    {
        public bool IsInstallment { get; set; }
        /// <summary>1 = by installments, 2 = at once (set from IsInstallment for the form's drop-down).</summary>
        public int InstallmentCode { get; set; }
    }
}
