/*
 * Exposes a Telerik Web API report service for presidents' evaluation category reports. Its
 * resolver loads the definition from a path confined to the application folder and reads five
 * positional parameters. When the section goal code and language id are both non-zero, it binds
 * the repository's data for the date range and goal code. The static configuration is shared by
 * every controller instance.
 */
using System;
using BLL.Dashboard.Appraisal;
using ERPWeb.Helper;
using Models.Base;
using Telerik.Reporting;
using Telerik.Reporting.Cache.File;
using Telerik.Reporting.Services;
using Telerik.Reporting.Services.Engine;
using Telerik.Reporting.Services.WebApi;
using Telerik.Reporting.XmlSerialization;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    public class ReportEvaluationPresidentsServiceController : ReportsControllerBase
    {
    
        static readonly ReportServiceConfiguration ConfigurationInstance =
            new ReportServiceConfiguration
            {
                HostAppId = "Html5DemoApp",
                Storage = new FileStorage(),
                ReportResolver = new MyResolverEvaluationPresidentsService()
            };

        public ReportEvaluationPresidentsServiceController()
            : base()
        {
            this.ReportServiceConfiguration = ConfigurationInstance;
        }
    }
    public class MyResolverEvaluationPresidentsService : IReportResolver
    {
        public ReportSource Resolve(string report)
        {
            string reportPath = report.Split('?')[0];
            string fullPath = GetReportFullPath(reportPath);
            Report reportXmlSerializer;
            using (var fs = new System.IO.FileStream(fullPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                ReportXmlSerializer xmlSerializer = new ReportXmlSerializer();
                reportXmlSerializer = (Report)xmlSerializer.Deserialize(fs);
            }

            var parameters = report.Split('?')[1];
            var parameters1 = parameters.Split('&')[0].Split('=')[1];
            // All five tokens are parsed before the zero check, and the goal code is required.
            // "R?x=2+15+F+T+7" yields langId 2, sectionGoalCode 15, fromDate "F", toDate "T" and
            // GoalCode 7, while an empty fifth token makes Convert.ToInt32 throw FormatException.
            int langId = Convert.ToInt32(parameters1.Split('+')[0]);
            int sectionGoalCode = Convert.ToInt32(parameters1.Split('+')[1]);
            string fromDate = parameters1.Split('+')[2];
            string toDate = parameters1.Split('+')[3];
            int GoalCode = Convert.ToInt32(parameters1.Split('+')[4]);
            // If either value is zero, the definition is returned unbound and the repository is
            // never queried.
            if (sectionGoalCode != 0 && langId != 0)
            {
                EmployeeEvaluationCategoryRepository dashboardRepository = new(CommonHelper.BranchAppConnection, Languages.Arabic);
                var viewModel = dashboardRepository.GetEmployeeEvaluationPresidentsCategoryReport(sectionGoalCode, langId, fromDate, toDate, GoalCode);
             
                reportXmlSerializer.DataSource = viewModel;
            }
            return new InstanceReportSource { ReportDocument = reportXmlSerializer };
        }

        /// <summary>
        /// Uses the same containment check as the other resolvers. Path.GetFullPath normalizes the
        /// combined path, so '..' segments are resolved before the case-insensitive prefix
        /// comparison.
        /// </summary>
        private static string GetReportFullPath(string reportPath)
        {
            string basePath = System.IO.Path.GetFullPath(string.IsNullOrEmpty(CommonHelper.ApplicationPath) ? "." : CommonHelper.ApplicationPath);
            string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, reportPath));
            string baseWithSeparator = basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + System.IO.Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(baseWithSeparator, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("Report path is outside the application folder.");
            }
            return fullPath;
        }
    }
}
