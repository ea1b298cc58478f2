using System;
using System.Collections.Generic;

namespace Models.Personal
{
    /// <summary>One item of the employee's calculated salary in a month (payroll results table of the month).</summary>
    public class SalaryItemDetailModel
    {
        public int BandCode { get; set; }
        public string BandName { get; set; }
        public double? ItemValue { get; set; }
        public bool? IsDeduction { get; set; }
    }
}
