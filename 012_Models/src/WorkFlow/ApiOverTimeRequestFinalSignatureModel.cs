using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Api Over Time Request Final Signature Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiOverTimeRequestFinalSignatureModel
    {
        public int StepNumber { get; set; }
    }
}
