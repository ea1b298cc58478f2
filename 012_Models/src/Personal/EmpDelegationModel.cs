using System;
using System.Collections.Generic;

namespace Models.Personal
{
    /// <summary>An employee's delegation of their workflow requests to another employee for a period (table Emp_Delegation).
    /// PARTIAL: the delegation screen adds its members in its own file.</summary>
    public partial class EmpDelegationModel
    {
        public int? DelegationId { get; set; }
        /// <summary>The employee who delegates.</summary>
        public int? EmployeeId { get; set; }
        /// <summary>The employee the requests are delegated to.</summary>
        public int? DelegatorId { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public int? RowStatusCode { get; set; }
        public string EmployeeName { get; set; }
        public string DelegationName { get; set; }
        public DateTime? CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        /// <summary>The delegation waits for a workflow request's approval (RowStatusCode 0 till then).</summary>
        public bool IsAddRequest { get; set; }
        /// <summary>The request types delegated (table Emp_DelegationDetail).</summary>
        public List<EmpDelegationDetailModel> Emp_DelegationDetail { get; set; } = new List<EmpDelegationDetailModel>();
        /// <summary>The sections whose requests are delegated (table Emp_DelegationSection).</summary>
        public List<EmpDelegationSectionModel> Emp_DelegationSection { get; set; } = new List<EmpDelegationSectionModel>();
    }

    /// <summary>One section of a delegation (table Emp_DelegationSection: DelegationId, SectionCode).</summary>
    public partial class EmpDelegationSectionModel
    {
        public int DelegationId { get; set; }
        public string SectionCode { get; set; }
    }

    /// <summary>One request type of a delegation (table Emp_DelegationDetail: DelegationId, DelegationTypeId = the request type).</summary>
    public partial class EmpDelegationDetailModel
    {
        public int DelegationId { get; set; }
        public int DelegationTypeId { get; set; }
        public string RequestTypeName { get; set; }
    }
}
