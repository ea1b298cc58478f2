using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Over Time Symphony Query Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class OverTimeSymphonyQueryGridModel
    {
        public long? OverTimeRequestId { get; set; }
        public string SectionCode { get; set; }
        public DateTime? RequestDate { get; set; }
        public int? HoursCount { get; set; }
        public int? MainType { get; set; }
    }
}
