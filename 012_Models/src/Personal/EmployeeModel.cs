using System;
using System.Collections.Generic;

namespace Models.Personal
{
    /// <summary>
    /// An employee (table Employee) with the names of the organisation units and the position it belongs to,
    /// and UserId, the code of the employee's application user.
    /// </summary>
    public partial class EmployeeModel
    {
        public int EmployeeCode { get; set; }
        public string English_Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>The name in the repository's language.</summary>
        public string Name { get; set; }
        public string EMail { get; set; }
        public string Mobile { get; set; }
        public bool? Active { get; set; }
        public int? EmployeeType { get; set; }
        public DateTime? BirthDate { get; set; }
        public DateTime? HiringDate { get; set; }
        public string HiringDateHijri { get; set; }
        public DateTime? ContractExpireDate { get; set; }
        public string ResidenceNumber { get; set; }
        public int? LevelCode { get; set; }
        public string LevelName { get; set; }
        public string PositionCode { get; set; }
        public string PositionName { get; set; }
        public string PositionNameAr { get; set; }
        public string SectionCode { get; set; }
        public string SectionName { get; set; }
        public string SectionNameAr { get; set; }
        public string DepartmentCode { get; set; }
        public string DepartmentName { get; set; }
        public string DepartmentNameAr { get; set; }
        public string DivisionCode { get; set; }
        public string DivisionName { get; set; }
        public int? LocationCode { get; set; }
        public string LocationName { get; set; }
        public int? DirectManger { get; set; }
        public string DirectManagerName { get; set; }
        public string DirectManagerNameAr { get; set; }
        public string CostCenterCode { get; set; }
        public int? CurrencyCode { get; set; }
        public string NationalityName { get; set; }
        public int? ManagerCode { get; set; }
        public DateTime? ContractDate { get; set; }
        public string ContractName { get; set; }
        public int? ContractCode { get; set; }
        public double? TotalSalary { get; set; }
        public int? BankCode { get; set; }
        public int? UserId { get; set; }
        public string UserName { get; set; }
        public string UserImage { get; set; }
        /// <summary>Addresses an e-mail about the employee goes to.</summary>
        public List<string> ToMailingList { get; set; } = new List<string>();
    }
}
