using BLL.Base;
using ERPWeb.Helper;

namespace BLL.Recruitment.Services
{
    /// <summary>The recruitment jobs of the signed-in user's branch database.</summary>
    public partial class RecruitJobService : IRecruitJobService
    {
        public int OperationResult { get; private set; }

        /// <summary>Deletes every job with its questions, candidates and their answers; OperationResult is the rows deleted.</summary>
        public void DeleteAllRecruitJobs()
        {
            OperationResult = TableCleaner.DeleteAll(AppBranchProperties.BranchAppConnection,
                new[] { "RecruitJobQuestionAnswer", "RecruitJobCandidates", "RecruitJobQuestion", "RecruitJob" });
        }
    }
}
