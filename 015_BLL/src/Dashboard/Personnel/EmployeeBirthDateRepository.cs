using System;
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
    /// <summary>The employees whose birthday is this month, for the personnel dashboard, read with Dapper. Partial.</summary>
    public partial class EmployeeBirthDateRepository : BaseRepository
    {
        public EmployeeBirthDateRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>The active employees of the sections searched, among the user's employees, born in the current month, by day.</summary>
        public List<EmployeeDashboardModel> GetBirthDatesEmployees(DashboardModelSearch search)
        {
            var sections = PersonnelCodes.Strings(search.SectionCodes);
            var employees = PersonnelCodes.Ints(search.EmployeeCodes).Union(PersonnelCodes.Ints(search.EmployeeCodesFullOption)).ToList();
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<EmployeeDashboardModel>(
                    "SELECT e.EmployeeCode, e." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name") + " AS EmployeeName, e.SectionCode, " +
                    (LanguageId == Languages.Arabic ? "s.Arabic_Name" : "s.Name") + " AS SectionName, e.BirthDate " +
                    "FROM Employee e LEFT JOIN Section s ON s.SectionCode = e.SectionCode " +
                    "WHERE e.Active = 1 AND e.SectionCode IN @sections AND e.EmployeeCode IN @employees AND MONTH(e.BirthDate) = @month " +
                    "ORDER BY DAY(e.BirthDate)", new { sections, employees, month = DateTime.Today.Month }).ToList();
            }
        }
    }
}
