using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class AttendancePointMissingFingerprintModel
    {
        public int? AttendancePointMissingFingerprintCode { get; set; }
        public int? AttendancePointSetupCode { get; set; }
        public int MissingFingerprintCode { get; set; }
        public double? Points { get; set; }
        public int? Exemption { get; set; }
    }
}
