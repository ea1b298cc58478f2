namespace BLL.Recruitment.Services
{
    /// <summary>The recruitment jobs with their candidates.</summary>
    public partial interface IRecruitJobService
    {
        int OperationResult { get; }

        void DeleteAllRecruitJobs();
    }
}
