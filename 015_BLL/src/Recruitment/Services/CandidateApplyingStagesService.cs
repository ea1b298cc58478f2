namespace BLL.Recruitment.Services
{
    /// <summary>The stages a candidate goes through for a job applied for (PARTIAL: the screens that read them add their members).</summary>
    public partial interface ICandidateApplyingStagesService
    {
    }

    public partial class CandidateApplyingStagesService : ICandidateApplyingStagesService
    {
    }
}
