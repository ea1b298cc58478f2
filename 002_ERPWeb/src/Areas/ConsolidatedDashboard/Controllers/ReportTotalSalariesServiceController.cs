/*
 * Hosts the Telerik reporting web service for the total salaries report. One static configuration,
 * using file storage and MyResolverReportTotalSalaries, is built once and assigned by every
 * controller instance, so all requests share the same storage and resolver.
 */
using System.Net.Http;
using System.Web;
using System.Web.Mvc;
using Telerik.Reporting;
using Telerik.Reporting.Cache.File;
using Telerik.Reporting.Services;
using Telerik.Reporting.Services.WebApi;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    public class ReportTotalSalariesServiceController : Telerik.Reporting.Services.WebApi.ReportsControllerBase
    {
        static readonly ReportServiceConfiguration ConfigurationInstance =
            new Telerik.Reporting.Services.ReportServiceConfiguration
            {
                HostAppId = "Html5DemoApp",
                Storage = new FileStorage(),
                ReportResolver = new MyResolverReportTotalSalaries()
            };

        public ReportTotalSalariesServiceController()
        {
            // Without this assignment the base controller would have no resolver or storage to
            // serve reports with.
            this.ReportServiceConfiguration = ConfigurationInstance;
        }
    }
}
