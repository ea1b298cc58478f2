// Stand-in for Progress Telerik Reporting: the report service (Telerik.Reporting.Services, .Engine,
// .WebApi) and its cache storage (Telerik.Reporting.Cache.Interfaces, .File). The controllers derived
// from ReportsControllerBase answer GET ?report=... with the resolved report rendered as PDF by the
// stand-in renderer; the vendor's HTML5 viewer protocol is not part of the stand-in.
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using Telerik.Reporting.Cache.Interfaces;
using Telerik.Reporting.Processing;
using Telerik.Reporting.Services.Engine;

namespace Telerik.Reporting.Cache.Interfaces
{
    /// <summary>Where the report service keeps rendered documents between requests.</summary>
    public interface IStorage
    {
    }
}

namespace Telerik.Reporting.Cache.File
{
    /// <summary>Keeps the report service's documents in files (the stand-in service keeps none).</summary>
    public class FileStorage : IStorage
    {
    }
}

namespace Telerik.Reporting.Services.Engine
{
    public interface IReportResolver
    {
        ReportSource Resolve(string report);
    }
}

namespace Telerik.Reporting.Services
{
    public class ReportServiceConfiguration
    {
        public string HostAppId { get; set; }

        public IStorage Storage { get; set; }

        public IReportResolver ReportResolver { get; set; }
    }
}

namespace Telerik.Reporting.Services.WebApi
{
    using Telerik.Reporting.Services;

    public abstract class ReportsControllerBase : ApiController
    {
        public ReportServiceConfiguration ReportServiceConfiguration { get; set; }

        [HttpGet]
        public HttpResponseMessage Get(string report)
        {
            var source = ReportServiceConfiguration.ReportResolver.Resolve(report);
            if (source == null)
                return new HttpResponseMessage(HttpStatusCode.NotFound);

            var result = new ReportProcessor().RenderReport("PDF", source, null);
            var response = new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(result.DocumentBytes) };
            response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/pdf");
            return response;
        }
    }
}
