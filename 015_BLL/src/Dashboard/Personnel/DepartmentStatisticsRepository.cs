using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Dashboard;
using Models.Dashboard.Personnel;

namespace BLL.Dashboard.Personnel
{
    /// <summary>The employees behind the department charts of the personnel dashboard (penalties, vacations), read with Dapper. Partial.</summary>
    public partial class DepartmentStatisticsRepository : BaseRepository
    {
        public DepartmentStatisticsRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string Name(string alias) => alias + (LanguageId == Languages.Arabic ? ".Arabic_Name" : ".Name");

        /// <summary>The employees of the departments picked with how many penalties of the kinds picked (all kinds when none) they got.</summary>
        public List<EmployeeDashboardModel> GetDepartmentByPenalties(DashboardModelSearch search)
        {
            var departments = PersonnelCodes.Strings(search.SrcDepartmentCodes);
            var penalties = PersonnelCodes.Ints(search.SrcPenaltyCode);
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeDashboardModel>(
                    "SELECT e.EmployeeCode, e." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name") + " AS EmployeeName, e.DepartmentCode, " + Name("d") +
                    " AS DepartmentName, p.PenaltyCode, " + Name("l") + " AS TypeName, COUNT(*) AS RequestsCount " +
                    "FROM EmployeePenalty p INNER JOIN Employee e ON e.EmployeeCode = p.EmployeeCode LEFT JOIN Department d ON d.DepartmentCode = e.DepartmentCode " +
                    "LEFT JOIN PenaltiesList l ON l.PenaltyCode = p.PenaltyCode " +
                    "WHERE 1 = 1" + (departments.Count > 0 ? " AND e.DepartmentCode IN @departments" : "") + (penalties.Count > 0 ? " AND p.PenaltyCode IN @penalties" : "") +
                    " GROUP BY e.EmployeeCode, e." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name") + ", e.DepartmentCode, " + Name("d") + ", p.PenaltyCode, " + Name("l") +
                    " ORDER BY RequestsCount DESC", new { departments, penalties }).ToList();
            }
        }

        /// <summary>The employees of the departments picked with the days of the vacation types picked (all types when none) they took.</summary>
        public List<EmployeeDashboardModel> GetEmployeesVactions(DashboardModelSearch search)
        {
            var departments = PersonnelCodes.Strings(search.SrcDepartmentCodes);
            var vacations = PersonnelCodes.Ints(search.SrcVacationCode);
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeDashboardModel>(
                    "SELECT e.EmployeeCode, e." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name") + " AS EmployeeName, e.DepartmentCode, " + Name("d") +
                    " AS DepartmentName, t.VacationCode, " + Name("v") + " AS TypeName, SUM(t.Days) AS Days, COUNT(*) AS RequestsCount " +
                    "FROM LeaveTransaction t INNER JOIN Employee e ON e.EmployeeCode = t.EmployeeCode LEFT JOIN Department d ON d.DepartmentCode = e.DepartmentCode " +
                    "LEFT JOIN VacationType v ON v.VacationCode = t.VacationCode " +
                    "WHERE 1 = 1" + (departments.Count > 0 ? " AND e.DepartmentCode IN @departments" : "") + (vacations.Count > 0 ? " AND t.VacationCode IN @vacations" : "") +
                    " GROUP BY e.EmployeeCode, e." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name") + ", e.DepartmentCode, " + Name("d") + ", t.VacationCode, " + Name("v") +
                    " ORDER BY Days DESC", new { departments, vacations }).ToList();
            }
        }
    }
}
