namespace ERPWeb
{
    public static partial class Enums
    {
        /// <summary>Privilege codes of the system pages (the block of Enums.Permissions, from 1906).</summary>
        public static partial class SystemPages
        {
            public const int SystemConfigView = 1906;
            public const int SystemConfigEdit = 1907;
        }
    }
}
