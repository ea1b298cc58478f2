using System;
using System.Collections.Generic;

namespace Models.Personal
{
    /// <summary>One qualification of the employee (view EmployeesQualificationsView).</summary>
    public class EmployeesQualificationsView
    {
        public int EmployeeCode { get; set; }
        public string QualificationName { get; set; }
        public string Specialization { get; set; }
        public string University { get; set; }
        public int? GraduationYear { get; set; }
        public string Grade { get; set; }
    }
}
