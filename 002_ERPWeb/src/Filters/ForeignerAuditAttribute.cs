using System;
using System.Web.Mvc;
using BLL.Base;
using ERPWeb.Helper;
using Models.Base;

namespace ERPWeb
{
    /// <summary>
    /// The outside user's counterpart of <see cref="AuditAttribute"/>: writes which signed-in foreigner opened which action,
    /// from where, to the application log, while the branch has auditing on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class ForeignerAuditAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            try
            {
                var user = CommonHelper.CurrentForeignerLoggedUser;
                var appSettings = filterContext.HttpContext.Application["AppSettings"] as AppSettings;
                if (user != null && appSettings != null && appSettings.AuditingDataEnabled)
                {
                    var request = filterContext.HttpContext.Request;
                    string ipAddress = request.ServerVariables["remote_addr"] ?? request.UserHostAddress;
                    LogInterface.WriteLog($"Foreigner {user.ForeignerUserCode} {user.Email} {request.HttpMethod} {request.RawUrl} from {ipAddress}", LogInterface.LogCategory.Information, "Audit", false);
                }
            }
            catch (Exception)
            {
            }
            base.OnActionExecuting(filterContext);
        }
    }
}
