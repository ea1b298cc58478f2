// Stand-in for ASP.NET SignalR's hub context (Microsoft.AspNet.SignalR.Core): the clients of one hub, named as the hub's class.
namespace Microsoft.AspNet.SignalR.Infrastructure
{
    public class HubContext : IHubContext
    {
        public HubContext(string hubName)
        {
            Clients = new Hubs.HubConnectionContext(hubName);
        }

        public Hubs.HubConnectionContext Clients { get; }
    }
}
