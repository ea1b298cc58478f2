using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>The members the workflow screens read and set.</summary>
    public partial class MissionPlaceLookUpDto
    {
        public List<Models.Base.LookupModel> SalaryBand { get; set; }
        public List<Models.Base.LookupModel> levels { get; set; }
    }
}
