using System;
using System.Collections.Generic;

namespace Models.Personal
{
    /// <summary>The employee's comprehensive health insurance (table EmployeeComprehensiveInsurance).</summary>
    public class ComprehensiveHealthInsuranceModel
    {
        public int EmployeeCode { get; set; }
        public string InsuranceCompany { get; set; }
        public string PolicyNumber { get; set; }
        public string CardNumber { get; set; }
        public string Category { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? ExpireDate { get; set; }
    }
}
