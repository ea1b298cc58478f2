using System;

namespace BLL.Base
{
    /// <summary>Date rules shared by the layers.</summary>
    public static partial class CommonFunctions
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
            private static readonly string[] ArabicMonthNames = { "يناير", "فبراير", "مارس", "أبريل", "مايو", "يونيو", "يوليو", "أغسطس", "سبتمبر", "أكتوبر", "نوفمبر", "ديسمبر" };

        /// <summary>The month's name (1..12) in the language, Arabic unless told.</summary>
        public static string GetMonthName(int month, Models.Base.Languages language = Models.Base.Languages.Arabic)
        {
            return language == Models.Base.Languages.Arabic
                ? ArabicMonthNames[month - 1]
                : System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(month);
        }

        /// <summary>The year and month of the date: from its Hijri text (yyyy/MM/dd) when the branch works in Hijri, else from the date.</summary>
        public static void GetYearMonthFromDate(bool isHijri, DateTime date, string dateHijri, out int year, out int month)
        {
            year = date.Year;
            month = date.Month;
            if (isHijri && !string.IsNullOrEmpty(dateHijri))
            {
                string[] parts = dateHijri.Split('/');
                year = Convert.ToInt32(parts[0]);
                month = Convert.ToInt32(parts[1]);
            }
        }
    }
}
