/*
 * Holds one attendance punch whose date and time-of-day are kept separately, along with machine,
 * employee and audit fields. The read-only properties derive a combined timestamp and English and
 * Arabic weekday names from those stored values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models.Attendance
{
    public class TimeCheckInOutPureDataModel
    {
        public int? SerialAuto { get; set; }
        public int EmployeeCode { get; set; }
        /// <summary>
        /// Adds MyTime, parsed as a TimeSpan, to the date part of MyDate. "08:30" gives that day at
        /// "08:30:00", and "1.02:00:00" rolls over to 02:00:00 on the next day. It returns null
        /// when MyDate is missing, MyTime is blank, or MyTime does not parse.
        /// </summary>
        public string CHECKTIMEText
        {
            get
            {
                if (MyDate.HasValue && !string.IsNullOrWhiteSpace(MyTime))
                {
                    if (TimeSpan.TryParse(MyTime, out var timeOfDay))
                    {
                        // Date drops any time-of-day already in MyDate, so only MyTime sets the
                        // clock.
                        var combinedDateTime = MyDate.Value.Date + timeOfDay;
                        return combinedDateTime.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                }

                return null;
            }
        }

        public string MachineNumber { get; set; }
        /// <summary>
        /// Affects only how UI frameworks display and edit the value; the stored DateTime keeps any
        /// time part.
        /// </summary>
        [DisplayFormat(ApplyFormatInEditMode = true, DataFormatString = "{0:yyyy-MM-dd}")]
        public DateTime? MyDate { get; set; }
        public DateTime? SureDate { get; set; }
        public string MyTime { get; set; }
        public string InOut { get; set; }
        public string OriginalInOut { get; set; }
        public string OtherType { get; set; }
        public string AddBy { get; set; }
        public DateTime? AddDate { get; set; }
        public string LastChangeBy { get; set; }
        public DateTime? ChangeDate { get; set; }
        public bool? Ignored { get; set; }
        public string MachineEmployeeCode { get; set; }
        public double? WithDeductDays { get; set; }
        public string MyDateHijri { get; set; }
        public string MachineName { get; set; }
        public string Arabic_Name { get; set; }
        public string Name { get; set; }
        public DateTime? MDT { get; set; }
        /// <summary>
        /// A null MyDate falls back to DateTime.MinValue, which is a Monday, so DayName reads
        /// "Monday" instead of failing.
        /// </summary>
        public string DayName
        {
            get
            {
                return MyDate.GetValueOrDefault().DayOfWeek.ToString();
            }
        }
        /// <summary>
        /// Returns the Arabic weekday name for MyDate, with the same Monday result when MyDate is
        /// null. All seven days are handled, so the empty starting value is never returned.
        /// </summary>
        public string DayNameAr
        {
            get
            {
                string sDayData = string.Empty;

                switch (MyDate.GetValueOrDefault().DayOfWeek)
                {
                    case (DayOfWeek.Saturday): sDayData = "السبت"; break;
                    case (DayOfWeek.Sunday): sDayData = "الأحد"; break;
                    case (DayOfWeek.Monday):
                        sDayData = "الاثنين";
                        break;
                    case (DayOfWeek.Tuesday):
                        sDayData = "الثلاثاء";
                        break;
                    case (DayOfWeek.Wednesday):
                        sDayData = "الاربعاء";
                        break;
                    case (DayOfWeek.Thursday):
                        sDayData = "الخميس";
                        break;
                    case (DayOfWeek.Friday):
                        sDayData = "الجمعة";
                        break;
                }

                return sDayData;
            }
        }
    }
}
