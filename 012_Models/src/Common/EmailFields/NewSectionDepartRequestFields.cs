using System.ComponentModel.DataAnnotations;
using Models.Common.Resources;

namespace Models.Common
{
    /// <summary>
    /// The merge fields of the new section depart request e-mail templates (@Model.X in the template body).
    /// </summary>
    public class NewSectionDepartRequestFields
    {
        [Display(Name = "DepartmentAr", ResourceType = typeof(TransRepResources))]
        public string DepartmentAr { get; set; }

        [Display(Name = "DepartmentEn", ResourceType = typeof(TransRepResources))]
        public string DepartmentEn { get; set; }

        [Display(Name = "DivisionAr", ResourceType = typeof(TransRepResources))]
        public string DivisionAr { get; set; }

        [Display(Name = "DivisionEn", ResourceType = typeof(TransRepResources))]
        public string DivisionEn { get; set; }

        [Display(Name = "SectionNameEn", ResourceType = typeof(TransRepResources))]
        public string SectionNameEn { get; set; }

        [Display(Name = "SectionNameLabelAr", ResourceType = typeof(TransRepResources))]
        public string SectionNameAr { get; set; }

        [Display(Name = "RequestDate", ResourceType = typeof(TransRepResources))]
        public string RequestDate { get; set; }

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
