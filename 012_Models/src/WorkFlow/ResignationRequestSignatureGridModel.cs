using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Resignation Request Signature Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class ResignationRequestSignatureGridModel
    {
        public int ResignationRequestSignatureCode { get; set; }
        public int ResignationRequestCode { get; set; }
        public int StepNumber { get; set; }
        public int EmployeeCode { get; set; }
        public byte Approved { get; set; }
    }
}
