using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models.Meeting
{
    /// <summary>A meeting member, with the categories and branches it belongs to, as the meeting service keeps it.</summary>
    public class MemberModel
    {
        public int? MemberCode { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Arabic_Name { get; set; }

        public int? MemberTypeCode { get; set; }

        public string Email { get; set; }

        public string Mobile { get; set; }

        /// <summary>True when the member is added from a meeting's screen (the reply sends the user back there).</summary>
        public bool IsFromMeeting { get; set; }

        /// <summary>The categories whose meetings the member is secretary of.</summary>
        public List<MemberCategoryRelatedModel> CategoryRelatedSecretaries { get; set; } = new List<MemberCategoryRelatedModel>();

        /// <summary>The categories the member belongs to.</summary>
        public List<MemberCategoryRelatedModel> CategoryRelatedMembers { get; set; } = new List<MemberCategoryRelatedModel>();

        /// <summary>The branches the member belongs to.</summary>
        public List<MemberBranchRelatedModel> BranchRelatedMembers { get; set; } = new List<MemberBranchRelatedModel>();
    }

    /// <summary>A member's link to a member category.</summary>
    public class MemberCategoryRelatedModel
    {
        public int MemberCode { get; set; }

        public int MemberCategoryCode { get; set; }
    }

    /// <summary>A member's link to a branch of the meeting service.</summary>
    public class MemberBranchRelatedModel
    {
        public int MemberCode { get; set; }

        public int BranchCode { get; set; }
    }
}
