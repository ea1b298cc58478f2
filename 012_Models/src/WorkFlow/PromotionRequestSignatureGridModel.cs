namespace Models.WorkFlow
{
    /// <summary>Promotion Request Signature Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class PromotionRequestSignatureGridModel
    {
        public int PromotionRequestSignatureCode { get; set; }
        public int PromotionRequestCode { get; set; }
        public int StepNumber { get; set; }
        public int EmployeeCode { get; set; }
        public byte Approved { get; set; }
        /// <summary>The client's branch the request was filed in (a client's list).</summary>
        public int? BranchId { get; set; }
    }
}
