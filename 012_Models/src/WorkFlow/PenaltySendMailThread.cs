namespace Models.WorkFlow
{
    /// <summary>A penalty signature saved by the signature screen, queued for the mails and push notices sent after the batch.</summary>
    public partial class PenaltySendMailThread
    {
        public PenaltyRequestModel penaltyRequest { get; set; }
        public PenaltyRequestSignatureModel RequestSignatureModel { get; set; }
        public int NextUserId { get; set; }
        public int NextSignId { get; set; }
        public int StepNumber { get; set; }
        public string SignatureLink { get; set; }
    }
}
