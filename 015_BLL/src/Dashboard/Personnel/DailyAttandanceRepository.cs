using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Dashboard.Personnel;

namespace BLL.Dashboard.Personnel
{
    /// <summary>Who attended on a day (TimeCheckInOutPureData), for the personnel dashboard, read with Dapper. Partial.</summary>
    public partial class DailyAttandanceRepository : BaseRepository
    {
        public DailyAttandanceRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>
        /// The active employees of the sections searched (among the user's employees) with their first registration of the
        /// day, and whether they attended; only those who did (status 1) or did not (status 2) when the search says so.
        /// </summary>
        public List<EmployeeDashboardModel> GetDailyAttandanceEmployees(DailyAttandanceSearch search)
        {
            var sections = PersonnelCodes.Strings(search.SectionCodes);
            var employees = PersonnelCodes.Ints(search.EmployeeCodes).Union(PersonnelCodes.Ints(search.EmployeeCodesFullOption)).ToList();
            DateTime day = (search.AttandanceDate ?? DateTime.Today).Date;
            using (var connection = new SqlConnection(ConnectionString))
            {
                var list = connection.Query<EmployeeDashboardModel>(
                    "SELECT e.EmployeeCode, e." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "English_Name") + " AS EmployeeName, e.SectionCode, " +
                    (LanguageId == Languages.Arabic ? "s.Arabic_Name" : "s.Name") + " AS SectionName, " +
                    "(SELECT MIN(t.MyTime) FROM TimeCheckInOutPureData t WHERE t.EmployeeCode = e.EmployeeCode AND t.MyDate = @day AND ISNULL(t.Ignored, 0) = 0) AS FirstCheckTime " +
                    "FROM Employee e LEFT JOIN Section s ON s.SectionCode = e.SectionCode " +
                    "WHERE e.Active = 1 AND e.SectionCode IN @sections AND e.EmployeeCode IN @employees ORDER BY e.EmployeeCode",
                    new { sections, employees, day }).ToList();
                if (search.AttandanceStatus == 1) return list.Where(e => e.FirstCheckTime != null).ToList();
                if (search.AttandanceStatus == 2) return list.Where(e => e.FirstCheckTime == null).ToList();
                return list;
            }
        }
    }
}
