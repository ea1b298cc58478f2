using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Compensation Request For ADay Of Rest Signature Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class CompensationRequestForADayOfRestSignatureGridModel
    {
        public long? CompensationRequestForADayOfRestSignatureId { get; set; }
        public long? CompensationRequestForADayOfRestId { get; set; }
        public int? EmployeeCode { get; set; }
        public int? Approved { get; set; }
    }
}
