using System;

namespace NotificationServiceModels
{
    // The models a mail template's body is filled from: a template writes @Model.<Field>.

    public class EmployeeFields
    {
        public string EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string EmployeeArabicName { get; set; }
        public string SectionName { get; set; }
        public string SectionNameAr { get; set; }
        public string DepartmentName { get; set; }
        public string DepartmentNameAr { get; set; }
    }

    public class MissingInOutFields : EmployeeFields
    {
        public string MissingSignDate { get; set; }
    }

    public class LateShortTimeFields : EmployeeFields
    {
        public int MinutesCount { get; set; }
        public string EventDate { get; set; }
    }

    public class TimePermissionFields : EmployeeFields
    {
        public string PermissionType { get; set; }
    }

    public class NewHireFields
    {
        public string EmployeesList { get; set; }
        public string HiringDate { get; set; }
    }

    public class DirectManagerFields : EmployeeFields
    {
        public string DirectManagerName { get; set; }
        public string DirectManagerNameAr { get; set; }
    }

    public class AnniversaryHiringEmployeeFields : DirectManagerFields
    {
        public DateTime? HiringDate { get; set; }
    }

    public class ProbationPeriodFields : DirectManagerFields
    {
        public string ProbationPeriodDate { get; set; }
    }

    public class ContractExpirationFields : DirectManagerFields
    {
        public string ContractExpireDate { get; set; }
    }

    public class PaySlipFields : EmployeeFields
    {
        public string SalaryDueMonth { get; set; }
    }

    public class VactionDueFields : EmployeeFields
    {
        public string VactionDueMonth { get; set; }
    }

    public class ResignationFields : EmployeeFields
    {
        public string ResignationName { get; set; }
        public string ResignationNameAr { get; set; }
        public string ResignationDate { get; set; }
    }

    public class BirthDayFields : EmployeeFields
    {
        public string BirthDate { get; set; }
    }

    public class VacationFields : EmployeeFields
    {
        public string VacationBalance { get; set; }
    }

    public class ExpireDateFields : EmployeeFields
    {
        public string ExpireDate { get; set; }
    }

    public class RetirementFields : EmployeeFields
    {
        public string RetirementDate { get; set; }
    }

    public class DepartmentalChangeFields : EmployeeFields
    {
        public string OldPosition { get; set; }
        public string NewPosition { get; set; }
        public string OldLevel { get; set; }
        public string NewLevel { get; set; }
        public decimal? OldSalary { get; set; }
        public decimal? NewSalary { get; set; }
        public string OldLocation { get; set; }
        public string NewLocation { get; set; }
        public string OldSection { get; set; }
        public string NewSection { get; set; }
        public string PromotionDate { get; set; }
    }
}
