using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>OtherEmployeeTrackModel, as the workflow screens and reports use it.</summary>
    public partial class OtherEmployeeTrackModel
    {
    }
}
