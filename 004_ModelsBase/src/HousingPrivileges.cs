namespace Models.Base
{
    /// <summary>
    /// Privilege codes: each number is the code of the privilege in the security tables. This module's
    /// codes sit in the block from 10001.
    /// </summary>
    public enum HousingPrivileges
    {
        Add = 10001,
        Delete = 10002,
        Edit = 10003,
        Save = 10004,
        Search = 10005
    }
}
