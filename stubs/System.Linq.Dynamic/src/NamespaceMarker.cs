// Stand-in for Dynamic LINQ (the System.Linq.Dynamic package): the files import the namespace System.Linq.Dynamic but call nothing in it;
// this marker only makes the namespace exist.
namespace System.Linq.Dynamic
{
    internal static class NamespaceMarker
    {
    }
}
