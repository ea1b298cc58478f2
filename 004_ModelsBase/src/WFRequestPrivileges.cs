namespace Models.Base
{
    /// <summary>
    /// Privilege codes: each number is the code of the privilege in the security tables. This module's
    /// codes sit in the block from 16001.
    /// </summary>
    public enum WFRequestPrivileges
    {
        Status = 16001
    }
}
