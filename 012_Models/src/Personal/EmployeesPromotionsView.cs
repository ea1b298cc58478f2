using System;
using System.Collections.Generic;

namespace Models.Personal
{
    /// <summary>One promotion of the employee (view EmployeesPromotionsView).</summary>
    public class EmployeesPromotionsView
    {
        public int EmployeeCode { get; set; }
        public DateTime? PromotionDate { get; set; }
        public string OldPositionName { get; set; }
        public string NewPositionName { get; set; }
        public string OldLevelName { get; set; }
        public string NewLevelName { get; set; }
        public double? OldSalary { get; set; }
        public double? NewSalary { get; set; }
    }
}
