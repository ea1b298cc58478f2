namespace Models.WorkFlow
{
    /// <summary>Api Casual Request Signature Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiCasualRequestSignatureModel
    {
        public int StepNumber { get; set; }
        public int? UserId { get; set; }
        /// <summary>0: no choice yet.</summary>
        public byte Approved { get; set; }
        public System.DateTime? SignatureDate { get; set; }
    }
}
