// Stand-in for SAP Crystal Reports for .NET: CrystalDecisions.Shared (export formats, log-on information).
namespace CrystalDecisions.Shared
{
    public enum ExportFormatType
    {
        WordForWindows = 3,
        ExcelWorkbook = 4,
        PortableDocFormat = 5
    }

    /// <summary>Named by the report classes' toolbox bitmap attribute only.</summary>
    public class ExportOptions
    {
    }

    public class ConnectionInfo
    {
        public string ServerName { get; set; }

        public string DatabaseName { get; set; }

        public string UserID { get; set; }

        public string Password { get; set; }
    }

    public class TableLogOnInfo
    {
        public TableLogOnInfo()
        {
            TableName = string.Empty;
            ConnectionInfo = new ConnectionInfo();
        }

        public string TableName { get; set; }

        public ConnectionInfo ConnectionInfo { get; set; }
    }

    /// <summary>What a viewer passes to a cached report when it asks for its cache key.</summary>
    public class RequestContext
    {
    }
}

namespace CrystalDecisions.ReportSource
{
    using System;
    using CrystalDecisions.CrystalReports.Engine;
    using CrystalDecisions.Shared;

    public interface ICachedReport
    {
        bool IsCacheable { get; set; }

        bool ShareDBLogonInfo { get; set; }

        TimeSpan CacheTimeOut { get; set; }

        ReportDocument CreateReport();

        string GetCustomizedCacheKey(RequestContext request);
    }

    public static class CachedReportConstants
    {
        public static readonly TimeSpan DEFAULT_TIMEOUT = TimeSpan.FromHours(48);
    }
}

namespace CrystalDecisions.CrystalReports.ViewerObjectModel
{
    // The designer-made report classes import this namespace and use nothing in it;
    // this marker only makes it exist.
    internal static class NamespaceMarker
    {
    }
}
