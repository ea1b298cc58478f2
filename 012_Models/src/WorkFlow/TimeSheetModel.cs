using System;

namespace Models.WorkFlow
{
    /// <summary>
    /// One employee's month in the attendance sheet (table TimeSheet: one row per employee, year and period, a code per day
    /// in C01..C31: a shift code, a vacation abbreviation or empty), with the employee columns the sheet shows.
    /// </summary>
    public partial class TimeSheetModel
    {
        public int? TimeEmployeeCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string PositionName { get; set; }
        public string SectionCode { get; set; }
        public short PYear { get; set; }
        public byte Period { get; set; }
        public int? TimeScheduleTypeCode { get; set; }
        public string DefaultShiftCode { get; set; }
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime? HiringDate { get; set; }
        public DateTime? ResignationDate { get; set; }
        public DateTime? MDT { get; set; }
        public string C01 { get; set; }
        public string C02 { get; set; }
        public string C03 { get; set; }
        public string C04 { get; set; }
        public string C05 { get; set; }
        public string C06 { get; set; }
        public string C07 { get; set; }
        public string C08 { get; set; }
        public string C09 { get; set; }
        public string C10 { get; set; }
        public string C11 { get; set; }
        public string C12 { get; set; }
        public string C13 { get; set; }
        public string C14 { get; set; }
        public string C15 { get; set; }
        public string C16 { get; set; }
        public string C17 { get; set; }
        public string C18 { get; set; }
        public string C19 { get; set; }
        public string C20 { get; set; }
        public string C21 { get; set; }
        public string C22 { get; set; }
        public string C23 { get; set; }
        public string C24 { get; set; }
        public string C25 { get; set; }
        public string C26 { get; set; }
        public string C27 { get; set; }
        public string C28 { get; set; }
        public string C29 { get; set; }
        public string C30 { get; set; }
        public string C31 { get; set; }
    }

    /// <summary>A time schedule type with its two weekly days off (table TimeScheduleType; days numbered as the sheet's GetDayNo).</summary>
    public partial class TimeScheduleTypesModel
    {
        public int? TimeScheduleTypeCode { get; set; }
        public int? DayoffNumber1 { get; set; }
        public int? DayoffNumber2 { get; set; }
    }
}
