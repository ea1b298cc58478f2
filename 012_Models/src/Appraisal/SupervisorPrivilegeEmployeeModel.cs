using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class SupervisorPrivilegeEmployeeModel
    {
        public int? SupervisorCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string SectionCode { get; set; }
        public bool IsSelected { get; set; }
    }
}
