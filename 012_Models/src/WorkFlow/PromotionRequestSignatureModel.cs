using System;

namespace Models.WorkFlow
{
    /// <summary>One signature step of a promotion request (table WF_PromotionRequestSignature).</summary>
    public partial class PromotionRequestSignatureModel
    {
        public int PromotionRequestSignatureCode { get; set; }
        public int PromotionRequestCode { get; set; }
        public int StepNumber { get; set; }
        public int? UserCode { get; set; }
        public int? UserTypeCode { get; set; }
        /// <summary>The signer's reply (RequestSignatureReply).</summary>
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
        public int Turn { get; set; }
    }

    /// <summary>A promotion signature saved by the signature screen, queued for the mails and push notices sent after the batch.</summary>
    public partial class PromotionSendMailThread
    {
        public PromotionRequestModel PromotionRequest { get; set; }
        public PromotionRequestSignatureModel RequestSignatureModel { get; set; }
        public int NextUserId { get; set; }
        public int NextSignId { get; set; }
        public int StepNumber { get; set; }
        public string SignatureLink { get; set; }
    }
}
