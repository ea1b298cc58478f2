using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Vacation Type Setting Model, as the workflow web API takes and returns it.</summary>
    public partial class VacationTypeSettingModel
    {
        public byte VacationCode { get; set; }
    }
}
