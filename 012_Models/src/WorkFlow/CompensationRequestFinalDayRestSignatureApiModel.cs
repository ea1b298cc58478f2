using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Compensation Request Final Day Rest Signature Api Model, as the workflow web API takes and returns it.</summary>
    public partial class CompensationRequestFinalDayRestSignatureApiModel
    {
        public int StepNumber { get; set; }
    }
}
