using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class CombinedVacationsRequestRepository
    {
        /// <summary>The combined vacation request of the unit: its first row, with each row of the unit as a detail and whether its track is ordered.</summary>
        public CombinedVacationsRequestModel GetDetailsById(long unitNumber)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                var request = connection.QueryFirstOrDefault<CombinedVacationsRequestModel>("SELECT r.CombinedVacationsRequestId AS VacationRequestId, r.UnitNumber, r.EmployeeId, " +
                    "r.FromDate, ISNULL(r.AddBy, 0) AS AddBy, r.AddDate, r.DisclaimerTrackCode, r.DisclaimerDepartmentApproval, ISNULL(t.IsOrdered, 0) AS TrackIsOrdered, " +
                    "ISNULL(r.MainType, 0) AS MainType, ISNULL(r.TrackCode, 0) AS TrackCode, CASE WHEN EXISTS (SELECT 1 FROM WF_CombinedVacationsRequestSignature s JOIN WF_CombinedVacationsRequest x " +
                    "ON x.CombinedVacationsRequestId = s.CombinedVacationsRequestId WHERE x.UnitNumber = r.UnitNumber AND ISNULL(s.Approved, 0) <> 0) THEN 1 ELSE 0 END AS HaveAnyApproval " +
                    "FROM WF_CombinedVacationsRequest r LEFT JOIN WF_Track t ON t.TrackId = r.TrackCode WHERE r.UnitNumber = @unitNumber ORDER BY r.FromDate", new { unitNumber });
                if (request != null)
                    request.CombinedVacationsRequestDetails = connection.Query<CombinedVacationsRequestDetailModel>(
                        "SELECT CAST(ISNULL(DaysCount, 0) AS int) AS DaysCount, CombinedVacationsRequestId AS VacationRequestId, VacationTypeId, FromDate, ToDate FROM WF_CombinedVacationsRequest WHERE UnitNumber = @unitNumber", new { unitNumber }).ToList();
                return request;
            }
        }

        public CombinedVacationsRequestModel GetByIdForLog(long unitNumber) => GetDetailsById(unitNumber);
    }
}
