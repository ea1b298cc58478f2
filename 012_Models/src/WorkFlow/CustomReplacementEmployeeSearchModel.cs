using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Custom Replacement Employee Search Model, as the workflow web API takes and returns it.</summary>
    public partial class CustomReplacementEmployeeSearchModel
    {
    }
}
