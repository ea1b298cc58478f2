using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Over Time Request Signature Grid Dto, as the workflow web API takes and returns it.</summary>
    public partial class OverTimeRequestSignatureGridDto
    {
        public long? OverTimeRequestSignatureId { get; set; }
        public long? OverTimeRequestId { get; set; }
        public int? EmployeeId { get; set; }
        public int? Approved { get; set; }
    }
}
