namespace Models.Common
{
    /// <summary>
    /// An application module that a system menu entry belongs to (table SystemMenuModule).
    /// </summary>
    public class SystemMenuModuleModel
    {
        public int SystemMenuCode { get; set; }

        public int AppModuleCode { get; set; }
    }
}
