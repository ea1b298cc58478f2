using System;
using System.Web;

namespace NotificationServiceWeb.Global
{
    /// <summary>Application-wide values that Global.asax sets at start.</summary>
    public static class AppGlobals
    {
        /// <summary>The SQL Server connection string that Application_Start put in Application["AppConnection"].</summary>
        public static string GetConnectionString(HttpContextBase context)
        {
            return Convert.ToString(context.Application["AppConnection"]);
        }
    }
}
