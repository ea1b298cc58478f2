namespace Models.Base
{
    /// <summary>
    /// Privilege codes of security screens named through SecurityPrivilegeIDs (a block from 1961 in the
    /// security tables).
    /// </summary>
    public enum SecurityPrivilegeIDs
    {
        RegisterHistory = 1961
    }
}
