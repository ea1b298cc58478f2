/*
 * A minimal data holder: an employee code, a DateTime date and a string time.
 */
using System;

namespace BioMetrixCore.Info
{
    using System;

    public class TimePureDataCheckInOut
    {
        public int EmployeeCode { get; set; }
        public System.DateTime MyDate { get; set; }
        public string MyTime { get; set; }

    }
}
