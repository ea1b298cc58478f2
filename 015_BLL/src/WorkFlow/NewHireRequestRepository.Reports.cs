using System.Data.SqlClient;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class NewHireRequestRepository
    {
        /// <summary>The photo part of the new-hire request report: the request's image file name, location and state.</summary>
        public ReportNewHireRequestModel GetNewHireImageReport(int newHireRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<ReportNewHireRequestModel>(
                    "SELECT NewHireRequestCode, EmployeeImage, LocationCode, Closed FROM WF_NewHireRequest WHERE NewHireRequestCode = @newHireRequestCode",
                    new { newHireRequestCode }) ?? new ReportNewHireRequestModel { NewHireRequestCode = newHireRequestCode };
            }
        }
    }
}
