using System;
using System.Web;
using System.Web.Mvc;
using BLL.Base;
using ERPWeb.Helper;

namespace ERPWeb
{
    /// <summary>
    /// Lets an action run only for a signed-in outside user (Session["ForeignerLoggedUser"]); anyone else is sent to the
    /// foreigner login of the branch chosen in this session.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class MyAuthorizeForeignerAttribute : AuthorizeAttribute
    {
        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            return httpContext.Session?["ForeignerLoggedUser"] != null;
        }

        protected override void HandleUnauthorizedRequest(AuthorizationContext filterContext)
        {
            var request = filterContext.HttpContext.Request;
            if (request.IsAjaxRequest())
            {
                filterContext.Result = new RedirectResult("~/ForeignerLogin/RedirectToLogin");
                return;
            }
            var branch = CommonHelper.CurrentForeignerSelectedBranch;
            filterContext.Result = new RedirectResult(branch == null ? "~/ForeignerLogin/Index"
                : "~/ForeignerLogin/Index?branch=" + HttpUtility.UrlEncode(EncryptionManager.Encrypt(branch.BranchId.ToString())));
        }
    }
}
