using System;
using System.Globalization;

namespace SSTArchitectureBase.Classes
{
    /// <summary>
    /// The Hijri (Umm al-Qura) date of a date as "yyyy/MM/dd" text, the form the application stores beside its dates.
    /// </summary>
    public static class HijriDateExtensions
    {
        private static readonly Calendar HijriCalendar = new UmAlQuraCalendar();

        public static string ConvertDateToHijri(this DateTime date)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0000}/{1:00}/{2:00}",
                HijriCalendar.GetYear(date), HijriCalendar.GetMonth(date), HijriCalendar.GetDayOfMonth(date));
        }
    }
}
