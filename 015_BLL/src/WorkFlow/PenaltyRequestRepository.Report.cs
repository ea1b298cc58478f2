using System.Data.SqlClient;
using Dapper;
using Models.Base;
using Models.WorkFlow;

namespace BLL.WorkFlow
{
    public partial class PenaltyRequestRepository
    {
        /// <summary>The penalty request as its printed report shows it (the department comes as its code: see GetDepartmentName).</summary>
        public PenaltyRequestReportModel GetReportDetails(int penaltyRequestCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<PenaltyRequestReportModel>(
                    "SELECT p.PenaltyRequestCode, p.EmployeeCode, " + (LanguageId == Languages.Arabic ? "e.Arabic_Name" : "e.English_Name") + " AS EmployeeName, " +
                    "e.DepartmentCode AS EmployeeDepartment, e.LocationCode, p.PenaltyDate, p.PenaltyDateHijri, p.DiscountByDay, p.DiscountByValue, p.Closed " +
                    "FROM WF_PenaltyRequest p INNER JOIN Employee e ON e.EmployeeCode = p.EmployeeCode WHERE p.PenaltyRequestCode = @penaltyRequestCode",
                    new { penaltyRequestCode }) ?? new PenaltyRequestReportModel { PenaltyRequestCode = penaltyRequestCode };
            }
        }

        /// <summary>The department's name in the repository's language.</summary>
        public string GetDepartmentName(string departmentCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<string>(
                    "SELECT " + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name") + " FROM Department WHERE DepartmentCode = @departmentCode",
                    new { departmentCode });
            }
        }
    }
}
