namespace Models.Base
{
    /// <summary>
    /// The kind of a privilege (SecurityPrivilege.PrivilegeType): opening a menu's screen, or one of the
    /// actions listed under it.
    /// </summary>
    public enum Privilage : byte
    {
        Screen = 1,
        List = 2
    }
}
