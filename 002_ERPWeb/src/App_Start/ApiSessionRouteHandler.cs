namespace ERPWeb.App_Start
{
    using System.Linq;
    using System.Web;
    using System.Web.Http.WebHost;
    using System.Web.Routing;
    using System.Web.SessionState;

    /// <summary>
    /// The areas' report services (their <c>api/</c> routes) read the signed-in user and the branch from the session. Mono's
    /// ASP.NET gives a session only to a handler that asks for it (it ignores SetSessionStateBehavior), so the Web API
    /// routes hand their requests to a handler that does.
    /// </summary>
    public class ApiSessionRouteHandler : HttpControllerRouteHandler
    {
        public static void Apply(RouteCollection routes)
        {
            foreach (var route in routes.OfType<Route>().Where(r => r.RouteHandler is HttpControllerRouteHandler))
                route.RouteHandler = new ApiSessionRouteHandler();
        }

        protected override IHttpHandler GetHttpHandler(RequestContext requestContext) => new SessionHandler(requestContext.RouteData);

        private class SessionHandler : HttpControllerHandler, IRequiresSessionState
        {
            public SessionHandler(RouteData routeData) : base(routeData) { }
        }
    }
}
