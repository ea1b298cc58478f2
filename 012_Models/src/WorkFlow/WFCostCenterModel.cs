using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>WFCost Center Model, as the workflow web API takes and returns it.</summary>
    public partial class WFCostCenterModel
    {
        public int? CostCenterCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
