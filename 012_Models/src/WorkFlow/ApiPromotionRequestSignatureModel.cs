using System;

namespace Models.WorkFlow
{
    /// <summary>One signature step of a (client) promotion request, as the workflow web API takes and returns it.</summary>
    public partial class ApiPromotionRequestSignatureModel
    {
        public int PromotionRequestSignatureCode { get; set; }
        public int PromotionRequestCode { get; set; }
        public int StepNumber { get; set; }
        /// <summary>0: no choice yet, then approved / refused as the API's signature states.</summary>
        public byte Approved { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
        public int? UserCode { get; set; }
        public int Turn { get; set; }
    }
}
