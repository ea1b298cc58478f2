using System.ComponentModel.DataAnnotations;
using Models.Common.Resources;

namespace Models.Common
{
    /// <summary>
    /// The merge fields of the StructInstCapBuildExpansionRequest e-mail templates (@Model.X in the template body).
    /// </summary>
    public class StructInstCapBuildExpansionRequestFields
    {
        [Display(Name = "ActivityTypeAr", ResourceType = typeof(TransRepResources))]
        public string ActivityTypeAr { get; set; }

        [Display(Name = "ActivityTypeEn", ResourceType = typeof(TransRepResources))]
        public string ActivityTypeEn { get; set; }

        [Display(Name = "AuthorizationAr", ResourceType = typeof(TransRepResources))]
        public string AuthorizationAr { get; set; }

        [Display(Name = "AuthorizationEn", ResourceType = typeof(TransRepResources))]
        public string AuthorizationEn { get; set; }

        [Display(Name = "ExpansionItemAr", ResourceType = typeof(TransRepResources))]
        public string ExpansionItemAr { get; set; }

        [Display(Name = "ExpansionItemEn", ResourceType = typeof(TransRepResources))]
        public string ExpansionItemEn { get; set; }

        [Display(Name = "Title", ResourceType = typeof(TransRepResources))]
        public string Title { get; set; }

        [Display(Name = "EmployeeName", ResourceType = typeof(TransRepResources))]
        public string EmployeeName { get; set; }

        [Display(Name = "EmployeeNameAr", ResourceType = typeof(TransRepResources))]
        public string EmployeeNameAr { get; set; }

        [Display(Name = "DepartmentName", ResourceType = typeof(TransRepResources))]
        public string DepartmentName { get; set; }

        [Display(Name = "DepartmentNameAr", ResourceType = typeof(TransRepResources))]
        public string DepartmentNameAr { get; set; }

        [Display(Name = "SectionName", ResourceType = typeof(TransRepResources))]
        public string SectionName { get; set; }

        [Display(Name = "SectionNameAr", ResourceType = typeof(TransRepResources))]
        public string SectionNameAr { get; set; }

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
    }
}
