using System;

namespace BLL.Base
{
    /// <summary>Date rules shared by the layers.</summary>
    public static class CommonFunctions
    {
        /// <summary>
        /// The attendance period of a month: it starts on day startPeriod of the month (the 1st when startPeriod is 1 or
        /// less) and ends the day before the same day of the next month.
        /// </summary>
        public static DateTime GetFromToDateByYearAndPeriod(int year, int month, int startPeriod, out DateTime to)
        {
            DateTime from = new DateTime(year, month, Math.Min(Math.Max(startPeriod, 1), DateTime.DaysInMonth(year, month)));
            to = from.AddMonths(1).AddDays(-1);
            return from;
        }
    }
}
