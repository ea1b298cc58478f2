// Stand-in for ASP.NET SignalR's hub route under System.Web (Microsoft.AspNet.SignalR.SystemWeb): takes every request under
// ~/signalr/ and makes no links (so MVC's Url.Action never lands on it).
using System;
using System.Web;
using System.Web.Routing;

namespace Microsoft.AspNet.SignalR.SystemWeb
{
    public class HubRoute : RouteBase, IRouteHandler
    {
        private readonly string prefix;

        public HubRoute(string path)
        {
            prefix = "~/" + path.Trim('/') + "/";
        }

        public override RouteData GetRouteData(HttpContextBase httpContext)
        {
            string path = httpContext.Request.AppRelativeCurrentExecutionFilePath + httpContext.Request.PathInfo;
            if (!path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                return null;
            var data = new RouteData(this, this);
            data.Values["operation"] = path.Substring(prefix.Length).Trim('/');
            return data;
        }

        public override VirtualPathData GetVirtualPath(RequestContext requestContext, RouteValueDictionary values)
        {
            return null;
        }

        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return new HubDispatcher((string)requestContext.RouteData.Values["operation"]);
        }
    }
}
