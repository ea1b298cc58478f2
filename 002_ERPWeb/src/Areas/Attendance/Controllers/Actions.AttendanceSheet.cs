namespace ERPWeb.Areas.Attendance.Controllers
{
    /// <summary>The attendance sheet's privileges (security action codes).</summary>
    public enum Actions
    {
        ViewAttendanceSheet = 56001,
        EditAttendanceSheet = 56002
    }
}
