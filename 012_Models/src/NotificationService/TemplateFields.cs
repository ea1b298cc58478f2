using System.ComponentModel.DataAnnotations;
using Models.NotificationService.Resources;

namespace Models.NotificationService
{
    // The fields a notification template's body may name (@Model.<Field>), by notification kind; the template screen lists
    // each field that has a Display name (TemplateFieldsRes).

    public partial class EmployeeFields
    {
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "EmployeeCode")]
        public string EmployeeCode { get; set; }
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "EmployeeName")]
        public string EmployeeName { get; set; }
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "EmployeeArabicName")]
        public string EmployeeArabicName { get; set; }
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "SectionName")]
        public string SectionName { get; set; }
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "SectionNameAr")]
        public string SectionNameAr { get; set; }
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "DepartmentName")]
        public string DepartmentName { get; set; }
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "DepartmentNameAr")]
        public string DepartmentNameAr { get; set; }
    }

    public partial class MissingInOutFields : EmployeeFields
    {
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "MissingSignDate")]
        public string MissingSignDate { get; set; }
    }

    public partial class LateShortTimeFields : EmployeeFields
    {
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "MinutesCount")]
        public int MinutesCount { get; set; }
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "EventDate")]
        public string EventDate { get; set; }
    }

    public partial class TimePermissionFields : EmployeeFields
    {
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "PermissionType")]
        public string PermissionType { get; set; }
    }

    public partial class NewHireFields
    {
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "EmployeesList")]
        public string EmployeesList { get; set; }
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "HiringDate")]
        public string HiringDate { get; set; }
    }

    public partial class DirectManagerFields : EmployeeFields
    {
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "DirectManagerName")]
        public string DirectManagerName { get; set; }
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "DirectManagerNameAr")]
        public string DirectManagerNameAr { get; set; }
    }

    public partial class AnniversaryHiringEmployeeFields : DirectManagerFields
    {
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "HiringDate")]
        public string HiringDate { get; set; }
    }

    public partial class ProbationPeriodFields : DirectManagerFields
    {
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "ProbationPeriodDate")]
        public string ProbationPeriodDate { get; set; }
    }

    public partial class ContractExpirationFields : DirectManagerFields
    {
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "ContractExpireDate")]
        public string ContractExpireDate { get; set; }
    }

    public partial class PaySlipFields : EmployeeFields
    {
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "SalaryDueMonth")]
        public string SalaryDueMonth { get; set; }
    }

    public partial class VactionDueFields : EmployeeFields
    {
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "VactionDueMonth")]
        public string VactionDueMonth { get; set; }
    }

    public partial class ResignationFields : EmployeeFields
    {
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "ResignationName")]
        public string ResignationName { get; set; }
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "ResignationNameAr")]
        public string ResignationNameAr { get; set; }
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "ResignationDate")]
        public string ResignationDate { get; set; }
    }

    public partial class BirthDayFields : EmployeeFields
    {
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "BirthDate")]
        public string BirthDate { get; set; }
    }

    public partial class VacationFields : EmployeeFields
    {
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "VacationBalance")]
        public string VacationBalance { get; set; }
    }

    public partial class ExpireDateFields : EmployeeFields
    {
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "ExpireDate")]
        public string ExpireDate { get; set; }
    }

    public partial class RetirementFields : EmployeeFields
    {
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "RetirementDate")]
        public string RetirementDate { get; set; }
    }

    public partial class DepartmentalChangeFields : EmployeeFields
    {
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "OldPosition")]
        public string OldPosition { get; set; }
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "NewPosition")]
        public string NewPosition { get; set; }
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "OldLevel")]
        public string OldLevel { get; set; }
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "NewLevel")]
        public string NewLevel { get; set; }
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "OldSalary")]
        public decimal? OldSalary { get; set; }
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "NewSalary")]
        public decimal? NewSalary { get; set; }
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "OldLocation")]
        public string OldLocation { get; set; }
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "NewLocation")]
        public string NewLocation { get; set; }
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "OldSection")]
        public string OldSection { get; set; }
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "NewSection")]
        public string NewSection { get; set; }
        [Display(ResourceType = typeof(TemplateFieldsRes), Name = "PromotionDate")]
        public string PromotionDate { get; set; }
    }
}
