using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Penalty Request Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class PenaltyRequestGridModel
    {
        public int? PenaltyRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public System.DateTime? PenaltyDate { get; set; }
        public string PenaltyDateHijri { get; set; }
        public string TrackName { get; set; }
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public System.DateTime? CreationDate { get; set; }
    }
}
