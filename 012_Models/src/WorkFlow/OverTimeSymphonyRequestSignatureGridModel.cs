using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Over Time Symphony Request Signature Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class OverTimeSymphonyRequestSignatureGridModel
    {
        public long? OverTimeRequestSignatureId { get; set; }
        public long? OverTimeRequestId { get; set; }
        public string SectionCode { get; set; }
        public int? Approved { get; set; }
    }
}
