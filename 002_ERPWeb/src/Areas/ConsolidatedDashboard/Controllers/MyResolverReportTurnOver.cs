/*
 * Resolves the turnover report for the Telerik report service. It loads the XML definition named
 * before the '?', reads year and month from the first query value, and fills the report with
 * TurnOverDepartmentReportModel rows from TurnOverReportRepository. The report covers every branch
 * that BranchRepository returns, and GetReportDefinitionPath keeps the definition under the
 * application folder.
 */
using BLL.Common;
using BLL.ConsolidatedDashboard;
using ERPWeb.Helper;
using Models.Base;
using Models.ConsolidatedDashboard;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using Telerik.Reporting.Services.Engine;
using Telerik.Reporting.XmlSerialization;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    public class MyResolverReportTurnOver : Telerik.Reporting.Services.Engine.IReportResolver
    {
        public Telerik.Reporting.ReportSource Resolve(string report)
        {
            var reportname = report.Split('?')[0];
            string fileName_ = GetReportDefinitionPath(reportname);
            Telerik.Reporting.Report RD;
            using (FileStream fs = new FileStream(fileName_, FileMode.Open, FileAccess.Read))
            {
                ReportXmlSerializer xmlSerializer = new ReportXmlSerializer();
                RD = (Telerik.Reporting.Report)xmlSerializer.Deserialize(fs);
            }
            // Any resolved path containing "_AR" (case-sensitive, anywhere in the full path)
            // selects Arabic for both repositories; every other path selects English.
            var language = fileName_.Contains("_AR") ? Languages.Arabic : Languages.English;

            var dt = report.Split('?')[1];
            // The value must start with two '+'-separated integers, e.g. "2024+6" for June 2024;
            // any further parts are ignored, and fewer parts throw IndexOutOfRangeException.
            var val = dt.Split('&')[0].Split('=')[1];
            var reportYear = Convert.ToInt32(val.Split('+')[0]);
            var reportMonth = Convert.ToInt32(val.Split('+')[1]);

            var branchRepo = new BranchRepository(CommonHelper.AppConnectionString, CommonHelper.ClientCode, language);
            // The request carries no branch filter, so all branch codes are always passed.
            var branchCodeList = branchRepo.GetBranchCodes();

            var repo = new TurnOverReportRepository(CommonHelper.AppConnectionString, CommonHelper.BranchAppConnection, CommonHelper.ClientCode, language);
            List<TurnOverDepartmentReportModel> dataSource = repo.GetTurnOverReport(reportYear, reportMonth, branchCodeList);

            RD.DataSource = dataSource;

            Telerik.Reporting.InstanceReportSource reportSource = new Telerik.Reporting.InstanceReportSource();
            reportSource.ReportDocument = RD;
            return reportSource;
        }

        private static string GetReportDefinitionPath(string reportName)
        {
            // The normalized path must start with the application folder plus a separator;
            // otherwise UnauthorizedAccessException is thrown before any file is opened.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(CommonHelper.ApplicationPath) ? "." : CommonHelper.ApplicationPath);
            string fullPath = Path.GetFullPath(Path.Combine(basePath, reportName));
            string baseWithSeparator = basePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(baseWithSeparator, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("Report definition must be located under the application folder.");
            }
            return fullPath;
        }


    }
}
