using System;
using System.Net;
using System.Web.Mvc;
using ERPWeb.Helper;

namespace ERPWeb
{
    /// <summary>
    /// Lets the action run for a signed-in user only: anyone else is sent to the login page
    /// (an ajax call gets 401, as the page it came from has to sign in again).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class SSTAuthorizationActionFilterBeforeAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (filterContext.HttpContext.Session?["LoggedUser"] == null)
            {
                if (filterContext.HttpContext.Request.IsAjaxRequest())
                    filterContext.Result = new HttpStatusCodeResult(HttpStatusCode.Unauthorized);
                else
                    filterContext.Result = new RedirectResult(CommonHelper.LoginUrl);
                return;
            }
            base.OnActionExecuting(filterContext);
        }
    }
}
