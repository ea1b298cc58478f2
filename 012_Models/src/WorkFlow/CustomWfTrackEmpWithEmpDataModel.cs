using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Custom Wf Track Emp With Emp Data Model, as the workflow web API takes and returns it.</summary>
    public partial class CustomWfTrackEmpWithEmpDataModel
    {
    }
}
