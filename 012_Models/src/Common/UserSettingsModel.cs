using System.Collections.Generic;

namespace Models.Common
{
    /// <summary>The signed-in user's own settings: image, default page, default page of each main menu, favourite menus and e-mail notifications.</summary>
    public class UserSettingsModel
    {
        public int SecurityUserCode { get; set; }
        public string UserImage { get; set; }
        public int? DefaultMenuCode { get; set; }
        public List<SecurityUserDefaultMenuModel> DefaultPagesForParentMenu { get; set; } = new List<SecurityUserDefaultMenuModel>();
        public List<SecurityUserFavoriteMenuModel> UserFavoriteMenus { get; set; } = new List<SecurityUserFavoriteMenuModel>();
        public List<SecurityUserEmailNotificationModel> UserEmailNotifications { get; set; } = new List<SecurityUserEmailNotificationModel>();
    }
}
