using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Position Tasks Model, as the workflow web API takes and returns it.</summary>
    public partial class PositionTasksModel
    {
        public int? PositionTasksCode { get; set; }
    }
}
