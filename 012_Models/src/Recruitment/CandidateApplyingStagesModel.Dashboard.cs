namespace Models.Recruitment
{
    /// <summary>A candidate's interview stage as the recruitment dashboard lists it (table JobApplyingStageDetail).</summary>
    public partial class CandidateApplyingStagesModel
    {
        public int JobApplyingStageDetailCode { get; set; }
        public int ForeignerUserCode { get; set; }
        public int RecruitJobCode { get; set; }
        public int PersonalInterviewStageCode { get; set; }
        public string CandidateName { get; set; }
        public string RecruitJobName { get; set; }
        public string PersonalInterviewStageName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public int? ResultStatus { get; set; }
    }
}
