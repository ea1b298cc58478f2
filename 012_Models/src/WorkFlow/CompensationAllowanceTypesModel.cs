using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Compensation Allowance Types Model, as the workflow web API takes and returns it.</summary>
    public partial class CompensationAllowanceTypesModel
    {
        public int? CompensationAllowanceTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
