using System;
using System.Collections.Generic;

namespace Models.Personal
{
    /// <summary>One time permission of the employee (view EmployeesPermissionsView).</summary>
    public class EmployeesPermissionsView
    {
        public int EmployeeCode { get; set; }
        public byte? TimePermissionTypeCode { get; set; }
        public string TimePermissionTypeName { get; set; }
        public DateTime? PermissionDate { get; set; }
        public string FromTime { get; set; }
        public string ToTime { get; set; }
        public decimal? Hours { get; set; }
    }
}
