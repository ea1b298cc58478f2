using System;

namespace Models.WorkFlow
{
    /// <summary>The printed time permission request's fields.</summary>
    public partial class PermissionRequestReportMode
    {
        public long PermissionRequestId { get; set; }
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public int? TimePermissionCode { get; set; }
        public string TimePermissionName { get; set; }
        public DateTime? PermissionsDate { get; set; }
        public string PermissionsDateHijri { get; set; }
        public DateTime? TimeFrom { get; set; }
        public DateTime? TimeTo { get; set; }
        public int? TotalMinutes { get; set; }
        public string Reason { get; set; }
        public string TrackName { get; set; }
        public DateTime? AddDate { get; set; }
    }

    /// <summary>The printed vacation request's fields (one row per vacation of the request's unit).</summary>
    public partial class VacationRequestReportModel
    {
        public long CombinedVacationsRequestId { get; set; }
        public double? UnitNumber { get; set; }
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public int? VacationTypeId { get; set; }
        public string VacationTypeName { get; set; }
        public DateTime? FromDate { get; set; }
        public string FromDateHijri { get; set; }
        public DateTime? ToDate { get; set; }
        public string ToDateHijri { get; set; }
        public double? DaysCount { get; set; }
        public string TrackName { get; set; }
        public DateTime? AddDate { get; set; }
    }
}
