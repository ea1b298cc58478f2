using System;

namespace Models.WorkFlow
{
    /// <summary>The change-day-off request's state and record stamps, as its request screen reads and sets them.</summary>
    public partial class ChangeDayoffRequestModel
    {
        public DateTime? RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        /// <summary>0 for a request, 1 for the cancel of one (MainRequestType).</summary>
        public int MainType { get; set; }
        /// <summary>0 while the track is not through, 1 once the last signature is given.</summary>
        public int? DepartmentApproval { get; set; }
        public bool HaveAnyApproval { get; set; }
        public bool CantEdit { get; set; }
        public int TrackCode { get; set; }
        public string TrackName { get; set; }
        public int RecordAddBy { get; set; }
        public DateTime? RecordAddDate { get; set; }
        public string AddDateHijri { get; set; }
        public int? RecordLastChangeBy { get; set; }
        public DateTime? RecordChangeDate { get; set; }
    }
}
