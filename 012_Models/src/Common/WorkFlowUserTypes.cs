namespace Models.Common
{
    /// <summary>
    /// Workflow user types (WF_UserType.UserTypeId) that a security group may be given.
    /// </summary>
    public enum WorkFlowUserTypes
    {
        SystemAdministrator = 1,
        HrAdministrator = 2,
        ShowAttendanceReport = 3,
        ShowLeaveReport = 4
    }
}
