using System.ComponentModel.DataAnnotations;
using Models.Common.Resources;

namespace Models.AdminComm
{
    /// <summary>
    /// The merge fields of the emp delegation e-mail templates (@Model.X in the template body).
    /// </summary>
    public class EmpDelegationFields
    {
        [Display(Name = "EmployeeName", ResourceType = typeof(TransRepResources))]
        public string EmployeeName { get; set; }

        [Display(Name = "DelegationName", ResourceType = typeof(TransRepResources))]
        public string DelegationName { get; set; }

        [Display(Name = "FromDate", ResourceType = typeof(TransRepResources))]
        public string FromDate { get; set; }

        [Display(Name = "ToDate", ResourceType = typeof(TransRepResources))]
        public string ToDate { get; set; }
    }
}
