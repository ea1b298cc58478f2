using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>The members the workflow screens read and set.</summary>
    public partial class FactorTypeAndBandSalaryModel
    {
        public List<BandSalaryModel> BandSalary { get; set; }
        public List<FactorTypeModel> FactorType { get; set; }
    }
}
