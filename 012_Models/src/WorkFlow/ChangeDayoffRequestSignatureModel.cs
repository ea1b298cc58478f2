using System;

namespace Models.WorkFlow
{
    /// <summary>One signature step of a change day-off request, as the workflow web API takes and returns it.</summary>
    public partial class ChangeDayoffRequestSignatureModel
    {
        public long? ChangeDayoffRequestSignatureId { get; set; }
        public long? ChangeDayoffRequestId { get; set; }
        public int StepNumber { get; set; }
        /// <summary>0: no choice yet.</summary>
        public byte Approved { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureTime { get; set; }
        public string SignatureDateHijri { get; set; }
        public int Turn { get; set; }
        public int? UserId { get; set; }
    }
}
