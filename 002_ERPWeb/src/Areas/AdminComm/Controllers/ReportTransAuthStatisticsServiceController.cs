/*
 * Serves a transaction-authority statistics report for a range of months through the Telerik
 * reporting web service, optionally adding a bar chart per authority. A static constructor builds
 * one shared configuration whose resolver is MyResolverTransAuthStatistics, and each controller
 * instance attaches it. On each request the resolver checks that the template path stays inside
 * the application folder, then deserializes the template. It parses six '+'-separated parameters
 * from the report id and turns the year and months into a date range. It then binds the
 * repository's statistics to the report, and for type 2 also builds a graph over the same list in
 * the template's third item.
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

using ERPWeb.Helper;
using BLL.AdminComm;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    using Models = global::Models;
	/// <summary>
	/// Web API reporting endpoint; all of its behaviour comes from the shared configuration.
	/// </summary>
	public class ReportTransAuthStatisticsServiceController : ReportsControllerBase
    {
        /// <summary>
        /// Executes once for the type, so every request shares one resolver and one file cache.
        /// </summary>
        static ReportTransAuthStatisticsServiceController()
		{
            ConfigurationInstance = new ReportServiceConfiguration
            {
                HostAppId = "Html5DemoApp",
                Storage = new FileStorage(),
                ReportResolver = new MyResolverTransAuthStatistics()
            };
		}

		/// <summary>
		/// Per-request instance that reuses the configuration built by the static constructor.
		/// </summary>
		public ReportTransAuthStatisticsServiceController()
		{
			this.ReportServiceConfiguration = ConfigurationInstance;
		}

		/// <summary>
		/// Written only by the static constructor and read by every instance.
		/// </summary>
		private static readonly ReportServiceConfiguration ConfigurationInstance;
	}

    /// <summary>
    /// Called by the reporting service with the requested report id; returns the populated report.
    /// </summary>
    public class MyResolverTransAuthStatistics : IReportResolver
    {
        /// <summary>
        /// Only the first query value is read. It must hold unit codes, year, from month, to month,
        /// authority codes and report type, in that order and separated by '+'. Fewer segments
        /// throw IndexOutOfRangeException, and non-numeric numbers throw FormatException.
        /// </summary>
        public ReportSource Resolve(string report)
        {
            string reportPath = report.Split('?')[0];

            var applicationPath = CommonHelper.ApplicationPath;

            var reportFullPath = System.IO.Path.Combine(applicationPath, reportPath);

            // Stops with UnauthorizedAccessException before opening the file when the resolved
            // path leaves the application folder.
            EnsureWithinFolder(applicationPath, reportFullPath);

            Report reportDoc;

            // A new Report is deserialized per call, so adding a graph later never touches another
            // request's report.
            using (var reportFileStream = new FileStream(reportFullPath, FileMode.Open, FileAccess.Read))
            {
                var reportXmlSerializer = new Telerik.Reporting.XmlSerialization.ReportXmlSerializer();
                reportDoc = (Report)reportXmlSerializer.Deserialize(reportFileStream);
            }

            // Language depends only on the template path: "_AR" anywhere in it selects Arabic,
            // otherwise English.
            var language = reportFullPath.Contains("_AR") ? Models.Base.Languages.Arabic : Models.Base.Languages.English;

            string query = report.Split('?')[1];
            string param = query.Split('&')[0].Split('=')[1];
            string securityUnitCode = param.Split('+')[0];
            int year = Convert.ToInt32(param.Split('+')[1]);
            int fromMonth = Convert.ToInt32(param.Split('+')[2]);
            int toMonth= Convert.ToInt32(param.Split('+')[3]); 
            string authoritieCode = param.Split('+')[4];
            int reportType = Convert.ToInt32(param.Split('+')[5]);

            string[] items;
            List<int> lst;
            items = securityUnitCode.Split(',');
            lst = new List<int>();
            // Both code lists must end with a comma; the loop skips the last split element, so
            // "4,9," yields [4, 9] and "4,9" yields only [4].
            for (int i = 0; i < items.Length - 1; i++)
            {
                lst.Add(Convert.ToInt32(items[i]));
            }

            string[] AuthCodeList;
            List<int> AuthCodeLst;
            AuthCodeList = authoritieCode.Split(',');
            AuthCodeLst = new List<int>();

            for (int i = 0; i < AuthCodeList.Length - 1; i++)
            {
                AuthCodeLst.Add(Convert.ToInt32(AuthCodeList[i]));
            }

            // Builds an inclusive whole-month range. For months 2 to 4 it runs from day 1 of month
            // 2 to day 30 of month 4, and DaysInMonth handles leap-year Februaries. A month
            // outside 1 to 12 throws ArgumentOutOfRangeException, and a fromMonth after toMonth is
            // passed on reversed.
            DateTime fromDate = new DateTime(year, fromMonth, 1);
            int numOfDays = DateTime.DaysInMonth(year, toMonth);
            DateTime toDate = new DateTime(year, toMonth, numOfDays);

            TransactionAuthoritiesReportRepository reportRepository = new TransactionAuthoritiesReportRepository(CommonHelper.BranchAppConnection, language);

            // The statistics are bound to the report for every report type, not just type 1.
            var statistics = reportRepository.GetTransactionsStaticsReport(lst, fromDate, toDate, AuthCodeLst, (int)Models.Base.SystemTables.Authorities);

            reportDoc.DataSource = statistics;

            // Type 2 also builds a 22 cm by 8 cm graph bound to the same statistics list.
            if (reportType == 2)
            {
                Telerik.Reporting.Graph graph1 = new Telerik.Reporting.Graph();
                graph1.Name = "graph1";
                graph1.Size = new Telerik.Reporting.Drawing.SizeU(Telerik.Reporting.Drawing.Unit.Cm((double)22.0M), Telerik.Reporting.Drawing.Unit.Cm((double)8.0M));
                graph1.Location = new Telerik.Reporting.Drawing.PointU(Telerik.Reporting.Drawing.Unit.Cm((double)0M), Telerik.Reporting.Drawing.Unit.Cm((double)0.0M));

                graph1.DataSource = statistics;

                GraphGroup categoryGroup1 = new GraphGroup();
                categoryGroup1.Name = "categoryGroup1";
                // Categories and series both group by AuthorityShortName, giving one category per
                // authority.
                categoryGroup1.Groupings.Add(new Grouping("=Fields.AuthorityShortName"));

                graph1.CategoryGroups.Add(categoryGroup1);

                GraphGroup seriesGroup1 = new GraphGroup();
                seriesGroup1.Name = "seriesGroup1";
                seriesGroup1.Groupings.Add(new Grouping("=Fields.AuthorityShortName"));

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

                BarSeries series1 = new BarSeries();
                series1.CategoryGroup = categoryGroup1;
                series1.CoordinateSystem = cartesianCoordinateSystem1;
                series1.SeriesGroup = seriesGroup1;
                // Each series sums regular and export counts per authority: blue for all
                // transactions, red for pending and burlywood for finished. All three share the
                // same groups and coordinate system.
                series1.Y = "=Sum(Fields.TransactionsCount + Fields.TransactionsExportCount)";
                series1.DataPointLabelAlignment = BarDataPointLabelAlignment.InsideEnd;
                series1.ColorPalette = new Telerik.Reporting.Drawing.ColorPalette(System.Drawing.Color.Blue);
                graph1.Series.Add(series1);

                BarSeries series2 = new BarSeries();
                series2.CategoryGroup = categoryGroup1;
                series2.CoordinateSystem = cartesianCoordinateSystem1;
                series2.SeriesGroup = seriesGroup1;
                series2.Y = "=Sum(Fields.TransactionsPendingCount + Fields.TransactionsExportPendingCount)";
                series2.DataPointLabelAlignment = BarDataPointLabelAlignment.InsideEnd;
                series2.ColorPalette = new Telerik.Reporting.Drawing.ColorPalette(System.Drawing.Color.Red);
                graph1.Series.Add(series2);

                BarSeries series3 = new BarSeries();
                series3.CategoryGroup = categoryGroup1;
                series3.CoordinateSystem = cartesianCoordinateSystem1;
                series3.SeriesGroup = seriesGroup1;
                series3.Y = "=Sum(Fields.TransactionsFinishedCount + Fields.TransactionsExportFinishedCount)";
                series3.DataPointLabelAlignment = BarDataPointLabelAlignment.InsideEnd;
                series3.ColorPalette = new Telerik.Reporting.Drawing.ColorPalette(System.Drawing.Color.BurlyWood);
                graph1.Series.Add(series3);

                // The legend is hidden, so only the colours tell the three series apart.
                graph1.Legend.Style.Visible = false;

                // The template's third top-level item must exist, or this indexer throws.
                reportDoc.Items[2].Items.Add(graph1);
            }

            // Wraps the live Report object so the engine renders the bound data and graph as built
            // here.
            var instanceReportSource = new InstanceReportSource();
            instanceReportSource.ReportDocument = reportDoc;

            return instanceReportSource;
        }

        /// <summary>
        /// Compares normalized full paths case-insensitively after forcing a trailing separator
        /// onto the base. That way "C:\app" does not also accept "C:\apps\...", and ".." segments
        /// cannot climb out.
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
