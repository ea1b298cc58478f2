/*
 * Exposes the reporting REST service; every controller instance shares one static configuration
 * that keeps service state in file storage and resolves reports through MyResolver.
 */
using Telerik.Reporting.Cache.File;
using Telerik.Reporting.Services;
using Telerik.Reporting.Services.WebApi;

namespace ERPWeb.Controllers
{
    public class ReportsController : ReportsControllerBase
    {
        private static readonly ReportServiceConfiguration configurationInstance =
            new ReportServiceConfiguration
            {
                HostAppId = "Html5DemoApp",
                Storage = new FileStorage(),
                ReportResolver = new MyResolver()
            };

        public ReportsController()
        {
            this.ReportServiceConfiguration = configurationInstance;
        }
    }
}
