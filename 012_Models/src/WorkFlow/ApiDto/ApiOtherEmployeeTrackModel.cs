using System;
using System.Collections.Generic;

namespace Models.WorkFlow.ApiDto
{
    /// <summary>Api Other Employee Track Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiOtherEmployeeTrackModel
    {
        public int? OtherEmployeeTrackId { get; set; }
        public int? EmployeeId { get; set; }
        public int RequestTypeId { get; set; }
        public int? OtherCode { get; set; }
        public int? TrackId { get; set; }
        public string TrackName { get; set; }
    }
}
