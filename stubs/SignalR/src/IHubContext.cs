// Stand-in for ASP.NET SignalR's IHubContext (Microsoft.AspNet.SignalR.Core).
namespace Microsoft.AspNet.SignalR
{
    public interface IHubContext
    {
        Hubs.HubConnectionContext Clients { get; }
    }
}
