/*
 * A plain data holder with only auto-properties and no logic. It carries an employee code, several
 * dates and times, in/out markers, a machine number, audit fields recording who added or last
 * changed the entry and when, and a few flags.
 */
using System;

namespace BioMetrixCore.Info
{
    using System;

    public class TimeCheckInOut
    {
        public int EmployeeCode { get; set; }
        public string CHECKTIMEText { get; set; }
        public System.DateTime MyDate { get; set; }
        /// <summary>
        /// MyDate is a DateTime but MyDateHijri is a string, and nothing here keeps the two
        /// consistent.
        /// </summary>
        public string MyDateHijri { get; set; }
        public System.DateTime SureDate { get; set; }
        /// <summary>
        /// MyTime is a separate string, so setting MyDate does not update it.
        /// </summary>
        public string MyTime { get; set; }
        public string InOut { get; set; }
        public string OriginalInOut { get; set; }
        public string MachineNumber { get; set; }
        public string OtherType { get; set; }
        public string AddBy { get; set; }
        public System.DateTime AddDate { get; set; }
        public string LastChangeBy { get; set; }
        public System.DateTime ChangeDate { get; set; }
        public bool Ignored { get; set; }
        public string MachineEmployeeCode { get; set; }
        public double WithDeductDays { get; set; }
        public bool ConvertedLineLogInToOutNextDay { get; set; }
        public System.DateTime MDT { get; set; }
    }
}
