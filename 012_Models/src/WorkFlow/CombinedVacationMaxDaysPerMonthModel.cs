using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Combined Vacation Max Days Per Month Model, as the workflow web API takes and returns it.</summary>
    public partial class CombinedVacationMaxDaysPerMonthModel
    {
    }
}
