using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Common;

namespace BLL.Common
{
    public partial class LookupRepository
    {
        /// <summary>All cost centers (table CostCenter), by code.</summary>
        public List<ChartOfCostCenterModel> GetChartOfCostCenters()
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<ChartOfCostCenterModel>(
                    "SELECT CAST(CostCenterCode AS nvarchar(20)) AS CostCenterCode, IntCostCenterCode, IntMyFather, Name, Arabic_Name FROM CostCenter ORDER BY CostCenterCode").ToList();
            }
        }
    }
}
