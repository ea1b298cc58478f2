using BLL.Base;
using ERPWeb.Helper;

namespace BLL.Appraisal.AppServices
{
    /// <summary>Removes the appraisal module's data from the signed-in user's branch database.</summary>
    public class DeleteAppraisalDomainService
    {
        /// <summary>Deletes every evaluation with its items and elements; the rows deleted.</summary>
        public int DeleteAllAppraisal()
        {
            return TableCleaner.DeleteAll(AppBranchProperties.BranchAppConnection,
                new[] { "EmployeeEvaluationItem", "EvaluationEmployeeElement", "ApprovalEvaluationElementsEmployee", "EmployeeEvaluation" });
        }
    }
}
