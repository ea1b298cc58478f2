using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Prepare For Finger Area Employee Signature Save Model, as the workflow web API takes and returns it.</summary>
    public partial class PrepareForFingerAreaEmployeeSignatureSaveModel
    {
    }
}
