/*
 * Builds the response for failed MVC authorization, but only when the session holds no
 * SecurityUser. It first lets the base class set its unauthorized result, then redirects: normal
 * requests go to the login page with the current path as returnurl. AJAX GET requests go to
 * login/RedirectToLogin, with the path cut off at the action name. AJAX requests using other
 * methods get only the base result.
 */
namespace NotificationServiceWeb
{
    using System;
    using NotificationServiceModels;
    using System.Web;
    using System.Web.Mvc;

    /// <summary>
    /// The attribute can be placed on classes or methods, repeated, and inherited by derived
    /// controllers.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Class | AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public sealed class MyAuthorizeAttribute : AuthorizeAttribute
    {
        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {

            if (filterContext.HttpContext.Session["SecurityUser"] == null)
            {
                base.HandleUnauthorizedRequest(filterContext);
                string requestUrl = filterContext.HttpContext.Request.Url != null ? filterContext.HttpContext.Request.Url.LocalPath : string.Empty;
                if (filterContext.HttpContext.Request.IsAjaxRequest())
                {

                    if (filterContext.HttpContext.Request.HttpMethod.ToLower() == "get")
                    {
                        var action = filterContext.ActionDescriptor.ActionName;
                        // The match ignores case and uses the first occurrence. For path
                        // "/Notifications/List/3" and action "List", the index is 15, so the
                        // redirect carries "/Notifications/".
                        var ActionNameLocation = requestUrl.IndexOf(action, StringComparison.OrdinalIgnoreCase);
                        var redirectUrl = ActionNameLocation >= 0 ? requestUrl.Remove(ActionNameLocation) : requestUrl;
                        filterContext.HttpContext.Response.Redirect(string.Format("~/login/RedirectToLogin?returnurl=" + redirectUrl));
                    }

                }
                else
                {
                    filterContext.HttpContext.Response.Redirect(string.Format("~/login?returnurl=" + requestUrl));
                }
            }
        }
    }

}
