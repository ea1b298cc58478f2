// Stand-in for ASP.NET SignalR's IConnectionManager (Microsoft.AspNet.SignalR.Core).
namespace Microsoft.AspNet.SignalR.Infrastructure
{
    public interface IConnectionManager
    {
        IHubContext GetHubContext<T>() where T : Hub;
    }
}
