/*
 * Authorization filter that checks the anti-forgery token on every request except GET against the
 * anti-forgery cookie. The token comes from a request header when present, otherwise from the
 * posted form field. Any exception from validation becomes a 400 result instead of reaching the
 * action.
 */
namespace ERPWeb.App_Start
{
    using global::Models.Base;
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class ValidateHeaderAntiForgeryToken : FilterAttribute, IAuthorizationFilter
    {
        public void OnAuthorization(AuthorizationContext filterContext)
        {
            if (filterContext == null)
                throw new ArgumentNullException(nameof(filterContext));

            var httpContext = filterContext.HttpContext;

            // GET requests pass unchecked; every other method is validated.
            if (httpContext.Request.HttpMethod == "GET")
                return;

            try
            {
                // fastcgi-mono-server, the host here, hands the header on with its underscores turned into dashes.
                var headerToken = httpContext.Request.Headers["__RequestVerificationToken"] ?? httpContext.Request.Headers["--RequestVerificationToken"];
                // A header token takes priority; the form field is read only when neither header
                // name is present.
                if (headerToken != null)
                {
                    var cookieToken = httpContext.Request.Cookies[AntiForgeryConfig.CookieName];
                    // A missing cookie is passed as null and left for Validate to reject.
                    AntiForgery.Validate(cookieToken?.Value, headerToken);
                }
                else
                {
                    var cookieToken = httpContext.Request.Cookies[AntiForgeryConfig.CookieName];
                    AntiForgery.Validate(cookieToken?.Value, httpContext.Request.Form["__RequestVerificationToken"]);
                }
            }
            catch (Exception)
            {
                // Setting Result ends the request with a 400 before the action runs; the exception
                // itself is not logged.
                filterContext.Result = new HttpStatusCodeResult(
                    HttpStatusCode.BadRequest, "Invalid anti-forgery token");
            }
        }
    }

}
