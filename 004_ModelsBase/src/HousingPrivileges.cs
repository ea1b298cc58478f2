namespace Models.Base
{
    /// <summary>
    /// Privilege codes: each number is the code of the privilege in the security tables.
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
