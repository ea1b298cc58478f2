using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Loan Request Signature Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class LoanRequestSignatureGridModel
    {
        public int LoanRequestSignatureId { get; set; }
        public long LoanRequestId { get; set; }
        public int StepNumber { get; set; }
        public int EmployeeId { get; set; }
        public int LoanTypeCode { get; set; }
        public int NumberOfInstallments { get; set; }
        public DateTime RequestDate { get; set; }
        public byte Approved { get; set; }
    }
}
