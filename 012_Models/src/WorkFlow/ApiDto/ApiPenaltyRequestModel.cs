using System;
using System.Collections.Generic;

namespace Models.WorkFlow.ApiDto
{
    /// <summary>Api Penalty Request Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiPenaltyRequestModel
    {
        public int? PenaltyRequestCode { get; set; }
    }
}
