using System.ComponentModel.DataAnnotations;
using Models.Common.Resources;

namespace Models.Common
{
    /// <summary>
    /// The merge fields of the change section depart request e-mail templates (@Model.X in the template body).
    /// </summary>
    public class ChangeSectionDepartRequestFields
    {
        [Display(Name = "OldDivisionAr", ResourceType = typeof(TransRepResources))]
        public string OldDivisionAr { get; set; }

        [Display(Name = "OldDivisionEn", ResourceType = typeof(TransRepResources))]
        public string OldDivisionEn { get; set; }

        [Display(Name = "NewDivisionAr", ResourceType = typeof(TransRepResources))]
        public string NewDivisionAr { get; set; }

        [Display(Name = "NewDivisionEn", ResourceType = typeof(TransRepResources))]
        public string NewDivisionEn { get; set; }

        [Display(Name = "OldDepartmentAr", ResourceType = typeof(TransRepResources))]
        public string OldDepartmentAr { get; set; }

        [Display(Name = "OldDepartmentEn", ResourceType = typeof(TransRepResources))]
        public string OldDepartmentEn { get; set; }

        [Display(Name = "NewDepartmentAr", ResourceType = typeof(TransRepResources))]
        public string NewDepartmentAr { get; set; }

        [Display(Name = "NewDepartmentEn", ResourceType = typeof(TransRepResources))]
        public string NewDepartmentEn { get; set; }

        [Display(Name = "SectionNameLabelAr", ResourceType = typeof(TransRepResources))]
        public string SectionNameAr { get; set; }

        [Display(Name = "SectionNameEn", ResourceType = typeof(TransRepResources))]
        public string SectionNameEn { get; set; }

        [Display(Name = "RequestDate", ResourceType = typeof(TransRepResources))]
        public string RequestDate { get; set; }

        [Display(Name = "SignatoryName", ResourceType = typeof(TransRepResources))]
        public string SignatoryName { get; set; }

        [Display(Name = "SignatoryNameAr", ResourceType = typeof(TransRepResources))]
        public string SignatoryNameAr { get; set; }

        [Display(Name = "ReceiverUserNameEn", ResourceType = typeof(TransRepResources))]
        public string ReceiverUserNameEn { get; set; }

        [Display(Name = "ReceiverUserNameAr", ResourceType = typeof(TransRepResources))]
        public string ReceiverUserNameAr { get; set; }
    }
}
