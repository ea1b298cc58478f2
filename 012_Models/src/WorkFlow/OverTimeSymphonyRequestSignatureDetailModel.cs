using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Over Time Symphony Request Signature Detail Model, as the workflow web API takes and returns it.</summary>
    public partial class OverTimeSymphonyRequestSignatureDetailModel
    {
        public int StepNumber { get; set; }
        public int? UserId { get; set; }
        /// <summary>0: no choice yet.</summary>
        public byte Approved { get; set; }
        public DateTime? SignatureDate { get; set; }
    }
}
