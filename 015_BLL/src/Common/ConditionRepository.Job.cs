using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.BasicData;

namespace BLL.Common
{
    /// <summary>The conditions a position asks of its candidates (table PositionCondition: PositionConditionCode, PositionCode, ConditionCode).</summary>
    public partial class ConditionRepository
    {
        /// <summary>Every condition, with IsSelected for those the position asks.</summary>
        public List<PositionConditionModel> GetPositionConditionToJob(string positionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<PositionConditionModel>("SELECT pc.PositionConditionCode, @positionCode AS PositionCode, c.ConditionCode, c.ConditioncategoryCode, " +
                    (LanguageId == Languages.Arabic ? "c.Arabic_Name" : "c.Name") + " AS ConditionName, " + (LanguageId == Languages.Arabic ? "n.Arabic_Name" : "n.Name") +
                    " AS ConditionCategoryName, CAST(CASE WHEN pc.PositionConditionCode IS NULL THEN 0 ELSE 1 END AS bit) AS IsSelected FROM Condition c " +
                    "LEFT JOIN ConditionCategory n ON n.ConditioncategoryCode = c.ConditioncategoryCode " +
                    "LEFT JOIN PositionCondition pc ON pc.ConditionCode = c.ConditionCode AND pc.PositionCode = @positionCode ORDER BY c.ConditioncategoryCode, c.ConditionCode",
                    new { positionCode }).ToList();
        }

        /// <summary>The condition categories of the conditions the position asks.</summary>
        public List<int> GetConditionCategoryForPosition(string positionCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
                return connection.Query<int>("SELECT DISTINCT c.ConditioncategoryCode FROM PositionCondition pc INNER JOIN Condition c ON c.ConditionCode = pc.ConditionCode " +
                    "WHERE pc.PositionCode = @positionCode AND c.ConditioncategoryCode IS NOT NULL", new { positionCode }).ToList();
        }

        /// <summary>
        /// Makes the selected items the position's conditions (each position of the list on its own): adds the new ones and removes the unselected.
        /// True when a condition the position had was removed (its related data goes with it). OperationResult is the rows changed,
        /// or OperationResult.Failed when nothing could be saved.
        /// </summary>
        public bool SavePositionCondition(List<PositionConditionModel> lstPositionCondition)
        {
            bool removed = false;
            OperationResult = 0;
            try
            {
                using (var connection = new SqlConnection(ConnectionString))
                {
                    connection.Open();
                    using (var transaction = connection.BeginTransaction())
                    {
                        foreach (var item in lstPositionCondition ?? new List<PositionConditionModel>())
                        {
                            if (item.IsSelected)
                                OperationResult += connection.Execute("IF NOT EXISTS (SELECT 1 FROM PositionCondition WHERE PositionCode = @PositionCode AND ConditionCode = @ConditionCode) " +
                                    "INSERT INTO PositionCondition (PositionCode, ConditionCode) VALUES (@PositionCode, @ConditionCode)", item, transaction);
                            else
                            {
                                int deleted = connection.Execute("DELETE FROM PositionCondition WHERE PositionCode = @PositionCode AND ConditionCode = @ConditionCode", item, transaction);
                                removed |= deleted > 0;
                                OperationResult += deleted;
                            }
                        }
                        transaction.Commit();
                    }
                }
            }
            catch (SqlException)
            {
                OperationResult = (int)BLL.Common.OperationResult.Failed;
                return false;
            }
            return removed;
        }
    }
}
