using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Api New Hire Request Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiNewHireRequestModel
    {
        public int? NewHireRequestCode { get; set; }
        /// <summary>The signature row a signature list's item stands for (the user's waiting one).</summary>
        public int? NewHireRequestSignatureCode { get; set; }
    }
}
