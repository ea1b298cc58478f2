namespace Models.Recruitment
{
    /// <summary>The filter of the online job search (JobSearch screen): the job's category, role, type and work site; SrchOnlineStatus the jobs published online.</summary>
    public class RecruitOnlineJobSearch
    {
        public bool? SrchOnlineStatus { get; set; }
        public int? SrchJobCategoryCode { get; set; }
        public int? SrchJobRoleCode { get; set; }
        public int? SrchJobTypeCode { get; set; }
        public int? SrchWorkSiteCode { get; set; }
    }
}
