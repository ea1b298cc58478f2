using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Over Time Request Final Signature Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class OverTimeRequestFinalSignatureGridModel
    {
        public int OverTimeRequestFinalSignatureId { get; set; }
        public long OverTimeRequestId { get; set; }
        public int? StepNumber { get; set; }
        public int EmployeeId { get; set; }
        public DateTime RequestDate { get; set; }
        public byte Approved { get; set; }
    }
}
