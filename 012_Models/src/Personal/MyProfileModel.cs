using System;

namespace Models.Personal
{
    /// <summary>
    /// The employee's own profile as the home page shows it (employee, unit, contract, insurance); the contract,
    /// social and medical insurance tabs read the same model.
    /// </summary>
    public class MyProfileModel
    {
        public int EmpCode { get; set; }
        public string EmployeeName { get; set; }
        public string PositionName { get; set; }
        public string SectionName { get; set; }
        public string DepartmentName { get; set; }
        public string LocationName { get; set; }
        public string EMail { get; set; }
        public string Mobile { get; set; }
        public bool? Sex { get; set; }
        public DateTime? BirthDate { get; set; }
        public DateTime? HiringDate { get; set; }
        public DateTime? ExperienceDate { get; set; }
        public int ExperienceYears { get; set; }
        public string UserImage { get; set; }
        public DateTime? ContractStartDate { get; set; }
        public DateTime? ContractExpireDate { get; set; }
        public string SocialInsuranceNumber { get; set; }
        public DateTime? SocialInsuranceDate { get; set; }
        public string MedicalInsuranceNumber { get; set; }
        public string MedicalInsuranceCategory { get; set; }
        public DateTime? MedicalInsuranceExpireDate { get; set; }
    }
}
