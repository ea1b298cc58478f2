/*
 * Hosts the Telerik Reporting REST service for the penalty request details report. All instances
 * share one static configuration that caches with file storage and resolves reports through
 * MyResolveReportReportPenaltyRequest.
 */
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Telerik.Reporting.Services;
using Telerik.Reporting.Services.WebApi;
using Telerik.Reporting.Cache.File;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ReportPenaltyRequestDetailsController : ReportsControllerBase
    {
        static readonly ReportServiceConfiguration ConfigurationInstance =
          new ReportServiceConfiguration
          {
              
              HostAppId = "Html5DemoApp",
              Storage = new FileStorage(),
              ReportResolver = new MyResolveReportReportPenaltyRequest()
          };

        public ReportPenaltyRequestDetailsController()
        {
            // Each controller instance reuses the shared configuration instead of building its
            // own.
            this.ReportServiceConfiguration = ConfigurationInstance;
        }
    }
}
