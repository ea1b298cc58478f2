using System;
using System.Collections.Generic;

namespace Models.Personal
{
    /// <summary>The employee's health card (table EmployeeHealthCard).</summary>
    public class HealthCardModel
    {
        public int EmployeeCode { get; set; }
        public string CardNumber { get; set; }
        public string HealthOffice { get; set; }
        public DateTime? IssueDate { get; set; }
        public DateTime? ExpireDate { get; set; }
    }
}
