// Stand-in for ASP.NET SignalR's Hub (Microsoft.AspNet.SignalR.Core): a hub whose Clients.All takes any client call;
// with no OWIN host no browser is connected, so the calls reach nobody.
namespace Microsoft.AspNet.SignalR
{
    public abstract class Hub
    {
        public Hubs.HubConnectionContext Clients { get; set; } = new Hubs.HubConnectionContext();
    }
}
