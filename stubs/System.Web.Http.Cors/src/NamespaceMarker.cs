// Stand-in for ASP.NET Web API CORS (Microsoft.AspNet.WebApi.Cors): the files import the namespace System.Web.Http.Cors but call nothing in it;
// this marker only makes the namespace exist.
namespace System.Web.Http.Cors
{
    internal static class NamespaceMarker
    {
    }
}
