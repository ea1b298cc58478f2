/*
 * Tracks which users are online in a shared collection that OnlineUsersHelper loads and saves,
 * keyed as "userCode_sessionId". Before each action with a logged-in session, it looks for an
 * entry matching this user and session that is marked inactive. If it finds one, it removes the
 * entry, saves the collection and redirects to the login page. Requests to the home controller add
 * an active entry for the session if none exists. Any error is logged and the request goes on.
 */
using BLL.Base;
using Models.Base;
using ERPWeb.Helper;
using Models.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;

namespace ERPWeb
{
    public class OnlineUsersFilter : ActionFilterAttribute
    {

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            try
            {
                // Anonymous requests are neither checked nor registered.
                if (HttpContext.Current.Session["LoggedUser"] == null)
                    return;

                var loggedUser = (LoggedUser)HttpContext.Current.Session["LoggedUser"];

                var onlineUsers = OnlineUsersHelper.GetOnlineUsers();

                foreach (var item in onlineUsers.Where(x => !x.Value.Status))
                {
                    // A key such as "42_abc" gives user 42 and session "abc"; only the first two
                    // parts are read.
                    var offlineUserId = Convert.ToInt32(item.Key.Split('_')[0]);
                    var offlineUserSessionId = item.Key.Split('_')[1];
                    if (offlineUserId == loggedUser.UserCode && HttpContext.Current.Session.SessionID == offlineUserSessionId)
                    {
                        // Returns straight after saving, so the loop does not go on after the
                        // collection has changed.
                        onlineUsers.Remove(item.Key);
                        OnlineUsersHelper.SetOnlineUsers(onlineUsers);
                        filterContext.HttpContext.Response.Redirect(CommonHelper.LoginUrl);
                        return;
                    }
                }

                // Only home-controller requests register a session; other controllers only get the
                // inactive check above.
                if (filterContext.RouteData.Values["controller"].ToString().ToLower() == "home")
                {
                    var onlineUser = new OnlineUsersModel();
                    var timeZone = ((AppSettings)HttpContext.Current.Application["AppSettings"]).TimeZoneInfo;
                    var now = DateTime.Now;
                    // With no configured time zone, server local time is used.
                    if (timeZone != null)
                        now = TimeZoneInfo.ConvertTime(DateTime.UtcNow, timeZone);
                    onlineUser.FromDateTime = now;
                    onlineUser.Status = true;

                    var ip = string.Empty;
                    var pcName = string.Empty;
                    // If reading these fails, both stay empty and UserNameWin becomes "|".
                    try
                    {
                        ip = filterContext.HttpContext.Request.ServerVariables["remote_addr"] ?? filterContext.HttpContext.Request.UserHostAddress;
                        // Dns.GetHostName gives the server's host name, not the client's.
                        pcName = filterContext.HttpContext.Request.Browser.IsMobileDevice ? "Mobile" : Dns.GetHostName();
                    }
                    catch (Exception ex)
                    {
                        LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "OnlineUsersFilter", false);
                    }

                    onlineUser.UserNameWin = ip + "|" + pcName;
                    onlineUser.SelectedBranchId = loggedUser.SelectedBranchId;

                    var userId = $"{loggedUser.UserCode}_{HttpContext.Current.Session.SessionID}";
                    // An existing entry is kept, so FromDateTime stays at the first home visit.
                    if (!onlineUsers.ContainsKey(userId))
                    {
                        onlineUsers.Add(userId, onlineUser);
                        OnlineUsersHelper.SetOnlineUsers(onlineUsers);
                    }
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "OnlineUsersFilter", false);
            }
        }
    }
}
