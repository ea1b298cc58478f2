using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class CombinedVacationsRequestRepository
    {
        /// <summary>The printed vacation request: one row for each vacation of the request's unit (a combined request
        /// holds several), with the employee, vacation type and track names.</summary>
        public List<VacationRequestReportModel> GetVacationRequestReportDetails(long vacationRequestId)
        {
            bool arabic = LanguageId == Languages.Arabic;
            using (var connection = new SqlConnection(ConnectionString))
            {
                var rows = connection.Query<VacationRequestReportModel>(
                    "SELECT r.CombinedVacationsRequestId, r.UnitNumber, r.EmployeeId, " + (arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, e.LocationCode, " +
                    "r.VacationTypeId, " + (arabic ? "v.Arabic_Name" : "v.Name") + " AS VacationTypeName, r.FromDate, r.FromDateHijri, r.ToDate, r.ToDateHijri, r.DaysCount, " +
                    (arabic ? "t.TrackName" : "t.TrackNameEn") + " AS TrackName, r.AddDate, r.Closed, r.Canceled " +
                    "FROM WF_CombinedVacationsRequest r LEFT JOIN Employee e ON e.EmployeeCode = r.EmployeeId " +
                    "LEFT JOIN VacationType v ON v.VacationCode = r.VacationTypeId LEFT JOIN WF_Track t ON t.TrackId = r.TrackCode " +
                    "WHERE r.UnitNumber = (SELECT UnitNumber FROM WF_CombinedVacationsRequest WHERE CombinedVacationsRequestId = @vacationRequestId) " +
                    "ORDER BY r.FromDate", new { vacationRequestId }).ToList();
                if (rows.Count == 0)
                    rows.Add(new VacationRequestReportModel { CombinedVacationsRequestId = vacationRequestId });
                return rows;
            }
        }
    }
}
