using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Emp Search Andemployee Tracks Lst, as the workflow web API takes and returns it.</summary>
    public partial class EmpSearchAndemployeeTracksLst
    {
    }
}
