using System;

namespace Models.WorkFlow
{
    /// <summary>What the group overtime request screen (OverTimeSymphonyRequestController) reads and writes besides the columns the signature screen uses.</summary>
    public partial class OverTimeSymphonyRequestModel
    {
        public short? PYear { get; set; }
        public byte? Period { get; set; }
        public long? CancelRequestNumber { get; set; }
        public bool? Closed { get; set; }
        public int? RecordLastChangeBy { get; set; }
        public DateTime? RecordChangeDate { get; set; }

        public bool? HaveAnyApproval { get; set; }
        public bool CantEdit { get; set; }
        public string TrackName { get; set; }
        public string OverTimeTypeName { get; set; }
        public string EmployeeName { get; set; }
        public double? Factor { get; set; }
        public double SalaryForHour { get; set; }
    }
}
