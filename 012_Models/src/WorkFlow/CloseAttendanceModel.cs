using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>The attendance of a section closed for a month (table CloseAttendance), with the employees it covers.</summary>
    public partial class CloseAttendanceModel
    {
        public int CloseAttendanceCode { get; set; }
        public string SectionCode { get; set; }
        /// <summary>The month closed.</summary>
        public byte Period { get; set; }
        public short PYear { get; set; }
        public int CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public List<CloseAttendanceDetailModel> CloseAttendanceDetail { get; set; } = new List<CloseAttendanceDetailModel>();
    }

    /// <summary>An employee whose attendance a close covers (table CloseAttendanceDetail).</summary>
    public partial class CloseAttendanceDetailModel
    {
        public int CloseAttendanceCode { get; set; }
        public int EmployeeCode { get; set; }
        public DateTime? CreationDate { get; set; }
    }
}
