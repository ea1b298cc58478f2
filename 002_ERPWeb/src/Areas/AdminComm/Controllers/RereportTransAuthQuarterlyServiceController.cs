/*
 * Runs a Telerik Reporting web service that sends every report request to
 * MyResolverTransAuthQuarterlyStatistics through one shared configuration. The resolver first
 * loads an XML report layout from under the application folder. It then parses branch, department
 * and authority id lists, a year and a mode from the request text, and queries
 * TransactionAuthoritiesReportRepository. Mode 1 binds the rows straight to the report, mode 2
 * adds a bar graph built in code, and the document goes back as an InstanceReportSource.
 */
using ERPWeb.Helper;
using Models.AdminComm;
using Models.Base;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web;
using Telerik.Reporting;
using Telerik.Reporting.Cache.File;
using Telerik.Reporting.Cache.Interfaces;
using Telerik.Reporting.Drawing;
using Telerik.Reporting.Services;
using Telerik.Reporting.Services.Engine;
using Telerik.Reporting.Services.WebApi;
using Telerik.Reporting.XmlSerialization;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    public class RereportTransAuthQuarterlyServiceController : ReportsControllerBase
    {
        #region Public Ctors
        /// <summary>
        /// Runs once before the first instance exists, so the resolver and file storage are built
        /// once and shared by all requests.
        /// </summary>
        static RereportTransAuthQuarterlyServiceController()
        {
            ConfigurationInstance = new ReportServiceConfiguration
            {
                HostAppId = "Html5DemoApp",
                Storage = new FileStorage(),
                ReportResolver = new MyResolverTransAuthQuarterlyStatistics()
            };
        }

        public RereportTransAuthQuarterlyServiceController()
        {
            this.ReportServiceConfiguration = ConfigurationInstance;
        }
        #endregion

        #region Private Fields

        private static readonly ReportServiceConfiguration ConfigurationInstance;

        #endregion
    }

    /// <summary>
    /// Keeps no fields and builds a new report document on every call, so concurrent requests share
    /// nothing here.
    /// </summary>
    public class MyResolverTransAuthQuarterlyStatistics : IReportResolver
    {
        /// <summary>
        /// Expects "&lt;report
        /// file&gt;?&lt;name&gt;=&lt;branchIds&gt;+&lt;year&gt;+&lt;depIds&gt;+&lt;authIds&gt;+&lt;mode&gt;[+&lt;lang&gt;]";
        /// a missing part throws IndexOutOfRangeException, a non-numeric year or mode throws
        /// FormatException.
        /// </summary>
        public ReportSource Resolve(string report)
        {
            // Text before the first '?' is the layout file relative to the application folder,
            // e.g. 'Reports/Stats_AR.trdx?p=...' gives 'Reports/Stats_AR.trdx'.
            string Report = report.Split('?')[0];
            string path = Path.Combine(CommonHelper.ApplicationPath, Report);
            // Throws UnauthorizedAccessException before any file is opened if the combined path
            // resolves outside the application folder, e.g. through '..' segments.
            string fullPath = GetPathWithinBase(CommonHelper.ApplicationPath, path);
            Telerik.Reporting.Report reportDocument;
            using (var fs = new FileStream(fullPath, FileMode.Open, FileAccess.Read))
            {
                var reportPackager = new Telerik.Reporting.XmlSerialization.ReportXmlSerializer();
                reportDocument = (Telerik.Reporting.Report)reportPackager.Deserialize(fs);
            }
            string query;

            query = report.Split('?')[1];
            // Only the value of the first '&'-separated parameter is read, and its name before '='
            // is ignored; e.g. 'p=1,2,+Y+4,+9,7,+2+AR' gives branches '1,2,', departments '4,',
            // authorities '9,7,', mode 2 and Arabic.
            string parameters = query.Split('&')[0].Split('=')[1];
            string branchIds = parameters.Split('+')[0];
            int year = Convert.ToInt32(parameters.Split('+')[1]);
            string depIds = parameters.Split('+')[2];
            string authIds = parameters.Split('+')[3];
            int mode = Convert.ToInt32(parameters.Split('+')[4]);
            Languages ieLanguageIdentifier;
            // Mode 1 takes the language from the path itself, Arabic when '_AR' appears anywhere
            // in it, and reads no sixth part; other modes read the sixth '+' part, where only the
            // exact text 'AR' picks Arabic.
            if (mode == 1)
            {
                ieLanguageIdentifier = path.Contains("_AR") ? Languages.Arabic : Languages.English;
            }
            else
                ieLanguageIdentifier = parameters.Split('+')[5] == "AR" ? Languages.Arabic : Languages.English;

            // Each id list must end with a comma because the loop stops before the last split
            // element: '1,2,' gives [1, 2], '1,2' gives only [1], empty text gives no ids, and
            // '1,,2,' throws FormatException.
            string[] strBranchIds = branchIds.Split(',');
            List<int> BranchIds = new List<int>();
            for (int i = 0; i < strBranchIds.Length - 1; i++)
                BranchIds.Add(Convert.ToInt32(strBranchIds[i]));
            string[] strDepIds = depIds.Split(',');
            List<int> DepIds = new List<int>();
            for (int i = 0; i < strDepIds.Length - 1; i++)
                DepIds.Add(Convert.ToInt32(strDepIds[i]));
            string[] strAuthIds = authIds.Split(',');
            List<int> AuthIds = new List<int>();
            for (int i = 0; i < strAuthIds.Length - 1; i++)
                AuthIds.Add(Convert.ToInt32(strAuthIds[i]));

            // Authority ids are sorted ascending, e.g. '9,7,' becomes [7, 9]; branch and
            // department ids keep the order given.
            AuthIds.Sort();
            BLL.AdminComm.TransactionAuthoritiesReportRepository transactionAuthoritiesReportRepository = new BLL.AdminComm.TransactionAuthoritiesReportRepository(CommonHelper.BranchAppConnection, ieLanguageIdentifier);
            // The table id from SystemTables.Authorities is the last query argument, and the
            // repository uses the language chosen above.
            List<TransactionAuthoritiesMonthsReportModel> reportmodel = transactionAuthoritiesReportRepository.GetTransactionAuthStatisticsQuarterlyAndSemiAnnually(BranchIds, year, DepIds, AuthIds,(int)SystemTables.Authorities);

            #region for report
            // Modes other than 1 and 2 still run the query but return the layout with no data
            // source and no graph.
            if (mode == 1)
            {
                reportDocument.DataSource = reportmodel;
            }
            #endregion
            #region for chart
            if (mode == 2)
            {
                // The count of sorted authority ids is what gets passed as CountOfMonths.
                int CountOfMonths = AuthIds.Count;
                List<TransactionAuthoritiesMonthsReportModel> modelchart = transactionAuthoritiesReportRepository.GetTransactionAuthStatisticQuarterlyAndSemiAnnuallyChart(reportmodel,CountOfMonths);

                #region graphchart
                // The graph is bound to the chart rows rather than the report's data source and
                // sits at the top-left of its container.
                Graph graph = new Graph()
                {
                    Name = "graph1",
                    Size = new SizeU(Unit.Cm(22), Unit.Cm(8)),
                    Location = new PointU(Unit.Cm(0), Unit.Cm(0)),
                    DataSource = modelchart
                };

                // Group along X axis by month
                GraphGroup categoryGroup1 = new GraphGroup()
                {
                    Name = "categoryGroup1",
                    Groupings = { new Grouping("=Fields.MonthName") },
                };
                // Category and series groups both group on MonthName, so each month forms its own
                // bar and its own series.
                graph.CategoryGroups.Add(categoryGroup1);

                // Separate bar Series
                GraphGroup seriesGroup1 = new GraphGroup()
                {
                    Name = "seriesGroup1",
                    Groupings = { new Grouping("=Fields.MonthName") },
                };
                graph.SeriesGroups.Add(seriesGroup1);

                // Cartesian coordinate system with two axes - category and numerical
                GraphAxis XAxis = new GraphAxis
                {
                    Name = "GraphAxis1",
                    Scale = new CategoryScale(),
                    Size = new Unit(70)
                };
                GraphAxis YAxis = new GraphAxis
                {
                    Name = "GraphAxis2",
                    Scale = new NumericalScale(),
                    Size = new Unit(70)
                };
                CartesianCoordinateSystem coordinateSystemStackedBarSeries = new CartesianCoordinateSystem()
                {
                    Name = "cartesianCoordinateSystem1",
                    XAxis = XAxis,
                    YAxis = YAxis
                };
                graph.CoordinateSystems.Add(coordinateSystemStackedBarSeries);

                BarSeries barSeries = new BarSeries()
                {
                    CategoryGroup = categoryGroup1,
                    CoordinateSystem = coordinateSystemStackedBarSeries,
                    SeriesGroup = seriesGroup1,
                    Y = "=Fields.MonthCount",
                    DataPointLabelAlignment = BarDataPointLabelAlignment.OutsideEnd,
                    ColorPalette = new Telerik.Reporting.Drawing.ColorPalette(Color.Blue),
                    DataPointLabelOffset = Telerik.Reporting.Drawing.Unit.FromPixels(100, UnitType.Point),
                    ArrangeByAxis = new GraphAxis() { Size = new Unit(20) }
                };
                graph.Series.Add(barSeries);
                // With one series per month, a legend would only repeat the month labels on the
                // category axis.
                graph.Legend.Style.Visible = false;
                #endregion
                // The layout needs at least three top-level items; the graph goes inside the one
                // at index 2, and a shorter Items collection makes this throw.
                reportDocument.Items[2].Items.Add(graph);
            }


            #endregion
            InstanceReportSource instanceReportSource = new InstanceReportSource { ReportDocument = reportDocument };
            return instanceReportSource;
        }

        /// <summary>
        /// Expands both paths to absolute form and returns the full path only when it starts with
        /// the base folder, compared case-insensitively; a null or empty base stands for the
        /// current directory.
        /// </summary>
        private static string GetPathWithinBase(string basePath, string path)
        {
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            // The trailing separator stops a sibling like 'C:\App2\r.trdx' from matching base
            // 'C:\App'.
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) && !baseFull.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                baseFull += Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path);
            if (!full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException("The requested report is outside the application folder.");
            return full;
        }
    }
}
