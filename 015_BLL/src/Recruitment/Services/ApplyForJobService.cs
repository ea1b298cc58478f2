namespace BLL.Recruitment.Services
{
    /// <summary>A candidate's applications for jobs (PARTIAL: the screens that read them add their members).</summary>
    public partial interface IApplyForJobService
    {
    }

    public partial class ApplyForJobService : IApplyForJobService
    {
    }
}
