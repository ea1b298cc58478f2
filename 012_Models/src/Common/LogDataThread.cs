using System.Web;

namespace Models.Common
{
    /// <summary>The request-bound values that logging needs when it runs on a background thread.</summary>
    public class LogDataThread
    {
        public HttpRequestBase HttpContext { get; set; }
        public int BranchId { get; set; }
        public int UserCode { get; set; }
        public string ConnectionString { get; set; }
        public string LoggingConnectionString { get; set; }
        public string AppConnectionString { get; set; }
    }
}
