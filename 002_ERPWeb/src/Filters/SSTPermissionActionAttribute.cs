using System;
using System.Linq;
using System.Net;
using System.Web.Mvc;
using ERPWeb.Helper;

namespace ERPWeb
{
    /// <summary>
    /// Lets the action run only for a signed-in user who holds one of the privileges; a user without any of them gets the
    /// unauthorized page (an ajax call gets 403), one not signed in goes to the login page.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class SSTPermissionActionAttribute : ActionFilterAttribute
    {
        public int[] SecurityPrivilegeIDs { get; set; }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            bool isAjax = filterContext.HttpContext.Request.IsAjaxRequest();
            if (filterContext.HttpContext.Session?["LoggedUser"] == null)
            {
                filterContext.Result = isAjax ? (ActionResult)new HttpStatusCodeResult(HttpStatusCode.Unauthorized) : new RedirectResult(CommonHelper.LoginUrl);
                return;
            }
            if (SecurityPrivilegeIDs != null && !SecurityPrivilegeIDs.Any(AppBranchProperties.CheckAuthorization))
            {
                filterContext.Result = isAjax ? (ActionResult)new HttpStatusCodeResult(HttpStatusCode.Forbidden) : new ViewResult { ViewName = "Security/UnAuthorized" };
                return;
            }
            base.OnActionExecuting(filterContext);
        }
    }
}
