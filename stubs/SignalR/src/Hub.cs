// Stand-in for ASP.NET SignalR's Hub (Microsoft.AspNet.SignalR.Core): a hub whose Clients.All sends any client call,
// under the hub's class name, to every page connected through ~/signalr (see RouteExtensions).
namespace Microsoft.AspNet.SignalR
{
    public abstract class Hub
    {
        protected Hub()
        {
            Clients = new Hubs.HubConnectionContext(GetType().Name);
        }

        public Hubs.HubConnectionContext Clients { get; set; }
    }
}
