using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Penalty Request Signature Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class PenaltyRequestSignatureGridModel
    {
        public int PenaltyRequestSignatureCode { get; set; }
        public int PenaltyRequestCode { get; set; }
        public int StepNumber { get; set; }
        public int EmployeeCode { get; set; }
        public byte Approved { get; set; }
    }
}
