using System.Collections.Generic;

namespace Models.Common
{
    public partial class LoggedUser
    {
        /// <summary>The top menus (modules) the user holds, for the screens that pick a module.</summary>
        public List<SystemMenuModel> MainMenuList { get; set; } = new List<SystemMenuModel>();
    }
}
