using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class AttendancePointPenaltyModel
    {
        public int? PenaltyCode { get; set; }
        public double? Points { get; set; }
        public int? Exemption { get; set; }
        public int? AttendancePointPenaltyCode { get; set; }
        public int? AttendancePointSetupCode { get; set; }
    }
}
