namespace Models.WorkFlow
{
    /// <summary>Menu and privilege codes of workflow screens that the screens name as Menu.&lt;Module&gt;.&lt;Screen&gt;.</summary>
    public static class Menu
    {
        /// <summary>The main menus (the module a screen belongs to).</summary>
        public enum MainMenu
        {
            WorkFlow = 40001
        }

        /// <summary>The workflow screens.</summary>
        public enum WorkFlow
        {
            ConslidatedPurchases = 40002,
            ConslidatedPurchasesRequestCancel = 40003
        }
    }
}
