using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class InterviewDetailslModel
    {
        public string CandidateName { get; set; }
        public List<JobApplyingStageDetailModel> JobApplyingStageDetails { get; set; }
        public List<JobApplyingStageFilesModel> JobApplyingStageFiles { get; set; }
        public string JobName { get; set; }
    }
}
