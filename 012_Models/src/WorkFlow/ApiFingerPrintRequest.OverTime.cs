using System;

namespace Models.WorkFlow
{
    /// <summary>The fingerprint request's fields that its request screen (FingerPrintRequestApi) reads and sets.</summary>
    public partial class ApiFingerPrintRequestModel
    {
        public string TrackName { get; set; }
        public TrackModel TrackCodeNavigation { get; set; }
        public bool HaveAnyApproval { get; set; }
        /// <summary>0 for a request, above 0 for a cancel request.</summary>
        public byte MainType { get; set; }
        public int RecordAddBy { get; set; }
        public DateTime RecordAddDate { get; set; }
        public string AddDateHijri { get; set; }
        /// <summary>Set by the screen: the request can no longer be changed by this user.</summary>
        public bool CantEdit { get; set; }
        public DateTime RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public TimeSpan RequestTime { get; set; }
        public byte DepartmentApproval { get; set; }
        public string FileName { get; set; }
        public string Filebase64 { get; set; }
    }

    /// <summary>The closing period the attendance is closed up to.</summary>
    public partial class ClosingYearandMonthModel
    {
        public int ClosingYear { get; set; }
        public int ClosingMonth { get; set; }
    }
}
