namespace Models.Base
{
    public static partial class SecurityPrivilege
    {
        // The inventory's stocktaking screen.
        public const int StockTaking_View = 43003;
        public const int StockTaking_Add = 43004;
        public const int StockTaking_Edit = 43005;
        public const int StockTaking_Delete = 43006;
    }
}
