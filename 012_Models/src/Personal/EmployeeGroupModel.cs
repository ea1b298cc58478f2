using System;

namespace Models.Personal
{
    /// <summary>A named group of employees (table EmployeeGroup).</summary>
    public partial class EmployeeGroupModel
    {
        public int? EmployeeGroupCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
    }

    /// <summary>An employee of a group (table Employee_EmployeeGroup).</summary>
    public partial class Employee_EmployeeGroupModel
    {
        public int EmployeeGroupCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
    }
}
