using System;

namespace Models.Recruitment
{
    /// <summary>What the online job search and the job's details page read of a job (JobSearchController).</summary>
    public partial class RecruitJobModel
    {
        public string DisplayName { get; set; }
        public bool? IsOnline { get; set; }
        public DateTime? LastApplayDate { get; set; }
        public int? JobCategoryCode { get; set; }
        public int? JobRoleCode { get; set; }
        public int? WorkSiteCode { get; set; }
        public string JobCategoryName { get; set; }
        public string JobRoleName { get; set; }
        public string JobTypeName { get; set; }
        public string WorkSiteName { get; set; }
        public string JobDescription { get; set; }
    }

    public partial class ApplyForJobModel
    {
        public int? ApplyForJobCode { get; set; }
        public int RecruitJobCode { get; set; }
        public int ForeignerUserCode { get; set; }
        public bool IsSubmitted { get; set; }
        public DateTime? SubmissionDate { get; set; }
        public string SubmissionDateHijri { get; set; }
        public bool? HaveQuestion { get; set; }
        public int? killerQuestion { get; set; }
    }

    /// <summary>A job's field shown online (table RecruitJobOnlineColumn).</summary>
    public partial class RecruitJobOnlineColumnModel
    {
        public int? RecruitJobOnlineColumnCode { get; set; }
        public int? RecruitJobCode { get; set; }
        public string ColumnName { get; set; }
        public bool? IsDisplayOnline { get; set; }
    }

    /// <summary>The sections of a candidate's profile an application may require (JobSearchController's urlRedirectType 2-7).</summary>
    public enum RecruitInformationTypes
    {
        Contact = 1,
        Experience = 2,
        Qualifications = 3,
        Skills = 4,
        Training = 5,
        Certificates = 6
    }
}
