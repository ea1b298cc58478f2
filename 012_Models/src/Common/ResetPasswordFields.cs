using System.ComponentModel.DataAnnotations;
using Models.Common.Resources;

namespace Models.Common
{
    /// <summary>
    /// The fields the candidate's new-password e-mail template may show (@Model.CandidateName, ...).
    /// </summary>
    public class ResetPasswordFields
    {
        [Display(Name = "CandidateName", ResourceType = typeof(TransRepResources))]
        public string CandidateName { get; set; }

        [Display(Name = "CandidateNameAr", ResourceType = typeof(TransRepResources))]
        public string CandidateNameAr { get; set; }

        [Display(Name = "Password", ResourceType = typeof(TransRepResources))]
        public string Password { get; set; }
    }
}
