using System.Data.SqlClient;
using Dapper;
using Models.Common;

namespace BLL.Common
{
    public partial class LookupRepository
    {
        /// <summary>One cost center by its code; an empty one when there is none.</summary>
        public ChartOfCostCenterModel GetChartOfCostCentersByID(string costCenterCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<ChartOfCostCenterModel>(
                    "SELECT CAST(CostCenterCode AS nvarchar(20)) AS CostCenterCode, Name, Arabic_Name FROM CostCenter WHERE CostCenterCode = @costCenterCode",
                    new { costCenterCode }) ?? new ChartOfCostCenterModel();
            }
        }
    }
}
