using System;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using Models.Base;
using Models.Common;

namespace HRSuite.Tests
{
    /// <summary>A request of the site with a user signed in, and a controller called on it.</summary>
    internal static class SignedIn
    {
        /// <summary>The site's settings in UTC.</summary>
        public static AppSettings Utc => new AppSettings { TimeZoneInfo = TimeZoneInfo.Utc };

        /// <summary>
        /// Makes the context (by default a request of http://127.0.0.1/) the current request, with a session of its own holding
        /// the user and his branch database, and the site's settings (by default only in UTC).
        /// </summary>
        public static void Begin(string session, LoggedUser user, string branch, HttpContext context = null, AppSettings settings = null)
        {
            Start(session, user, context ?? Local(), settings ?? Utc);
            HttpContext.Current.Session["BranchAppConnection"] = branch;
        }

        /// <summary>The controller on a request of http://127.0.0.1/ whose session holds only the user; given settings, the site's too.</summary>
        public static T Open<T>(T controller, LoggedUser user, AppSettings settings = null) where T : Controller
        {
            Start("test", user, Local(), settings);
            return Open(controller);
        }

        private static HttpContext Local() => new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));

        private static void Start(string session, LoggedUser user, HttpContext context, AppSettings settings)
        {
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer(session, new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            context.Session["LoggedUser"] = user;
            if (settings != null)
                context.Application["AppSettings"] = settings;
            HttpContext.Current = context;
        }

        /// <summary>The controller on the current request (or the wrapper of it given); given routes, its Url too.</summary>
        public static T Open<T>(T controller, RouteCollection routes = null, HttpContextBase wrapper = null) where T : Controller
        {
            var request = new RequestContext(wrapper ?? new HttpContextWrapper(HttpContext.Current), new RouteData());
            controller.ControllerContext = new ControllerContext(request, controller);
            if (routes != null)
                controller.Url = new UrlHelper(request, routes);
            return controller;
        }
    }

    /// <summary>The site's {area}/{controller}/{action} addresses (the test host has no web.config for routing to read).</summary>
    internal class AreaUrl : UrlHelper
    {
        public AreaUrl(RequestContext request) : base(request) { }

        public override string Action(string actionName, string controllerName, object routeValues, string protocol) =>
            protocol + "://127.0.0.1/" + new RouteValueDictionary(routeValues)["area"] + "/" + controllerName + "/" + actionName;
    }
}
