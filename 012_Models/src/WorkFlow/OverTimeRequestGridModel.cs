using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Over Time Request Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class OverTimeRequestGridModel
    {
        public long? OverTimeRequestId { get; set; }
        public int? EmployeeId { get; set; }
        public DateTime? RequestDate { get; set; }
        public int? HoursCount { get; set; }
        public int? MinutesCount { get; set; }
        public int? MainType { get; set; }
    }
}
