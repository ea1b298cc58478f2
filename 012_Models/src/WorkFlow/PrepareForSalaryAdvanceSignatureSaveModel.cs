using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Prepare For Salary Advance Signature Save Model, as the workflow web API takes and returns it.</summary>
    public partial class PrepareForSalaryAdvanceSignatureSaveModel
    {
    }
}
