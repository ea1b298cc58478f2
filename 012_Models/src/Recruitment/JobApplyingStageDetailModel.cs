using System;
using System.Collections.Generic;

namespace Models.Recruitment
{
    public partial class JobApplyingStageDetailModel
    {
        public int? JobApplyingStageDetailCode { get; set; }
        public int JobApplyingStageCode { get; set; }
        public int? ForeignerUserCode { get; set; }
        public int? PersonalInterviewStageCode { get; set; }
        public string PersonalInterviewStageName { get; set; }
        public string CandidateName { get; set; }
        public string JobPositionName { get; set; }
        public DateTime? InvitationDate { get; set; }
        public CommonStatus? AttendInterview { get; set; }
        public CommonStatus? HasAnotherInterview { get; set; }
        public int ResultStatus { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        public string NotificationUrl { get; set; }
        public bool SentEmailInterviewResult { get; set; }
        public List<JobApplyingStageFilesModel> Rec_JobApplyingStageFiles { get; set; } = new List<JobApplyingStageFilesModel>();
        public List<JobApplyingStageEvaluationModel> JobApplyingStageEvaluationLst { get; set; } = new List<JobApplyingStageEvaluationModel>();
    }
}
