using System;
using System.Data;
using System.Data.SqlClient;
using BLL.Base;
using Dapper;
using Models.Base;

namespace BLL.Dashboard.GoogleDashboard
{
    /// <summary>
    /// The general dashboard's staff figures, read from table Employee: an employee is in service in a period when
    /// hired by its end and not resigned before its start. A location code of 0 means every location.
    /// </summary>
    public class OperationsChartsRepository : BaseRepository
    {
        public OperationsChartsRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        private string NameColumn(string alias) => alias + "." + (LanguageId == Languages.Arabic ? "Arabic_Name" : "Name");

        private const string InService = "e.HiringDate <= @endDate AND (e.ResignationDate IS NULL OR e.ResignationDate >= @startDate)";

        private const string OfLocation = " AND (@locationCode = 0 OR e.LocationCode = @locationCode)";

        public DataTable GetEmployeesCountByLocation(DateTime startDate, DateTime endDate) =>
            Table("SELECT " + NameColumn("l") + " AS Location, COUNT(1) AS EmployeesCount FROM Employee e INNER JOIN Location l ON l.LocationCode = e.LocationCode " +
                  "WHERE " + InService + " GROUP BY " + NameColumn("l") + " ORDER BY 1", new { startDate, endDate });

        /// <summary>Employees in service by sex (1 male, 2 female).</summary>
        public DataTable GetMaleFemaleCount(byte locationCode, DateTime startDate, DateTime endDate) =>
            Table("SELECT CASE e.Sex WHEN 0 THEN N'" + (LanguageId == Languages.Arabic ? "إناث" : "Female") + "' ELSE N'" + (LanguageId == Languages.Arabic ? "ذكور" : "Male") + "' END AS Gender, " +
                  "COUNT(1) AS EmployeesCount FROM Employee e WHERE " + InService + OfLocation + " GROUP BY CASE e.Sex WHEN 0 THEN 2 ELSE 1 END, e.Sex ORDER BY 1",
                  new { locationCode, startDate, endDate });

        public DataTable GetEmployeesCountByDivision(byte locationCode, DateTime startDate, DateTime endDate) =>
            Table("SELECT " + NameColumn("d") + " AS Division, COUNT(1) AS EmployeesCount FROM Employee e INNER JOIN Division d ON d.DivisionCode = e.DivisionCode " +
                  "WHERE " + InService + OfLocation + " GROUP BY " + NameColumn("d") + " ORDER BY 1", new { locationCode, startDate, endDate });

        /// <summary>Hired and resigned employees of the period by location.</summary>
        public DataTable GetNewHireAndResignationPerLocation(byte locationCode, DateTime startDate, DateTime endDate) =>
            Table("SELECT " + NameColumn("l") + " AS Location, " +
                  "SUM(CASE WHEN e.HiringDate BETWEEN @startDate AND @endDate THEN 1 ELSE 0 END) AS NewHire, " +
                  "SUM(CASE WHEN e.ResignationDate BETWEEN @startDate AND @endDate THEN 1 ELSE 0 END) AS Resignation " +
                  "FROM Employee e INNER JOIN Location l ON l.LocationCode = e.LocationCode WHERE (@locationCode = 0 OR e.LocationCode = @locationCode) " +
                  "GROUP BY " + NameColumn("l") + " ORDER BY 1", new { locationCode, startDate, endDate });

        /// <summary>Hired and resigned employees of each period of the year (a period starts on day startPeriodTransaction of the month before).</summary>
        public DataTable GetNewHireAndResignationPerMonth(byte locationCode, int year, int startPeriodTransaction)
        {
            var table = new DataTable();
            table.Columns.Add("YearMonth", typeof(string));
            table.Columns.Add("NewHire", typeof(int));
            table.Columns.Add("Resignation", typeof(int));
            using (var connection = new SqlConnection(ConnectionString))
            {
                for (int month = 1; month <= 12; month++)
                {
                    var range = Period(year, month, startPeriodTransaction);
                    var counts = connection.QueryFirst(
                        "SELECT SUM(CASE WHEN e.HiringDate BETWEEN @startDate AND @endDate THEN 1 ELSE 0 END) AS NewHire, " +
                        "SUM(CASE WHEN e.ResignationDate BETWEEN @startDate AND @endDate THEN 1 ELSE 0 END) AS Resignation FROM Employee e " +
                        "WHERE (@locationCode = 0 OR e.LocationCode = @locationCode)", new { locationCode, startDate = range.Item1, endDate = range.Item2 });
                    table.Rows.Add(year + "/" + month.ToString("00"), (int?)counts.NewHire ?? 0, (int?)counts.Resignation ?? 0);
                }
            }
            return table;
        }

        /// <summary>The turnover of each of the twelve months up to the one of startDate.</summary>
        public DataTable GetTurnOverPerMonth(byte locationCode, DateTime startDate)
        {
            var table = new DataTable();
            table.Columns.Add("YearMonth", typeof(string));
            table.Columns.Add("MonthlyTurnover", typeof(decimal));
            var first = new DateTime(startDate.Year, startDate.Month, 1).AddMonths(-11);
            for (int i = 0; i < 12; i++)
            {
                var from = first.AddMonths(i);
                table.Rows.Add(from.Year + "/" + from.Month.ToString("00"), GetTurnover(locationCode, from, from.AddMonths(1).AddDays(-1)));
            }
            return table;
        }

        public int GetHeadcount(byte locationCode, DateTime startDate, DateTime endDate) =>
            Scalar<int>("SELECT COUNT(1) FROM Employee e WHERE " + InService + OfLocation, new { locationCode, startDate, endDate });

        /// <summary>Employees in service who are HR users.</summary>
        public int GetHrCount(byte locationCode, DateTime startDate, DateTime endDate) =>
            Scalar<int>("SELECT COUNT(1) FROM Employee e WHERE " + InService + OfLocation +
                        " AND EXISTS (SELECT 1 FROM SecurityUser u WHERE u.EmployeeCode = e.EmployeeCode AND u.IsHr = 1 AND u.IsActive = 1)",
                        new { locationCode, startDate, endDate });

        /// <summary>HR users as a fraction of the headcount (0 when nobody is in service).</summary>
        public decimal GetHrPrecentage(byte locationCode, DateTime startDate, DateTime endDate)
        {
            int headcount = GetHeadcount(locationCode, startDate, endDate);
            return headcount == 0 ? 0 : (decimal)GetHrCount(locationCode, startDate, endDate) / headcount;
        }

        public int GetLocationCount() => Scalar<int>("SELECT COUNT(1) FROM Location", null);

        /// <summary>Resignations of the period over the average of the headcounts at its start and end (0 when both are 0).</summary>
        public decimal GetTurnover(byte locationCode, DateTime startDate, DateTime endDate)
        {
            int atStart = GetHeadcount(locationCode, startDate, startDate);
            int atEnd = GetHeadcount(locationCode, endDate, endDate);
            decimal average = (atStart + atEnd) / 2m;
            return average == 0 ? 0 : GetResignation(locationCode, startDate, endDate) / average;
        }

        public int GetNewHire(byte locationCode, DateTime startDate, DateTime endDate) =>
            Scalar<int>("SELECT COUNT(1) FROM Employee e WHERE e.HiringDate BETWEEN @startDate AND @endDate" + OfLocation, new { locationCode, startDate, endDate });

        public int GetResignation(byte locationCode, DateTime startDate, DateTime endDate) =>
            Scalar<int>("SELECT COUNT(1) FROM Employee e WHERE e.ResignationDate BETWEEN @startDate AND @endDate" + OfLocation, new { locationCode, startDate, endDate });

        private static Tuple<DateTime, DateTime> Period(int year, int month, int startPeriodTransaction)
        {
            var monthStart = new DateTime(year, month, 1);
            return startPeriodTransaction > 1
                ? Tuple.Create(monthStart.AddMonths(-1).AddDays(startPeriodTransaction - 1), monthStart.AddDays(startPeriodTransaction - 2))
                : Tuple.Create(monthStart, monthStart.AddMonths(1).AddDays(-1));
        }

        private T Scalar<T>(string sql, object parameters)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.ExecuteScalar<T>(sql, parameters);
            }
        }

        private DataTable Table(string sql, object parameters)
        {
            using (var connection = new SqlConnection(ConnectionString))
            using (var reader = connection.ExecuteReader(sql, parameters))
            {
                var table = new DataTable();
                table.Load(reader);
                return table;
            }
        }
    }
}
