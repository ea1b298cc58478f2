using System;
using System.ComponentModel.DataAnnotations;
using Models.Recruitment.Resources;

namespace Models.Recruitment
{
    /// <summary>
    /// The merge fields of the interview invitation e-mail templates (@Model.X in the template body).
    /// </summary>
    public class jobApplyStepsFields
    {
        [Display(Name = "CandidateName", ResourceType = typeof(JobApplyStepsRes))]
        public string CandidateName { get; set; }

        [Display(Name = "JobPositionName", ResourceType = typeof(JobApplyStepsRes))]
        public string JobPositionName { get; set; }

        [Display(Name = "PersonalInterviewStageName", ResourceType = typeof(JobApplyStepsRes))]
        public string PersonalInterviewStageName { get; set; }

        [Display(Name = "InvitationDate", ResourceType = typeof(JobApplyStepsRes))]
        public string InvitationDate { get; set; }
    }
}
