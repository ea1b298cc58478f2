// Stand-in for ASP.NET SignalR's connection manager (Microsoft.AspNet.SignalR.Core): one context a hub type.
using System;
using System.Collections.Concurrent;

namespace Microsoft.AspNet.SignalR.Infrastructure
{
    public class ConnectionManager : IConnectionManager
    {
        private readonly ConcurrentDictionary<Type, IHubContext> contexts = new ConcurrentDictionary<Type, IHubContext>();

        public IHubContext GetHubContext<T>() where T : Hub
        {
            return contexts.GetOrAdd(typeof(T), t => new HubContext(t.Name));
        }
    }
}
