using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class OverTimeSymphonyRequestRepository
    {
        public OverTimeSymphonyRequestModel GetById(long overTimeRequestId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<OverTimeSymphonyRequestModel>("SELECT * FROM WF_OverTimeSymphonyRequest WHERE OverTimeRequestId = @overTimeRequestId", new { overTimeRequestId });
            }
        }

        /// <summary>A group request as it was filed: the header of the request asked for, and one row per request of its unit.</summary>
        public OverTimeRequestAddingModel GetOverTimeRequestEmployees(int overTimeRequestId, int unitNumber)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var model = connection.QueryFirstOrDefault<OverTimeRequestAddingModel>("SELECT * FROM WF_OverTimeSymphonyRequest WHERE OverTimeRequestId = @overTimeRequestId", new { overTimeRequestId })
                            ?? new OverTimeRequestAddingModel();
                model.OvertimeRequestEmployees = connection.Query<OverTimeSymphonyRequestEmployeeModel>(
                    "SELECT SectionCode, PositionCode, RequestTypeCode, CAST(EmployeeId AS nvarchar(20)) AS EmployeeCodeStr, CAST(GenderCode AS nvarchar(10)) AS GenderCode, RequestDate, " +
                    "TimeFrom, TimeTo, IsNextDay, Cost, HoursCount, HoursCountAfterFactor, MinutesCount, MinutesCountAfterFactor, OvertimeTypeCode " +
                    "FROM WF_OverTimeSymphonyRequest WHERE UnitNumber = @unitNumber ORDER BY OverTimeRequestId",
                    new { unitNumber }).ToList();
                return model;
            }
        }

        /// <summary>The cost of all the requests of a group request (its unit).</summary>
        public double? GetTotalCost(int unitNumber)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<double?>("SELECT SUM(Cost) FROM WF_OverTimeSymphonyRequest WHERE UnitNumber = @unitNumber", new { unitNumber });
            }
        }
    }
}
