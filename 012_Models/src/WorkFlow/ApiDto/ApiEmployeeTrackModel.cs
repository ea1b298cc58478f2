using System;
using System.Collections.Generic;

namespace Models.WorkFlow.ApiDto
{
    /// <summary>Api Employee Track Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiEmployeeTrackModel
    {
        public int? EmployeeTrackId { get; set; }
        public int? EmployeeCode { get; set; }
        public int? RequestTypeId { get; set; }
        public int? TrackId { get; set; }
        public string TrackName { get; set; }
    }
}
