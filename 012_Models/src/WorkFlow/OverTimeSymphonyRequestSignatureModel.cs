using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Over Time Symphony Request Signature Model, as the workflow web API takes and returns it.</summary>
    public partial class OverTimeSymphonyRequestSignatureModel
    {
    }
}
