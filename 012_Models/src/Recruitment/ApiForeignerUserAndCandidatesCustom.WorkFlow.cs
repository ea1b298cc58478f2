namespace Models.Recruitment
{
    /// <summary>The candidate with the recruitment portal user, as the hire-candidate signature screen reads them.</summary>
    public partial class ApiForeignerUserAndCandidatesCustom
    {
        public Common.ForeignerUserModel ForeignerUserNavigation { get; set; }
        public RecruitEmployeeModel RecruitEmployeeNavigation { get; set; }
    }
}
