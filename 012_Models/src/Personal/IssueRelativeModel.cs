using System;
using System.Collections.Generic;

namespace Models.Personal
{
    /// <summary>A relative on the employee's papers (table IssueRelative).</summary>
    public class IssueRelativeModel
    {
        public int EmployeeCode { get; set; }
        public string RelativeName { get; set; }
        public string RelationName { get; set; }
        public DateTime? BirthDate { get; set; }
        public string IdNumber { get; set; }
    }
}
