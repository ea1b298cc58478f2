using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class SupervisorPrivilegeSectionModel
    {
        public int? EmployeeCode { get; set; }
        public byte? LocationCode { get; set; }
        public string SectionCode { get; set; }
        public string SectionName { get; set; }
        public bool AllEmployee { get; set; }
        public bool IsSelected { get; set; }
    }
}
