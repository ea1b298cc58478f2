namespace Models.Security
{
    /// <summary>
    /// Privilege codes of the tabs of the employee's own file (MyEmployee): each tab's data is served only to a user
    /// holding its code (SSTPermissionAction).
    /// </summary>
    public enum SecurityPermissions
    {
        ShowMyVacation = 25001,
        ShowMyLeave = 25002,
        ShowMyPermission = 25003,
        ShowMyAttendance = 25004,
        ShowAttendanceStatistics = 25005,
        ShowMySalarydetail = 25006,
        SendSalarySlip = 25007,
        ShowMyContracts = 25008,
        ShowMyPromotion = 25009,
        ShowMyQualifications = 25010,
        ShowMyHealth = 25011,
        OpenMyHealthCard = 25012,
        OpenMyComprehensiveHealthInsurance = 25013,
        ShowMyTasks = 25014,
        TeamWork = 25015
    }
}
