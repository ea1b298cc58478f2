using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Prepare Vacation Request Signature Model, as the workflow web API takes and returns it.</summary>
    public partial class PrepareVacationRequestSignatureModel
    {
    }
}
