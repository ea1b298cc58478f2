using Models.Base;

namespace Models.Attendance
{
    /// <summary>The search of the attendance list screens: the quick-search filters (dates, year, nationality, religion) and the page.</summary>
    public partial class SearchAttendance : QuickSearchModel
    {
    }
}
