using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Finger Print Request Signature Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class FingerPrintRequestSignatureGridModel
    {
        public int FingerPrintRequestSignatureId { get; set; }
        public long FingerPrintRequestId { get; set; }
        public int? StepNumber { get; set; }
        public int EmployeeId { get; set; }
        public DateTime RequestDate { get; set; }
        public byte Approved { get; set; }
    }
}
