namespace Models.WorkFlow
{
    /// <summary>A signer's row of an overtime request (table WF_OverTimeRequestSignature).</summary>
    public partial class OverTimeRequestSignatureModel
    {
        public int OverTimeRequestSignatureId { get; set; }
        public long OverTimeRequestId { get; set; }
        public int StepNumber { get; set; }
    }
}
