using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Dashboard.Budget;

namespace BLL.Dashboard.Budget
{
    /// <summary>
    /// The budget reports read straight from the branch database (Dapper). Tables as the budget screens name them:
    /// BudgetItem (items of a budget head), BudgetEmployeeDetail (planned amount of an item per month) and
    /// BudgetActualCost (actual cost of an item per month, by cost type and entry type). Partial.
    /// </summary>
    public partial class BudgetReportRepository : BaseRepository
    {
        public BudgetReportRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>
        /// Each item of the budget head by month of the year: planned amount, actual amount of the compared cost types
        /// (comma-separated BudgetActualCostTypeCode list) and, when given, of one entry type (the budget source) only.
        /// </summary>
        public List<BudgetCompareByItemReportModel> GetBudgetCompareByItem(int budgetHeadCode, int year, string compareSalaryType, int? budgetSourceCode)
        {
            List<int> costTypes = (compareSalaryType ?? string.Empty).Split(',')
                .Select(s => int.TryParse(s.Trim(), out int code) ? code : (int?)null)
                .Where(c => c.HasValue).Select(c => c.Value).ToList();
            string name = LanguageId == Languages.Arabic ? "Arabic_Name" : "Name";
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<BudgetCompareByItemReportModel>(
                    "SELECT i.BudgetItemCode, i." + name + " AS BudgetItemName, @year AS [Year], m.[Month], " +
                    "ISNULL(b.Amount, 0) AS BudgetAmount, ISNULL(a.Amount, 0) AS ActualAmount, ISNULL(b.Amount, 0) - ISNULL(a.Amount, 0) AS DifferenceAmount " +
                    "FROM BudgetItem i CROSS JOIN (VALUES (1),(2),(3),(4),(5),(6),(7),(8),(9),(10),(11),(12)) m([Month]) " +
                    "OUTER APPLY (SELECT SUM(d.Amount) AS Amount FROM BudgetEmployeeDetail d " +
                    "  WHERE d.BudgetItemCode = i.BudgetItemCode AND d.[Year] = @year AND d.[Month] = m.[Month]) b " +
                    "OUTER APPLY (SELECT SUM(c.Amount) AS Amount FROM BudgetActualCost c " +
                    "  WHERE c.BudgetHeadCode = @budgetHeadCode AND c.BudgetItemCode = i.BudgetItemCode AND c.CostYear = @year AND c.CostMonth = m.[Month] " +
                    "  AND (@anyCostType = 1 OR c.BudgetActualCostTypeCode IN @costTypes) " +
                    "  AND (@budgetSourceCode IS NULL OR c.CostEntryTypeCode = @budgetSourceCode)) a " +
                    "WHERE i.BudgetHeadCode = @budgetHeadCode ORDER BY i.BudgetItemCode, m.[Month]",
                    new
                    {
                        budgetHeadCode,
                        year,
                        budgetSourceCode,
                        anyCostType = costTypes.Count == 0 ? 1 : 0,
                        costTypes = costTypes.Count == 0 ? new List<int> { 0 } : costTypes
                    }).ToList();
            }
        }
    }
}
