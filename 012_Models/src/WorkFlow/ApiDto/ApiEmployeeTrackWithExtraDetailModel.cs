using System;
using System.Collections.Generic;

namespace Models.WorkFlow.ApiDto
{
    /// <summary>Api Employee Track With Extra Detail Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiEmployeeTrackWithExtraDetailModel
    {
        public ApiEmployeeTrackModel EmployeeTrackDto { get; set; }
    }
}
