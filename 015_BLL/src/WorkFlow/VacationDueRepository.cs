using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using BLL.Base;
using Dapper;
using Models.Base;
using Models.Personal;

namespace BLL.WorkFlow
{
    /// <summary>
    /// The employees' vacation balances, from one of two sources: the yearly VacationDue row (opening balances, the year's due,
    /// consumed and discounted totals, and the balance at the end of each month), or the monthly rows of EmployeeVacationBalance
    /// (opening balances P*, due, consumed C* and discounted Dis* of each period). Partial: the request screens add their members.
    /// </summary>
    public partial class VacationDueRepository : BaseRepository, IDisposable
    {
        public VacationDueRepository(string connectionString, Languages language) : base(connectionString, language)
        {
        }

        public VacationDueModel GetVacationDue(int employeeCode, int year)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.QueryFirstOrDefault<VacationDueModel>("SELECT *, PYear AS [Year] FROM VacationDue WHERE EmployeeCode = @employeeCode AND PYear = @year",
                    new { employeeCode, year }) ?? new VacationDueModel { EmployeeCode = employeeCode, Year = year };
            }
        }

        /// <summary>
        /// The opening balance of the vacation kind (1 annual, 2 day off, 3 holiday, 4 other) of the vacation year the date falls in;
        /// the vacation year is named by the year it starts in and ends with closingMonth.
        /// </summary>
        public double? GetEmployeeVacationDueProfile(int employeeCode, DateTime endDateOfPeriod, string dateHijri, int vacationKind, int closingMonth)
        {
            int year = closingMonth <= endDateOfPeriod.Month ? endDateOfPeriod.Year : endDateOfPeriod.Year - 1;
            VacationDueModel due = GetVacationDue(employeeCode, year);
            switch (vacationKind)
            {
                case 1: return due.Open_Balanc;
                case 2: return due.PYB2;
                case 3: return due.PYB3;
                default: return due.PYB4;
            }
        }

        public double GetAnnualBalanceByMonth(int month, VacationDueModel balances) => BalanceByMonth("Annual", month, balances);

        public double GetDayoffBalanceByMonth(int month, VacationDueModel balances) => BalanceByMonth("Dayoff", month, balances);

        public double GetHolidayBalanceByMonth(int month, VacationDueModel balances) => BalanceByMonth("Holiday", month, balances);

        public double GetFourthBalanceByMonth(int month, VacationDueModel balances) => BalanceByMonth("Fourth", month, balances);

        /// <summary>The kind's balance at the end of the month (1..12): the VacationDue column of that month; 0 for another month.</summary>
        private static double BalanceByMonth(string kind, int month, VacationDueModel balances)
        {
            if (balances == null || month < 1 || month > 12)
                return 0;
            return (double?)typeof(VacationDueModel).GetProperty(kind + "Balance" + month).GetValue(balances) ?? 0;
        }

        /// <summary>The employee's monthly balance rows, oldest first.</summary>
        public List<VacationsBalancesModel> GetEmployeeVacationBalances(int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                return connection.Query<VacationsBalancesModel>("SELECT * FROM EmployeeVacationBalance WHERE EmployeeCode = @employeeCode ORDER BY PYear, Period",
                    new { employeeCode }).ToList();
            }
        }

        /// <summary>The row of the first period of the current vacation year (it starts the month after closingDay), or the first after it.</summary>
        public VacationsBalancesModel GetEmployeeVacationBalanceOpenBalance(List<VacationsBalancesModel> balances, DateTime endDateOfPeriod, string dateHijri, int closingDay)
        {
            int start = VacationYearStart(balances, endDateOfPeriod, dateHijri, closingDay);
            return balances.Where(b => Key(b) >= start).OrderBy(Key).FirstOrDefault();
        }

        /// <summary>The rows from the start of the current vacation year to the current period.</summary>
        public List<VacationsBalancesModel> GetEmployeeVacationBalanceFromStart(List<VacationsBalancesModel> balances, DateTime endDateOfPeriod, string dateHijri, int closingDay)
        {
            int start = VacationYearStart(balances, endDateOfPeriod, dateHijri, closingDay);
            int current = CurrentKey(balances, endDateOfPeriod, dateHijri);
            return balances.Where(b => Key(b) >= start && Key(b) <= current).ToList();
        }

        /// <summary>
        /// The balance of each kind (T*: opening balance + due - consumed - discounted) up to a point of the vacation year:
        /// profileType 1 the current period, 2 the end of the vacation year (closingDay), 3 closingMonth (the contract's end).
        /// Null when the year has no row.
        /// </summary>
        public VacationsBalancesModel GetEmployeeVacationBalanceProfile(List<VacationsBalancesModel> balances, DateTime endDateOfPeriod, string dateHijri, int closingMonth, int profileType, int closingDay)
        {
            int start = VacationYearStart(balances, endDateOfPeriod, dateHijri, closingDay);
            int startYear = start / 100;
            int end;
            if (profileType == 1)
                end = CurrentKey(balances, endDateOfPeriod, dateHijri);
            else
            {
                int endMonth = profileType == 2 ? closingDay : closingMonth;
                end = (endMonth >= start % 100 ? startYear : startYear + 1) * 100 + endMonth;
            }

            List<VacationsBalancesModel> rows = balances.Where(b => Key(b) >= start && Key(b) <= end).OrderBy(Key).ToList();
            if (rows.Count == 0)
                return null;
            VacationsBalancesModel open = rows[0];
            return new VacationsBalancesModel
            {
                EmployeeCode = open.EmployeeCode,
                TAnnual = (open.PAnnual ?? 0) + rows.Sum(r => (r.DueAnnual ?? 0) - (r.CAnnual ?? 0) - (r.DisAnnual ?? 0)),
                TDayOff = (open.PDayOff ?? 0) + rows.Sum(r => (r.DueDayOff ?? 0) - (r.CDayOff ?? 0) - (r.DisDayOff ?? 0)),
                THolidays = (open.PHolidays ?? 0) + rows.Sum(r => (r.DueHolidays ?? 0) - (r.CHolidays ?? 0) - (r.DisHolidays ?? 0)),
                TOther = (open.POther ?? 0) + rows.Sum(r => (r.DueOther ?? 0) - (r.COther ?? 0) - (r.DisOther ?? 0))
            };
        }

        private static int Key(VacationsBalancesModel b) => b.PYear.GetValueOrDefault() * 100 + b.Period.GetValueOrDefault();

        /// <summary>The current period as yyyyMM: Hijri (from dateHijri, yyyy/MM/dd) when the rows are kept in Hijri years.</summary>
        private static int CurrentKey(List<VacationsBalancesModel> balances, DateTime date, string dateHijri)
        {
            int year = date.Year, month = date.Month;
            if (!string.IsNullOrEmpty(dateHijri) && balances.Any(b => b.PYear < 1900))
            {
                string[] parts = dateHijri.Split('/');
                year = Convert.ToInt32(parts[0]);
                month = Convert.ToInt32(parts[1]);
            }
            return year * 100 + month;
        }

        /// <summary>The first period (yyyyMM) of the vacation year the current period is in; the year ends with month closingDay.</summary>
        private static int VacationYearStart(List<VacationsBalancesModel> balances, DateTime date, string dateHijri, int closingDay)
        {
            int current = CurrentKey(balances, date, dateHijri);
            int year = current / 100, month = current % 100;
            int startMonth = closingDay % 12 + 1;
            int startYear = month >= startMonth ? year : year - 1;
            return startYear * 100 + startMonth;
        }

        public void Dispose()
        {
        }
    }
}
