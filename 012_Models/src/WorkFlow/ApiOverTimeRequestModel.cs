using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Api Over Time Request Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiOverTimeRequestModel
    {
        public int? OverTimeRequestId { get; set; }
    }
}
