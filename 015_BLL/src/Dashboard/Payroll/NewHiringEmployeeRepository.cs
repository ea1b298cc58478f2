using System.Collections.Generic;
using Models.Base;
using Models.Dashboard;
using Models.Dashboard.Payroll;

namespace BLL.Dashboard.Payroll
{
    /// <summary>
    /// The hirings and resignations of the payroll dashboard, from the employees' HiringDate and ResignationDate; the
    /// nationals are the employees whose nationality (Employee.NationalityCode -> Nationality.CountryCode) is the current country.
    /// </summary>
    public class NewHiringEmployeeRepository : PayrollDashboardRepository
    {
        public NewHiringEmployeeRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        /// <summary>Each month of the year with the user's employees hired, the nationals among them, and those resigned.</summary>
        public List<EmployeeHiringResignationModel> GetNewHiringEmployees(DashboardModelSearch search)
        {
            var sections = Strings(search.SectionCodes);
            var filter = OfUser(sections).Replace("e.", "x.");
            return Query<EmployeeHiringResignationModel>(
                "SELECT m.Month, " +
                "(SELECT COUNT(*) FROM Employee x WHERE YEAR(x.HiringDate) = @year AND MONTH(x.HiringDate) = m.Month" + filter + ") AS HiringCount, " +
                "(SELECT COUNT(*) FROM Employee x INNER JOIN Nationality n ON n.NationalityCode = x.NationalityCode WHERE n.CountryCode = @countryCode " +
                "AND YEAR(x.HiringDate) = @year AND MONTH(x.HiringDate) = m.Month" + filter + ") AS NationalHiringCount, " +
                "(SELECT COUNT(*) FROM Employee x WHERE YEAR(x.ResignationDate) = @year AND MONTH(x.ResignationDate) = m.Month" + filter + ") AS ResignationCount " +
                "FROM (VALUES (1),(2),(3),(4),(5),(6),(7),(8),(9),(10),(11),(12)) m(Month) ORDER BY m.Month",
                new { year = search.Year, countryCode = search.CountryCode, employees = Ints(search.EmployeeCodes), sections });
        }

        /// <summary>The user's employees hired in the year's month.</summary>
        public List<NewHiringEmployeeModel> GetNewHiringEmployeeDetails(DashboardModelSearch search) => Employees("HiringDate", search);

        /// <summary>The user's employees resigned in the year's month.</summary>
        public List<NewHiringEmployeeModel> GetResignationsEmployeeDetails(DashboardModelSearch search) => Employees("ResignationDate", search);

        private List<NewHiringEmployeeModel> Employees(string dateColumn, DashboardModelSearch search)
        {
            var sections = Strings(search.SectionCodes);
            return Query<NewHiringEmployeeModel>("SELECT " + EmployeeColumns + ", e.HiringDate, e.ResignationDate FROM" + EmployeeTables +
                "WHERE YEAR(e." + dateColumn + ") = @year AND MONTH(e." + dateColumn + ") = @month" + OfUser(sections) + " ORDER BY e." + dateColumn + ", e.EmployeeCode",
                new { year = search.Year, month = search.Month, employees = Ints(search.EmployeeCodes), sections });
        }
    }
}
