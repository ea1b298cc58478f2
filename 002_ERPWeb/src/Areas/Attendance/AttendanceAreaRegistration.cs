/*
 * Registers the Attendance MVC area and maps its default route, so that URLs shaped as
 * Attendance/{controller}/{action}/{id} reach this area's controllers.
 */
using System.Web.Mvc;

namespace ERPWeb.Areas.Attendance
{
    public class AttendanceAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get { return "Attendance"; }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // The controller part has no default and must be given; the action falls back to Index
            // and the id may be left out.
            context.MapRoute(
                "Attendance_default",
                "Attendance/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
