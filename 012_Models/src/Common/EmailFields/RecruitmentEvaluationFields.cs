using System.ComponentModel.DataAnnotations;
using Models.Common.Resources;

namespace Models.Common
{
    /// <summary>
    /// The merge fields of the recruitment evaluation e-mail templates (@Model.X in the template body).
    /// </summary>
    public class RecruitmentEvaluationFields
    {
        [Display(Name = "CandidateName", ResourceType = typeof(TransRepResources))]
        public string CandidateName { get; set; }

        [Display(Name = "CandidateNameAr", ResourceType = typeof(TransRepResources))]
        public string CandidateNameAr { get; set; }
    }
}
