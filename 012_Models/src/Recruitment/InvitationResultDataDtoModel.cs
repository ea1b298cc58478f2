using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class InvitationResultDataDtoModel
    {
        public string CandidateName { get; set; }
        public JobApplyingStageDetailModel JobApplyingStageDetailDto { get; set; }
        public List<JobApplyingStageEvaluationModel> JobApplyingStageEvaluationLst { get; set; }
        public List<JobApplyingStageFilesModel> JobApplyingStageFilesList { get; set; }
        public string JobName { get; set; }
        public string PersonalInterviewStageName { get; set; }
    }
}
