namespace Models.Base
{
    /// <summary>
    /// Privilege codes: each number is the code of the privilege in the security tables.
    /// </summary>
    public enum UserPrivileges
    {
        FinalOverTime_CalculateEmployeesOvertime = 20001,
        FinalOverTime_Save = 20002,
        FinalOverTime_SaveSignature = 20003,
        FinalOverTime_ShowIndexPage = 20004
    }
}
