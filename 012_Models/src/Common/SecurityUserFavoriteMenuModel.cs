namespace Models.Common
{
    /// <summary>A menu on the user's favourites (table SecurityUserFavoriteMenu); IsSelected marks it on the settings form.</summary>
    public class SecurityUserFavoriteMenuModel
    {
        public int SecurityUserCode { get; set; }
        public int SystemMenuCode { get; set; }
        public int OrderNo { get; set; }
        public bool IsSelected { get; set; }
    }
}
