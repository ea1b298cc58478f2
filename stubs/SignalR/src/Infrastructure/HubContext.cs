// Stand-in for ASP.NET SignalR's hub context (Microsoft.AspNet.SignalR.Core).
namespace Microsoft.AspNet.SignalR.Infrastructure
{
    public class HubContext : IHubContext
    {
        public Hubs.HubConnectionContext Clients { get; } = new Hubs.HubConnectionContext();
    }
}
