using System;
using System.Collections.Generic;

namespace Models.WorkFlow.ApiDto
{
    /// <summary>Api New Hire Request Signature Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiNewHireRequestSignatureModel
    {
    }
}
