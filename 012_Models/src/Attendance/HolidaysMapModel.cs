using System;

namespace Models.Attendance
{
    /// <summary>A day of the holidays map as the main API sends and takes it (one record a day).</summary>
    public partial class HolidaysMapModel
    {
        public int? HolidaysMapCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int? Year { get; set; }
        public int? NationalityCode { get; set; }
        public int? ReligionCode { get; set; }
        /// <summary>The first and last day of the range the screen enters.</summary>
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public string FromDateHijri { get; set; }
        public string ToDateHijri { get; set; }
        /// <summary>The day this record stands for.</summary>
        public DateTime? HolidayDate { get; set; }
        public string HolidayDateHijri { get; set; }
    }
}
