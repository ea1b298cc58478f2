namespace BLL.Recruitment.Services
{
    /// <summary>The candidates of the recruitment jobs. PARTIAL: each screen that reads them adds its members in its own part.</summary>
    public partial interface IRecruitJobCandidatesService
    {
    }

    public partial class RecruitJobCandidatesService : IRecruitJobCandidatesService
    {
    }
}
