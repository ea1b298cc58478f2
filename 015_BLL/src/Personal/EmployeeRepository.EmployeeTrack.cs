using System.Collections.Generic;
using System.Data.SqlClient;
using Dapper;
using Models.Personal;

namespace BLL.Personal
{
    /// <summary>The employee reads of the workflow's employee track screens.</summary>
    public partial class EmployeeRepository
    {
        /// <summary>The name of a cost center (table CostCenter), in the user's language; null when there is none.</summary>
        public string GetEmployeeCostCenterName(string costCenterCode)
        {
            if (string.IsNullOrEmpty(costCenterCode))
                return null;
            using (var connection = new SqlConnection(ConnectionString))
                return connection.ExecuteScalar<string>(
                    "SELECT " + (LanguageId == Models.Base.Languages.Arabic ? "Arabic_Name" : "Name") + " FROM CostCenter WHERE CAST(CostCenterCode AS nvarchar(20)) = @costCenterCode",
                    new { costCenterCode });
        }

        /// <summary>The active employees of the division, department and section the search gives, within the user's scope.</summary>
        public List<EmployeeModel> GetEmployeesByHierarchy(EmployeeSearch search)
        {
            return GetEmployees(search, null);
        }
    }
}
