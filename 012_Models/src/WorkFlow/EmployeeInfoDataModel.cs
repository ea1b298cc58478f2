using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.Personal
{
    /// <summary>An employee's overtime data (track, sections, hourly cost), as the workflow web API returns it.</summary>
    public partial class EmployeeInfoDataModel
    {
    }
}
