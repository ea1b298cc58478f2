/*
 * Reports Web API controller for promotion requests. Every instance shares one static
 * configuration that keeps rendered output in file storage and passes report strings to
 * MyResolveReportPromotionRequest.
 */
using Telerik.Reporting.Cache.File;
using Telerik.Reporting.Services;
using Telerik.Reporting.Services.WebApi;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class ReportPromotionRequestDetailsController : ReportsControllerBase
    {
        /// <summary>
        /// Built once per app domain, so one resolver instance serves all requests.
        /// </summary>
        static readonly ReportServiceConfiguration ConfigurationInstance =
            new ReportServiceConfiguration
            {
                HostAppId = "Html5DemoApp",
                Storage = new FileStorage(),
                ReportResolver = new MyResolveReportPromotionRequest()
            };

        public ReportPromotionRequestDetailsController()
        {
            this.ReportServiceConfiguration = ConfigurationInstance;
        }
    }
}
