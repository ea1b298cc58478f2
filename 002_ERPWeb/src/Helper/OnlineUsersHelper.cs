using System.Collections.Generic;
using System.Web;
using Models.Common;

namespace ERPWeb.Helper
{
    /// <summary>The list of online sessions, shared by the whole application (key "UserCode_SessionID").</summary>
    public static class OnlineUsersHelper
    {
        private const string OnlineUsersKey = "OnlineUsers";

        public static Dictionary<string, OnlineUsersModel> GetOnlineUsers()
        {
            var application = HttpContext.Current.Application;
            application.Lock();
            try
            {
                var onlineUsers = application[OnlineUsersKey] as Dictionary<string, OnlineUsersModel>;
                return onlineUsers == null ? new Dictionary<string, OnlineUsersModel>() : new Dictionary<string, OnlineUsersModel>(onlineUsers);
            }
            finally { application.UnLock(); }
        }

        public static void SetOnlineUsers(Dictionary<string, OnlineUsersModel> onlineUsers)
        {
            var application = HttpContext.Current.Application;
            application.Lock();
            application[OnlineUsersKey] = onlineUsers;
            application.UnLock();
        }
    }
}
