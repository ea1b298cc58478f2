/*
 * Hosts a reporting REST service whose configuration is built once by the static constructor and
 * shared by every controller instance. Storage is file-backed, and report resolution goes to
 * MyResolverConsolidatedReport.
 */
using System.Web.Http;
using Telerik.Reporting.Services;
using Telerik.Reporting.Services.WebApi;
using System.Web.Http.Cors;
using Telerik.Reporting.Cache.File;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    public class ReportConsolidatedServiceController : ReportsControllerBase
    {
        private static readonly ReportServiceConfiguration ConfigurationInstance;
        static ReportConsolidatedServiceController()
        {
            // Refer here for further details: telerik.com/reporting/html5-report-viewer/rest-service-configuration

            // Initialize the service configuration
            ConfigurationInstance = new ReportServiceConfiguration
            {
                HostAppId = "Html5DemoApp",
                Storage = new FileStorage(),
                ReportResolver = new MyResolverConsolidatedReport()
            };
        }
    
        public ReportConsolidatedServiceController()
        {
            // Each per-request instance reuses the shared configuration rather than building its
            // own.
            this.ReportServiceConfiguration = ConfigurationInstance;
        }
    }
}
