using System;

namespace Models.WorkFlow
{
    /// <summary>One signature step of a loan request (table WF_LoanRequestSignature).</summary>
    public partial class LoanRequestSignatureModel
    {
        public int LoanRequestSignatureId { get; set; }
        public long LoanRequestId { get; set; }
        public int StepNumber { get; set; }
        public int? UserId { get; set; }
        public int? UserTypeCode { get; set; }
        /// <summary>The signer's reply (RequestSignatureReply).</summary>
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
        public int Turn { get; set; }
        public DateTime RecordAddDate { get; set; }
        public string RequestDateHijri { get; set; }
    }
}
