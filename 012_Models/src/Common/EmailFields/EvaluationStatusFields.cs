using System.ComponentModel.DataAnnotations;
using Models.Common.Resources;

namespace Models.Common
{
    /// <summary>
    /// The merge fields of the evaluation status e-mail templates (@Model.X in the template body).
    /// </summary>
    public class EvaluationStatusFields
    {
        [Display(Name = "CandidateName", ResourceType = typeof(TransRepResources))]
        public string CandidateName { get; set; }

        [Display(Name = "CandidateNameAr", ResourceType = typeof(TransRepResources))]
        public string CandidateNameAr { get; set; }

        [Display(Name = "RecruitmentJobNameAr", ResourceType = typeof(TransRepResources))]
        public string RecruitmentJobNameAr { get; set; }

        [Display(Name = "RecruitmentJobNameEn", ResourceType = typeof(TransRepResources))]
        public string RecruitmentJobNameEn { get; set; }

        [Display(Name = "DateApply", ResourceType = typeof(TransRepResources))]
        public string DateApply { get; set; }
    }
}
