using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>An additional track (WF_TrackMaxDays): requests of more than MinDaysCount days (up to MaxDaysCount) go through these steps too.</summary>
    public partial class TrackMaxDaysModel
    {
        public int TrackId { get; set; }
        public TrackModel WF_Track { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public List<TrackMaxDaysDetailModel> WF_TrackMaxDaysDetail { get; set; } = new List<TrackMaxDaysDetailModel>();
    }

    /// <summary>A step of an additional track (WF_TrackMaxDaysDetail).</summary>
    public partial class TrackMaxDaysDetailModel
    {
        public int TrackMaxDaysDetailId { get; set; }
        public int TrackMaxDaysId { get; set; }
        public int StepNumber { get; set; }
        public int? UserTypeId { get; set; }
        public int? UserId { get; set; }
        public bool Skippable { get; set; }
        public string UserTypeName { get; set; }
        /// <summary>The step's choice in the form: "userType,userId,skippable".</summary>
        public string UniqueId { get; set; }
    }
}
