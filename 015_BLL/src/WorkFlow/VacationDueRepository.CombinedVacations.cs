using System;
using System.Collections.Generic;
using System.Linq;
using Models.Personal;

namespace BLL.WorkFlow
{
    public partial class VacationDueRepository
    {
        /// <summary>The employee's balance of the vacation kind (1 annual, 2 day off, 3 holiday, other the fourth kind) in the
        /// request date's month, from the vacation dues (VacationDue).</summary>
        public double GetEmployeeVacationDueSeperated(int employeeCode, DateTime requestDate, string requestDateHijri, int vacationCollectCode,
            DateTime minFromDate, string minFromDateHijri, DateTime maxToDate, string maxToDateHijri)
        {
            var due = GetVacationDue(employeeCode, requestDate.Year);
            int month = requestDate.Month;
            switch (vacationCollectCode)
            {
                case 1: return GetAnnualBalanceByMonth(month, due);
                case 2: return GetDayoffBalanceByMonth(month, due);
                case 3: return GetHolidayBalanceByMonth(month, due);
                default: return GetFourthBalanceByMonth(month, due);
            }
        }

        /// <summary>The employee's balance of the vacation kind from the monthly balances: the total of the last month up to the request date.</summary>
        public double GetEmployeeVacationBalance(List<VacationsBalancesModel> balances, DateTime requestDate, string requestDateHijri, int vacationCollectCode,
            DateTime minFromDate, string minFromDateHijri, DateTime maxToDate, string maxToDateHijri, int monthOfEndYear)
        {
            var last = balances.Where(b => b.PYear * 100 + b.Period <= requestDate.Year * 100 + requestDate.Month)
                .OrderByDescending(b => b.PYear).ThenByDescending(b => b.Period).FirstOrDefault();
            if (last == null)
                return 0;
            switch (vacationCollectCode)
            {
                case 1: return last.TAnnual.GetValueOrDefault();
                case 2: return last.TDayOff.GetValueOrDefault();
                case 3: return last.THolidays.GetValueOrDefault();
                default: return last.TOther.GetValueOrDefault();
            }
        }
    }
}

namespace BLL.WorkFlow
{
    public partial class VacationDueRepository
    {
        /// <summary>The employee's annual balance in the month of the request date.</summary>
        public double GetEmployeeBalanceByVacationDue(int employeeCode, System.DateTime requestDate, string requestDateHijri, System.DateTime fromDate, string fromDateHijri) =>
            GetEmployeeVacationDueSeperated(employeeCode, requestDate, requestDateHijri, 1, fromDate, fromDateHijri, fromDate, fromDateHijri);
    }
}

namespace BLL.WorkFlow
{
    public partial class VacationDueRepository
    {
        /// <summary>As the overload with a request date; a request without its date reads the balance of today.</summary>
        public double GetEmployeeVacationDueSeperated(int employeeCode, System.DateTime? requestDate, string requestDateHijri, int vacationCollectCode,
            System.DateTime minFromDate, string minFromDateHijri, System.DateTime maxToDate, string maxToDateHijri) =>
            GetEmployeeVacationDueSeperated(employeeCode, requestDate ?? System.DateTime.Today, requestDateHijri, vacationCollectCode, minFromDate, minFromDateHijri, maxToDate, maxToDateHijri);

        public double GetEmployeeVacationBalance(System.Collections.Generic.List<Models.Personal.VacationsBalancesModel> balances, System.DateTime? requestDate, string requestDateHijri,
            int vacationCollectCode, System.DateTime minFromDate, string minFromDateHijri, System.DateTime maxToDate, string maxToDateHijri, int monthOfEndYear) =>
            GetEmployeeVacationBalance(balances, requestDate ?? System.DateTime.Today, requestDateHijri, vacationCollectCode, minFromDate, minFromDateHijri, maxToDate, maxToDateHijri, monthOfEndYear);
    }
}
