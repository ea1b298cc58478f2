/*
 * Serves a per-month transaction-authority statistics report through the Telerik reporting web
 * service, as either a plain table or a bar chart. The controller's static constructor builds one
 * service configuration whose resolver is MyResolverTransAuthMonthsStatistics, and every
 * controller instance reuses it. On each request the resolver checks that the requested template
 * lies under the application folder and loads it from disk. It then parses a '+'-separated
 * parameter string carried in the report id and fetches monthly counts from
 * TransactionAuthoritiesReportRepository. Finally it either binds those counts to the report or
 * builds a graph over them, and wraps the report in an InstanceReportSource.
 */
using System;
using System.IO;
using System.Web;
using System.Linq;
using System.Web.Http;
using System.Collections.Generic;

using Telerik.Reporting;
using Telerik.Reporting.Services;
using Telerik.Reporting.Services.WebApi;
using Telerik.Reporting.Cache.File;
using Telerik.Reporting.Services.Engine;
using Telerik.Reporting.XmlSerialization;
using Telerik.Reporting.Cache.Interfaces;

using Models.AdminComm;
using BLL.AdminComm;

using ERPWeb.Helper;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    using Models = global::Models;
	/// <summary>
	/// Web API reporting endpoint whose only job is to attach the shared configuration to the base
	/// controller.
	/// </summary>
	public class ReportTransAuthMonthsServiceController : ReportsControllerBase
    {
        /// <summary>
        /// Runs once for the type, before the first instance exists, so the resolver and file cache
        /// are created once and shared by all requests.
        /// </summary>
        static ReportTransAuthMonthsServiceController()
		{
            ConfigurationInstance = new ReportServiceConfiguration
            {
                HostAppId = "Html5DemoApp",
                Storage = new FileStorage(),
                ReportResolver = new MyResolverTransAuthMonthsStatistics()
            };
		}

		/// <summary>
		/// A controller instance is created per request; it points the base controller at the
		/// shared configuration instead of building a new one.
		/// </summary>
		public ReportTransAuthMonthsServiceController()
		{
			this.ReportServiceConfiguration = ConfigurationInstance;
		}

		/// <summary>
		/// Assigned only in the static constructor; readonly keeps the shared configuration from
		/// being replaced afterwards.
		/// </summary>
		private static readonly ReportServiceConfiguration ConfigurationInstance;
	}

    /// <summary>
    /// The reporting service calls Resolve with the report id the viewer asked for and renders
    /// whatever ReportSource comes back.
    /// </summary>
    public class MyResolverTransAuthMonthsStatistics : IReportResolver
    {
        /// <summary>
        /// Expects an id shaped like "path?name=value&amp;...", and only the first value after '?'
        /// is read. That value holds unit codes, year, authority codes, report type and, for types
        /// other than 1, a language flag, separated by '+'. A missing '?' or too few segments
        /// throws IndexOutOfRangeException, and non-numeric fields throw FormatException.
        /// </summary>
        public ReportSource Resolve(string report)
        {
            string reportPath = report.Split('?')[0];

            var applicationPath = CommonHelper.ApplicationPath;

            var reportFullPath = System.IO.Path.Combine(applicationPath, reportPath);

            // Throws before any file is opened if the combined path resolves outside the
            // application folder; Path.Combine returns the second argument unchanged when it is
            // rooted, so an absolute path is checked here too.
            EnsureWithinFolder(applicationPath, reportFullPath);

            Report reportDoc;

            // The template is deserialized fresh on every call, so the graph added below changes
            // only this request's copy.
            using (var reportFileStream = new FileStream(reportFullPath, FileMode.Open, FileAccess.Read))
            {
                var reportXmlSerializer = new Telerik.Reporting.XmlSerialization.ReportXmlSerializer();
                reportDoc = (Report)reportXmlSerializer.Deserialize(reportFileStream);
            }

            string query = report.Split('?')[1];
            string param = query.Split('&')[0].Split('=')[1];
            string securityUnitCode = param.Split('+')[0];
            int year = Convert.ToInt32(param.Split('+')[1]);
            string authoritieCodeStr = param.Split('+')[2];
            int reportType = Convert.ToInt32(param.Split('+')[3]);

            Models.Base.Languages languages;

            // Type 1 takes the language from the template path, where "_AR" anywhere in it means
            // Arabic. Other types read a fifth segment, where exactly "AR" means Arabic and
            // anything else English.
            if (reportType == 1)
            {
                languages = reportFullPath.Contains("_AR") ? Models.Base.Languages.Arabic : Models.Base.Languages.English;
            }
            else
            {
                var lanStr = param.Split('+')[4];

                languages = lanStr == "AR" ? Models.Base.Languages.Arabic : Models.Base.Languages.English;
            }

            string[] items;
            List<int> lst;
            items = securityUnitCode.Split(',');
            lst = new List<int>();
            // The list is expected to end with a comma, because the loop stops one element short.
            // "3,7," gives [3, 7] with the empty tail skipped, while "3,7" gives only [3].
            for (int i = 0; i < items.Length - 1; i++)
            {
                lst.Add(Convert.ToInt32(items[i]));
            }

            string[] AuthCodeList;
            List<int> AuthCodeLst;
            // Parsed the same way as the unit codes, so this list also needs its trailing comma.
            AuthCodeList = authoritieCodeStr.Split(',');
            AuthCodeLst = new List<int>();

            for (int i = 0; i < AuthCodeList.Length - 1; i++)
            {
                AuthCodeLst.Add(Convert.ToInt32(AuthCodeList[i]));
            }

            if(reportType == 1)
            {
                // Type 1 binds the monthly rows straight to the report; the repository uses the
                // branch connection and the chosen language.
                TransactionAuthoritiesReportRepository reportRepository = new TransactionAuthoritiesReportRepository(CommonHelper.BranchAppConnection, languages);
                
                var lstpending = reportRepository.GetTransactionAuthStatisticsPerMonth(lst, year, AuthCodeLst, (int)Models.Base.SystemTables.Authorities);
                
                reportDoc.DataSource = lstpending;
            }

            // Type 2 fetches the same monthly rows, reshapes them with
            // GetTransactionAuthStatisticMonthChart and binds only the new graph to that result.
            // Any other type adds no data at all.
            if (reportType == 2)
            {
                TransactionAuthoritiesReportRepository reportRepository = new TransactionAuthoritiesReportRepository(CommonHelper.BranchAppConnection, languages);

                var lstpending = reportRepository.GetTransactionAuthStatisticsPerMonth(lst, year, AuthCodeLst, (int)Models.Base.SystemTables.Authorities);

                var chartResult = reportRepository.GetTransactionAuthStatisticMonthChart(lstpending);

                // A 22 cm by 8 cm graph placed at the top-left corner of its container.
                Telerik.Reporting.Graph graph1 = new Telerik.Reporting.Graph();
                graph1.Name = "graph1";
                graph1.Size = new Telerik.Reporting.Drawing.SizeU(Telerik.Reporting.Drawing.Unit.Cm((double)22.0M), Telerik.Reporting.Drawing.Unit.Cm((double)8.0M));
                graph1.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm((double)0M), Telerik.Reporting.Drawing.Unit.Cm((double)0.0M));

                graph1.DataSource = chartResult;

                GraphGroup categoryGroup1 = new GraphGroup();
                categoryGroup1.Name = "categoryGroup1";
                // Categories and series are both grouped by MonthName, so each month gets its own
                // category on the x axis.
                categoryGroup1.Groupings.Add(new Grouping("=Fields.MonthName"));

                graph1.CategoryGroups.Add(categoryGroup1);

                GraphGroup seriesGroup1 = new GraphGroup();
                seriesGroup1.Name = "seriesGroup1";
                seriesGroup1.Groupings.Add(new Grouping("=Fields.MonthName"));

                graph1.SeriesGroups.Add(seriesGroup1);

                GraphAxis xAxis = new GraphAxis();
                xAxis.Name = "GraphAxis1";
                xAxis.Scale = new Telerik.Reporting.CategoryScale();
                xAxis.Size = new Telerik.Reporting.Drawing.Unit(70);

                GraphAxis yAxis = new GraphAxis();
                yAxis.Name = "GraphAxis2";
                yAxis.Scale = new Telerik.Reporting.NumericalScale();
                yAxis.Size = new Telerik.Reporting.Drawing.Unit(70);

                CartesianCoordinateSystem cartesianCoordinateSystem1 = new CartesianCoordinateSystem();
                cartesianCoordinateSystem1.Name = "cartesianCoordinateSystem1";
                cartesianCoordinateSystem1.XAxis = xAxis;
                cartesianCoordinateSystem1.YAxis = yAxis;

                graph1.CoordinateSystems.Add(cartesianCoordinateSystem1);

                // A single blue bar series whose height comes from MonthCount, with labels inside
                // the bar end.
                BarSeries series1 = new BarSeries();
                series1.CategoryGroup = categoryGroup1;
                series1.CoordinateSystem = cartesianCoordinateSystem1;
                series1.SeriesGroup = seriesGroup1;
                series1.Y = "=Fields.MonthCount";
                series1.DataPointLabelAlignment = BarDataPointLabelAlignment.InsideEnd;
                series1.ColorPalette = new Telerik.Reporting.Drawing.ColorPalette(System.Drawing.Color.Blue);
                series1.DataPointLabelOffset = Telerik.Reporting.Drawing.Unit.FromPixels(100, Telerik.Reporting.Drawing.UnitType.Point);
                series1.ArrangeByAxis = new GraphAxis();
                series1.ArrangeByAxis.Size = new Telerik.Reporting.Drawing.Unit(20);
                graph1.Series.Add(series1);

                graph1.Legend.Style.Visible = false;

                // Adds the graph to the third top-level item of the loaded template, so the
                // template must have at least three items or this throws.
                reportDoc.Items[2].Items.Add(graph1);
            }

            // Hands the engine the already-built Report object, so the data and graph set above
            // are what gets rendered rather than a fresh read of the file.
            var instanceReportSource = new InstanceReportSource();
            instanceReportSource.ReportDocument = reportDoc;

            return instanceReportSource;
        }

        /// <summary>
        /// GetFullPath resolves ".." segments in both paths before comparing, and an empty base
        /// means the current directory. The added trailing separator makes a base of "C:\app"
        /// accept "C:\app\r.trdx" but reject "C:\apps\r.trdx". The prefix check ignores case.
        /// </summary>
        private static void EnsureWithinFolder(string basePath, string fullPath)
        {
            var baseFull = System.IO.Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            if (!baseFull.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                baseFull += System.IO.Path.DirectorySeparatorChar;
            if (!System.IO.Path.GetFullPath(fullPath).StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException("The report is outside the application folder.");
        }
    }
}
