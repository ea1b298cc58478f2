using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Finger Print Total Details Model For Front, as the workflow web API takes and returns it.</summary>
    public partial class FingerPrintTotalDetailsModelForFront
    {
    }
}
