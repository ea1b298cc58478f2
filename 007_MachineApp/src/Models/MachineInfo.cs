/*
 * Holds one attendance record from a machine, with the date-only and time-only values derived on
 * demand by parsing DateTimeRecord in the current culture.
 */
using System;
using System.Globalization;

namespace MachineApp.Models
{
    public class MachineInfo
    {
        public int MachineNumber { get; set; }
        public string IndRegID { get; set; }
        public string DateTimeRecord { get; set; }
        public string DateTimeRecordDate { get; set; }
        public string InOut { get; set; }
        public int TotalTransCount { get; set; }
        public DateTime DateOnlyRecord
        {
            get
            {
                var USDate = new CultureInfo("ar-eg", false).DateTimeFormat;
                USDate.Calendar = new GregorianCalendar();
                USDate.ShortDatePattern = "yyyy-MM-dd";
                // Parses the record, formats it as yyyy-MM-dd and parses again, so a record at
                // 08:15:00 becomes midnight of that same day. The setter discards assigned values.
                return DateTime.Parse(DateTime.Parse(DateTimeRecord).ToString("yyyy-MM-dd"));
            }
            set { }
        }
        public DateTime MDT
        {
            get
            {
                // Takes the current UTC time truncated to whole seconds by round-tripping it
                // through text, and recomputes it on every read.
                return DateTime.Parse(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
            }
        }
        public string TimeOnlyRecord
        {
            get
            {
                // A record at 14:05:30 yields "14:05:30". An unparsable DateTimeRecord throws.
                return DateTime.Parse(DateTimeRecord).ToString("HH:mm:ss");
            }
            set { }

        }
    }
}
