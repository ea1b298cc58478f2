// Stand-in for ASP.NET SignalR's HubConnectionContext (Microsoft.AspNet.SignalR.Core): All takes any client method call
// (e.g. Clients.All.updateWorkFlowNotifications(data)) and sends it, with the hub's name, to every connected page
// through the message bus.
using System.Dynamic;
using Microsoft.AspNet.SignalR.Messaging;

namespace Microsoft.AspNet.SignalR.Hubs
{
    public class HubConnectionContext
    {
        public HubConnectionContext(string hubName)
        {
            All = new ClientProxy(hubName);
        }

        public dynamic All { get; }

        private class ClientProxy : DynamicObject
        {
            private readonly string hubName;

            public ClientProxy(string hubName)
            {
                this.hubName = hubName;
            }

            public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
            {
                MessageBus.Publish(hubName, binder.Name, args);
                result = null;
                return true;
            }
        }
    }
}
