using System;

namespace ERPWeb.Helper
{
    /// <summary>The date helpers under the name the overtime sheet upload calls them by (DateUtilities does the work).</summary>
    public static class DateTimeUtilities
    {
        public static string ConvertDateToHijri(DateTime date) => DateUtilities.ConvertDateToHijri(date);
    }
}
