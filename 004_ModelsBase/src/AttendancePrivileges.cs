namespace Models.Base
{
    /// <summary>
    /// Privilege codes: each number is the code of the privilege in the security tables.
    /// </summary>
    public enum AttendancePrivileges
    {
        AddFingerprintSpace = 15001,
        EditFingerprintSpace = 15002,
        EmployeeToArea = 15003
    }
}
