using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Finger Print Request Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class FingerPrintRequestGridModel
    {
        public long? FingerPrintRequestId { get; set; }
        public int? EmployeeId { get; set; }
        public int? FingerPrintTypeCode { get; set; }
        public int? MainType { get; set; }
    }
}
