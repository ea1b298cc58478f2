using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>
    /// A workflow track (table WF_Track): the ordered or unordered signature steps a request of its request type
    /// goes through, and the mails sent when the track is done (SendEmailAfterTrackToUserTypes holds
    /// comma-separated user type codes).
    /// </summary>
    public partial class TrackModel
    {
        public int TrackId { get; set; }
        public string TrackName { get; set; }
        public string TrackNameEn { get; set; }
        public int RequestTypeId { get; set; }
        public bool IsOrdered { get; set; }
        public bool IsDefault { get; set; }
        public bool IgnoreDuplicateUser { get; set; }
        public string SendEmailAfterTrack { get; set; }
        public bool SkippSendEmailAfterTrack { get; set; }
        public string SendEmailAfterTrackToUserTypes { get; set; }
        public int? EmailAfterTrackTemplateCode { get; set; }
        public int? EmailUserTypeAfterTrackTemplateCode { get; set; }
        public int? EmailUserTypeRefusedAfterTrackTemplateCode { get; set; }
        public int? TrackMaxDaysId { get; set; }
        public List<TrackDetailModel> WF_TrackDetail { get; set; } = new List<TrackDetailModel>();
    }
}
