using System;

namespace Models.Recruitment
{
    /// <summary>A candidate of a recruitment job as the recruitment dashboard lists it (one application, table ApplyForJob).</summary>
    public partial class RecruitJobCandidatesModel
    {
        public int ApplyForJobCode { get; set; }
        public int ForeignerUserCode { get; set; }
        public int RecruitJobCode { get; set; }
        public string CandidateName { get; set; }
        public string RecruitJobName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public DateTime? SubmissionDate { get; set; }
        public int? EvaluationStatus { get; set; }
        public bool? HaveOffers { get; set; }
        public bool? IsHired { get; set; }
    }
}
