using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Position Task Serch, as the workflow web API takes and returns it.</summary>
    public partial class PositionTaskSerch
    {
    }
}
