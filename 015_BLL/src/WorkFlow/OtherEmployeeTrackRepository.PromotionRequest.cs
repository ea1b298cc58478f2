using System.Data.SqlClient;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class OtherEmployeeTrackRepository
    {
        /// <summary>The request type's track for requests over the budget (WF_Track.IsOverloadBudget); an empty track when it has none.</summary>
        public EmployeeTrackModel GetEmployeeTrackOverLoadBudget(int employeeCode, int requestTypeId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<EmployeeTrackModel>(
                    "SELECT TOP 1 @employeeCode AS EmployeeCode, t.RequestTypeId, t.TrackId, " + (LanguageId == Languages.Arabic ? "t.TrackName" : "t.TrackNameEn") +
                    " AS TrackName, CAST(1 AS BIT) AS IsOverloadBudget FROM WF_Track t WHERE t.RequestTypeId = @requestTypeId AND t.IsOverloadBudget = 1 ORDER BY t.TrackId",
                    new { employeeCode, requestTypeId }) ?? new EmployeeTrackModel { EmployeeCode = employeeCode, RequestTypeId = requestTypeId };
            }
        }
    }
}
