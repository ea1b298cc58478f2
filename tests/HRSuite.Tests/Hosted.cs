using System.IO;
using System.Web;

namespace HRSuite.Tests
{
    /// <summary>A request's context whose Server maps the site's folders (Server.MapPath) under the temporary folder.</summary>
    internal class Hosted : HttpContextWrapper
    {
        public Hosted(HttpContext context) : base(context) { }
        public override HttpServerUtilityBase Server => new SiteFolder();

        private class SiteFolder : HttpServerUtilityBase
        {
            public override string MapPath(string path) => Path.Combine(Path.GetTempPath(), path.TrimStart('~', '/'));
        }
    }
}
