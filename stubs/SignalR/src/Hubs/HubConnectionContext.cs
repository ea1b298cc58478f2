// Stand-in for ASP.NET SignalR's HubConnectionContext (Microsoft.AspNet.SignalR.Core): All accepts any client method call
// (e.g. Clients.All.updateWorkFlowNotifications(data)); no client is connected, so the call is dropped.
using System.Dynamic;

namespace Microsoft.AspNet.SignalR.Hubs
{
    public class HubConnectionContext
    {
        public dynamic All { get; } = new ClientProxy();

        private class ClientProxy : DynamicObject
        {
            public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
            {
                result = null;
                return true;
            }
        }
    }
}
