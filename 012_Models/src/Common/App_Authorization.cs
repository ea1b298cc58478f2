namespace Models.Common
{
    /// <summary>Privileges of the application's own screens (SecurityPrivilege codes).</summary>
    public enum App_Authorization
    {
        RebootSystem = 1058
    }
}
