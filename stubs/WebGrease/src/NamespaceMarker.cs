// Stand-in for WebGrease / Microsoft Ajax Minifier (Microsoft.Ajax.Utilities): the files import the namespace Microsoft.Ajax.Utilities but call nothing in it;
// this marker only makes the namespace exist.
namespace Microsoft.Ajax.Utilities
{
    internal static class NamespaceMarker
    {
    }
}
