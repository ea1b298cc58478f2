using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Api Over Time Request Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiOverTimeRequestModel
    {
        public int? OverTimeRequestId { get; set; }
        // what the request asks, under the branch model's names (OverTimeRequestModel); hours and minutes as the API's list reads them
        public DateTime? RequestDate { get; set; }
        public TimeSpan? TimeFrom { get; set; }
        public TimeSpan? TimeTo { get; set; }
        public bool IsNextDay { get; set; }
        public int? HoursCount { get; set; }
        public int? MinutesCount { get; set; }
    }
}
