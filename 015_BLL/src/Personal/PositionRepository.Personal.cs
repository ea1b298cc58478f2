using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.Personal;

namespace BLL.Personal
{
    /// <summary>The position lists and the budget check of the personnel position screen (PositionController).</summary>
    public partial class PositionRepository
    {
        /// <summary>The positions of the position groups (Position.PositionsGroupCode).</summary>
        public List<PositionModel> GetAllPositionsByGroupCode(List<int?> positionGroupCodes)
        {
            var codes = (positionGroupCodes ?? new List<int?>()).Where(c => c.HasValue).Select(c => c.Value).ToList();
            return Query("WHERE PositionsGroupCode IN @codes", new { codes }, DropDownTextKinds.None);
        }

        /// <summary>The position groups, with the name in the user's language.</summary>
        public List<PositionsGroupModel> GetPositionsGroupList()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<PositionsGroupModel>("SELECT PositionsGroupCode, Name, Arabic_Name, " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") +
                    " AS DisplayName FROM PositionsGroup ORDER BY PositionsGroupCode").ToList();
            }
        }

        /// <summary>
        /// Whether hiring at the salary would overload the position's budget: no place left of its budgeted number
        /// (Position.BudgetNumber less the active employees in it, given back as availableNumber), or a salary above the
        /// position's maximum.
        /// </summary>
        public bool CheckIsOverloadBudget(string positionCode, double totalSalary, out int availableNumber)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var budget = connection.QueryFirstOrDefault<(int? BudgetNumber, decimal? MaximumSalary, int Employees)>(
                    "SELECT p.BudgetNumber, p.MaximumSalary, (SELECT COUNT(*) FROM Employee e WHERE e.PositionCode = p.PositionCode AND e.Active = 1) AS Employees " +
                    "FROM Position p WHERE p.PositionCode = @positionCode", new { positionCode });
                availableNumber = (budget.BudgetNumber ?? 0) - budget.Employees;
                return availableNumber <= 0 || (budget.MaximumSalary.HasValue && (decimal)totalSalary > budget.MaximumSalary.Value);
            }
        }
    }
}
