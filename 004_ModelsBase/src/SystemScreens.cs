namespace Models.Base
{
    /// <summary>
    /// Privilege codes of system screens that the controllers check as plain numbers (a block from 1951 in the
    /// security tables).
    /// </summary>
    public static class SystemScreens
    {
        public const int ReportSettingFilter = 1951;
        public const int SyncServiceConfigParameter = 1952;
        public const int SyncServiceConfigParameterSave = 1953;
        public const int BranchLicense = 1954;
        public const int BranchLicenseSave = 1955;
    }
}
