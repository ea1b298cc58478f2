using System.ComponentModel.DataAnnotations;
using Models.Common.Resources;

namespace Models.AdminComm
{
    /// <summary>
    /// The merge fields of the decision e-mail templates (@Model.X in the template body).
    /// </summary>
    public class DecisionFields
    {
        [Display(Name = "DecisionEncode", ResourceType = typeof(TransRepResources))]
        public string DecisionEncode { get; set; }

        [Display(Name = "DecisionType", ResourceType = typeof(TransRepResources))]
        public string DecisionType { get; set; }

        [Display(Name = "DecisionDate", ResourceType = typeof(TransRepResources))]
        public string DecisionDate { get; set; }

        [Display(Name = "Subject", ResourceType = typeof(TransRepResources))]
        public string Subject { get; set; }
    }
}
