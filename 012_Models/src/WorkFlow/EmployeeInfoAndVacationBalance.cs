using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Employee Info And Vacation Balance, as the workflow web API takes and returns it.</summary>
    public partial class EmployeeInfoAndVacationBalance
    {
    }
}
