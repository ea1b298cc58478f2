using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Compensation Request For ADay Of Rest Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class CompensationRequestForADayOfRestGridModel
    {
        public long? CompensationRequestForADayOfRestId { get; set; }
        public int? EmployeeCode { get; set; }
        public DateTime? RequestDate { get; set; }
        public int? MainType { get; set; }
    }
}
