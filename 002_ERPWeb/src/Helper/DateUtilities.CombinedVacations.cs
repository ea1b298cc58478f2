using System;

namespace ERPWeb.Helper
{
    public static partial class DateUtilities
    {
        /// <summary>The date's day number in the week that starts on Saturday (Saturday 1 ... Friday 7).</summary>
        public static int GetDayOfWeek(DateTime date) => GetDayOfWeek(date.DayOfWeek);
    }
}
