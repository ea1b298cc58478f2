using System;
using System.Globalization;

namespace ERPWeb.Helper
{
    /// <summary>Date conversions of the application: Hijri (Umm al-Qura) dates as "yyyy/MM/dd" text, and the week starting on Saturday.</summary>
    public static partial class DateUtilities
    {
        private static readonly Calendar HijriCalendar = new UmAlQuraCalendar();

        /// <summary>The Hijri date as "yyyy/MM/dd"; a format other than 0 adds the time ("yyyy/MM/dd HH:mm").</summary>
        public static string ConvertDateToHijri(DateTime date, int format)
        {
            string hijri = string.Format(CultureInfo.InvariantCulture, "{0:0000}/{1:00}/{2:00}",
                HijriCalendar.GetYear(date), HijriCalendar.GetMonth(date), HijriCalendar.GetDayOfMonth(date));
            return format == 0 ? hijri : hijri + date.ToString(" HH:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>The Hijri date as "yyyy/MM/dd".</summary>
        public static string ConvertDateToHijri(DateTime date)
        {
            return ConvertDateToHijri(date, 0);
        }

        /// <summary>The Gregorian date of a Hijri "yyyy/MM/dd" date, as "MM/dd/yyyy" text that a script's Date reads.</summary>
        public static string ConvertDateToGregorianJS(string hijriDate)
        {
            string[] parts = hijriDate.Split('/', '-');
            DateTime date = HijriCalendar.ToDateTime(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2].Substring(0, 2)), 0, 0, 0, 0);
            return date.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
        }

        /// <summary>The day's number in the week that starts on Saturday (Saturday 1 ... Friday 7).</summary>
        public static int GetDayOfWeek(DayOfWeek dayOfWeek)
        {
            return ((int)dayOfWeek + 1) % 7 + 1;
        }
    }
}
