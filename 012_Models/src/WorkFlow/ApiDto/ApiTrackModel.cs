using System;
using System.Collections.Generic;

namespace Models.WorkFlow.ApiDto
{
    /// <summary>Api Track Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiTrackModel
    {
        public bool IsClosed { get; set; }
    }
}
