// Stand-in for ASP.NET SignalR's GlobalHost (Microsoft.AspNet.SignalR.Core): the connection manager that hands out hub contexts.
namespace Microsoft.AspNet.SignalR
{
    public static class GlobalHost
    {
        public static Infrastructure.IConnectionManager ConnectionManager { get; } = new Infrastructure.ConnectionManager();
    }
}
