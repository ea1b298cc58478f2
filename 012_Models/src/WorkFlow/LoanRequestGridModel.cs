using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Loan Request Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class LoanRequestGridModel
    {
        public long? LoanRequestId { get; set; }
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public double? LoanAmount { get; set; }
        public int NumberOfInstallments { get; set; }
        public System.DateTime RequestDate { get; set; }
        public string TrackName { get; set; }
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
    }
}
