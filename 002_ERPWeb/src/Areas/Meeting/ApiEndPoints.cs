/*
 * Holds the route paths of the meeting API. Most entities get a pair: a base path such as "Type"
 * and a search path such as "Type/TypeSearch". Four more routes cover lookups by meeting or
 * member. Each property is a getter that returns a fixed string.
 */
namespace ERPWeb.Areas.Meeting
{
    public static class ApiEndPoints
    {
        /// <summary>
        /// These interpolated strings have no placeholders, so each one gives the same text as a
        /// plain literal.
        /// </summary>
        public static string TopicSearch => $"Topic/TopicSearch";
        public static string Topic => $"Topic";

        public static string Type => $"Type";
        public static string TypeSearch => $"Type/TypeSearch";

        public static string Place => $"Place";
        public static string PlaceSearch => $"Place/PlaceSearch";

        /// <summary>
        /// The property is named gMember, but it returns the plain "Member" path.
        /// </summary>
        public static string gMember => $"Member";
        public static string MemberSearch => $"Member/MemberSearch";

        public static string MemberCategory => $"MemberCategory";
        public static string MemberCategorySearch => $"MemberCategory/MemberCategorySearch";

        public static string Branch => $"Branch";
        /// <summary>
        /// The property name and the route differ: the action segment is MeetingBranchSearch, not
        /// BranchSearch.
        /// </summary>
        public static string BranchSearch => $"Branch/MeetingBranchSearch";

        public static string Meeting => $"Meeting";
        public static string MeetingSearch => $"Meeting/MeetingSearch";

        public static string MemberType => $"MemberType";
        public static string MemberTypeSearch => $"MemberType/MemberTypeSearch";

        public static string GetAllMeetingSecretaries => "Member/GetAllMeetingSecretaries";
        public static string GetNextMeetingNo => "Meeting/GetNextMeetingNo";
        public static string GetTopicByMeetingCode => "Topic/GetTopicByMeetingCode";
        public static string GetMeetingMemberByMeetingCode => "Member/GetMeetingMemberByMeetingCode";
    }
}
