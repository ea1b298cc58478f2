using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Resignation Request Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class ResignationRequestGridModel
    {
        public int? ResignationRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public System.DateTime? ResignationDate { get; set; }
        public string ResignationDateHijri { get; set; }
        public string TrackName { get; set; }
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte DisclaimerDepartmentApproval { get; set; }
        public System.DateTime? CreationDate { get; set; }
    }
}
