namespace ERPWeb
{
    /// <summary>
    /// Codes the controllers of the web application name through Enums.X: privilege codes of the system
    /// screens (a block from 1901 in the security tables) and the categories of the configuration parameters.
    /// </summary>
    public static partial class Enums
    {
        public enum Permissions
        {
            SystemMenuModule_View = 1901,
            SystemMenuModule_Edit = 1902,
            SystemSecurityConfig_View = 1903,
            SystemSecurityConfig_Edit = 1904,
            KPIItemActionBlock = 1905
        }

        public enum ConfigParameterCategory
        {
            System = 1,
            SystemConfig = 2
        }
    }
}
