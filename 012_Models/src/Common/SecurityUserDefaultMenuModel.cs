namespace Models.Common
{
    /// <summary>The page a user opens first under one main menu (table SecurityUserDefaultMenu).</summary>
    public class SecurityUserDefaultMenuModel
    {
        public int SecurityUserCode { get; set; }
        public int ParentMenuCode { get; set; }
        public int? DefaultMenuCode { get; set; }
    }
}
