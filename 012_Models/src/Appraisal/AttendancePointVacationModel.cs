using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class AttendancePointVacationModel
    {
        public int? AttendancePointSetupCode { get; set; }
        public int VacationCode { get; set; }
        public double? Points { get; set; }
    }
}
