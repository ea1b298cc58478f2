using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class AttendancePointTimePermissionModel
    {
        public int? AttendancePointSetupCode { get; set; }
        public int TimePermissionTypeCode { get; set; }
        public double? Points { get; set; }
    }
}
