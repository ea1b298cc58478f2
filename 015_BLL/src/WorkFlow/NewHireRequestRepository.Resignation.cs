using System.Data.SqlClient;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class NewHireRequestRepository
    {
        /// <summary>The printed new-hire request: the request with its employee-to-be, unit and track names.</summary>
        public ReportNewHireRequestModel GetNewHireReportDetails(int newHireRequestCode)
        {
            bool arabic = LanguageId == Languages.Arabic;
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<ReportNewHireRequestModel>(
                    "SELECT r.NewHireRequestCode, r.EmployeeCode, " + (arabic ? "r.Arabic_Name" : "r.Name") + " AS EmployeeName, " +
                    "r.LocationCode, " + (arabic ? "l.Arabic_Name" : "l.Name") + " AS LocationName, " +
                    (arabic ? "t.TrackName" : "t.TrackNameEn") + " AS TrackName, r.EmployeeImage, r.Closed, r.CreationDate, r.CreationDateHijri " +
                    "FROM WF_NewHireRequest r LEFT JOIN WF_Track t ON t.TrackId = r.TrackCode LEFT JOIN Location l ON l.LocationCode = r.LocationCode " +
                    "WHERE r.NewHireRequestCode = @newHireRequestCode",
                    new { newHireRequestCode }) ?? new ReportNewHireRequestModel { NewHireRequestCode = newHireRequestCode };
            }
        }
    }
}
