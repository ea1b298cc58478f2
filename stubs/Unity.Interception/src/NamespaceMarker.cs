// Stand-in for Unity.Interception (Unity container interception): the files import the namespace Unity.Interception.Utilities but call nothing in it;
// this marker only makes the namespace exist.
namespace Unity.Interception.Utilities
{
    internal static class NamespaceMarker
    {
    }
}
