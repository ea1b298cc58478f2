using System;
using System.Globalization;

namespace ERPWeb.Helper
{
    public static partial class DateUtilities
    {
        /// <summary>The week day's name of the date in the current culture (abbreviated when isShortName).</summary>
        public static string GetDayOfWeekName(int year, int month, int day, bool isShortName)
        {
            DayOfWeek dayOfWeek = new DateTime(year, month, day).DayOfWeek;
            DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
            return isShortName ? format.GetAbbreviatedDayName(dayOfWeek) : format.GetDayName(dayOfWeek);
        }
    }
}
