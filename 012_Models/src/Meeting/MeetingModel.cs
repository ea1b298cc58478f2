using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models.Meeting
{
    /// <summary>A meeting, as the meeting service keeps it; its topics and members are read by the meeting's code.</summary>
    public class MeetingModel
    {
        public int? MeetingCode { get; set; }

        /// <summary>The meeting's number, the next free one (GetNextMeetingNo) for a new meeting.</summary>
        public string MeetingNo { get; set; }

        [Required]
        public DateTime? MeetingDate { get; set; }

        public int? TypeCode { get; set; }

        public int? PlaceCode { get; set; }

        public int? BranchCode { get; set; }

        public int? SecretaryCode { get; set; }

        public string Notes { get; set; }

        /// <summary>The meeting's branches, topics, members and member categories; each row carries the meeting's code.</summary>
        public List<MeetingBranchModel> MeetingBranchs { get; set; } = new List<MeetingBranchModel>();

        public List<MeetingTopicModel> MeetingTopics { get; set; } = new List<MeetingTopicModel>();

        public List<MeetingMemberModel> MeetingMembers { get; set; } = new List<MeetingMemberModel>();

        public List<MeetingCategoryModel> MeetingCategories { get; set; } = new List<MeetingCategoryModel>();
    }

    /// <summary>A branch a meeting is held for.</summary>
    public class MeetingBranchModel
    {
        public int MeetingCode { get; set; }

        public int BranchCode { get; set; }
    }

    /// <summary>A topic on a meeting's agenda.</summary>
    public class MeetingTopicModel
    {
        public int MeetingCode { get; set; }

        public int TopicCode { get; set; }
    }

    /// <summary>A member invited to a meeting.</summary>
    public class MeetingMemberModel
    {
        public int MeetingCode { get; set; }

        public int MemberCode { get; set; }
    }

    /// <summary>A member category invited to a meeting.</summary>
    public class MeetingCategoryModel
    {
        public int MeetingCode { get; set; }

        public int MemberCategoryCode { get; set; }
    }
}
