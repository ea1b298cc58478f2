// Stand-in for ASP.NET SignalR (Microsoft.AspNet.SignalR.Core): the files import Microsoft.AspNet.SignalR.Messaging but
// call nothing in it; this marker only makes the namespace exist.
namespace Microsoft.AspNet.SignalR.Messaging
{
    internal static class NamespaceMarker
    {
    }
}
