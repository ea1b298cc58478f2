using System;

namespace BLL.Base
{
    public static partial class CommonFunctions
    {
        /// <summary>
        /// The attendance period that holds the date: it starts on day startPeriod of a month (the 1st when startPeriod is 1
        /// or less) and ends the day before the same day of the next month.
        /// </summary>
        public static DateTime GetFromToDateByPeriod(DateTime date, int startPeriod, out DateTime to)
        {
            DateTime from = GetFromToDateByYearAndPeriod(date.Year, date.Month, startPeriod, out to);
            if (date.Date < from)
                from = GetFromToDateByYearAndPeriod(from.AddMonths(-1).Year, from.AddMonths(-1).Month, startPeriod, out to);
            return from;
        }
    }
}
