using System;
using System.Collections.Generic;

namespace Models.Personal
{
    /// <summary>The employee's vacation balance in a year (table VacationDue).</summary>
    public partial class VacationDueModel
    {
        public int EmployeeCode { get; set; }
        public int? Year { get; set; }
        public double? PreviousBalance { get; set; }
        public double? YearDue { get; set; }
        public double? Consumed { get; set; }
        public double? Remaining { get; set; }
    }
}
