using System.ComponentModel.DataAnnotations;
using Models.Common.Resources;

namespace Models.WorkFlow
{
    /// <summary>
    /// The merge fields of the disclaimer request e-mail templates (@Model.X in the template body).
    /// </summary>
    public class DisclaimerRequestFields
    {
        [Display(Name = "EmployeeName", ResourceType = typeof(TransRepResources))]
        public string EmployeeName { get; set; }

        [Display(Name = "EmployeeNameAr", ResourceType = typeof(TransRepResources))]
        public string EmployeeNameAr { get; set; }

        [Display(Name = "DepartmentNameLabel", ResourceType = typeof(TransRepResources))]
        public string DepartmentName { get; set; }

        [Display(Name = "DepartmentNameLabelAr", ResourceType = typeof(TransRepResources))]
        public string DepartmentNameAr { get; set; }

        [Display(Name = "SectionNameLabel", ResourceType = typeof(TransRepResources))]
        public string SectionName { get; set; }

        [Display(Name = "SectionNameLabelAr", ResourceType = typeof(TransRepResources))]
        public string SectionNameAr { get; set; }

        [Display(Name = "DisclaimerDate", ResourceType = typeof(TransRepResources))]
        public string DisclaimerDate { get; set; }

        [Display(Name = "RequestDate", ResourceType = typeof(TransRepResources))]
        public string RequestDate { get; set; }

        [Display(Name = "PositionName", ResourceType = typeof(TransRepResources))]
        public string PositionName { get; set; }

        [Display(Name = "PositionNameAr", ResourceType = typeof(TransRepResources))]
        public string PositionNameAr { get; set; }

        [Display(Name = "EmployeeCode", ResourceType = typeof(TransRepResources))]
        public string EmployeeCode { get; set; }

        [Display(Name = "SignatoryName", ResourceType = typeof(TransRepResources))]
        public string SignatoryName { get; set; }

        [Display(Name = "SignatoryNameAr", ResourceType = typeof(TransRepResources))]
        public string SignatoryNameAr { get; set; }

        [Display(Name = "ReceiverUserNameAr", ResourceType = typeof(TransRepResources))]
        public string ReceiverUserNameAr { get; set; }

        [Display(Name = "ReceiverUserNameEn", ResourceType = typeof(TransRepResources))]
        public string ReceiverUserNameEn { get; set; }

        [Display(Name = "SignatureLink", ResourceType = typeof(TransRepResources))]
        public string SignatureLink { get; set; }

        [Display(Name = "DaysCount", ResourceType = typeof(TransRepResources))]
        public string DaysCount { get; set; }

        [Display(Name = "FromDate", ResourceType = typeof(TransRepResources))]
        public string FromDate { get; set; }

        [Display(Name = "ToDate", ResourceType = typeof(TransRepResources))]
        public string ToDate { get; set; }

        [Display(Name = "VacationTypeName", ResourceType = typeof(TransRepResources))]
        public string VacationTypeName { get; set; }

        [Display(Name = "VacationTypeNameAr", ResourceType = typeof(TransRepResources))]
        public string VacationTypeNameAr { get; set; }
    }
}
