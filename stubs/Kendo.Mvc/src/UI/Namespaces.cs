// Stand-in for Telerik UI for ASP.NET MVC (Kendo.Mvc): the files import Kendo.Mvc.UI.Fluent and
// Kendo.Mvc.UI.Extensions but call nothing in them (their HTML helpers are not part of the stand-in);
// these markers only make the namespaces exist.
namespace Kendo.Mvc.UI.Fluent
{
    internal static class NamespaceMarker { }
}

namespace Kendo.Mvc.UI.Extensions
{
    internal static class NamespaceMarker { }
}
