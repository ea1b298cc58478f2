using System;

namespace BLL.WorkFlow
{
    public partial class VacationDueRepository
    {
        /// <summary>
        /// The employee's balances at the resignation date, as the resignation screen shows them:
        /// { annual, day off, holiday, fourth kind }, each the VacationDue balance of the date's month.
        /// </summary>
        public double[] GetEmployeeVacationBalanceForResignation(int employeeCode, DateTime requestDate, string requestDateHijri)
        {
            var due = GetVacationDue(employeeCode, requestDate.Year);
            int month = requestDate.Month;
            return new[]
            {
                GetAnnualBalanceByMonth(month, due),
                GetDayoffBalanceByMonth(month, due),
                GetHolidayBalanceByMonth(month, due),
                GetFourthBalanceByMonth(month, due)
            };
        }
    }
}
