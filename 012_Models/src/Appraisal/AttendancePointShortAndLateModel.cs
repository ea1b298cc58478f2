using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class AttendancePointShortAndLateModel
    {
        public int? AttendancePointShortAndLateCode { get; set; }
        public int? AttendancePointSetupCode { get; set; }
        public int TypeCode { get; set; }
        public int FromMinute { get; set; }
        public int ToMinute { get; set; }
        public double? Points { get; set; }
    }
}
