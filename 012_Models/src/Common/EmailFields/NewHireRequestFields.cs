using System.ComponentModel.DataAnnotations;
using Models.Common.Resources;

namespace Models.Common
{
    /// <summary>
    /// The merge fields of the new hire request e-mail templates (@Model.X in the template body).
    /// </summary>
    public class NewHireRequestFields
    {
        [Display(Name = "EmployeeCode", ResourceType = typeof(TransRepResources))]
        public string EmployeeCode { get; set; }

        [Display(Name = "Name", ResourceType = typeof(TransRepResources))]
        public string Name { get; set; }

        [Display(Name = "Arabic_Name", ResourceType = typeof(TransRepResources))]
        public string Arabic_Name { get; set; }

        [Display(Name = "SignatoryName", ResourceType = typeof(TransRepResources))]
        public string SignatoryName { get; set; }

        [Display(Name = "SignatoryNameAr", ResourceType = typeof(TransRepResources))]
        public string SignatoryNameAr { get; set; }

        [Display(Name = "ReceiverUserNameEn", ResourceType = typeof(TransRepResources))]
        public string ReceiverUserNameEn { get; set; }

        [Display(Name = "ReceiverUserNameAr", ResourceType = typeof(TransRepResources))]
        public string ReceiverUserNameAr { get; set; }

        [Display(Name = "SignatureLink", ResourceType = typeof(TransRepResources))]
        public string SignatureLink { get; set; }
    }
}
