using System;

namespace Models.WorkFlow
{
    /// <summary>
    /// A signer's row of a penalty request (table WF_PenaltyRequestSignature), with the discount and penalty the signer may
    /// change on the request.
    /// </summary>
    public partial class PenaltyRequestSignatureModel
    {
        public int PenaltyRequestSignatureCode { get; set; }
        public int PenaltyRequestCode { get; set; }
        public int StepNumber { get; set; }
        public int UserCode { get; set; }
        public int? UserTypeCode { get; set; }
        public byte Approved { get; set; }
        public int Turn { get; set; }
        public bool? Closed { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
        public byte? PenaltyCode { get; set; }
        public int? PenaltyRepeat { get; set; }
        public decimal? DiscountByDay { get; set; }
        public decimal? DiscountByValue { get; set; }
    }
}
