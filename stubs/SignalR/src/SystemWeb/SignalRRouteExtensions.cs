// Stand-in for ASP.NET SignalR's start under System.Web (SignalRRouteExtensions.MapHubs, Microsoft.AspNet.SignalR.SystemWeb):
// maps ~/signalr to the hubs' endpoint, as the real start does, without an OWIN host.
using Microsoft.AspNet.SignalR.SystemWeb;

namespace System.Web.Routing
{
    public static class SignalRRouteExtensions
    {
        /// <summary>Maps the hubs' route (~/signalr/...); call it before the site's own routes.</summary>
        public static RouteBase MapHubs(this RouteCollection routes)
        {
            var route = new HubRoute("signalr");
            routes.Add("signalr.hubs", route);
            return route;
        }
    }
}
