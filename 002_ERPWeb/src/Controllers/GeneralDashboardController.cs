/*
 * Serves a dashboard of charts and single-figure statistics over operations and payroll data: full
 * pages for the category list and for one category, and partial views for each widget. Every
 * action first checks the same authorization code. Most actions then build a date range from the
 * requested year and month, the configured start period and the last closing read from the
 * database. Chart actions pair a chart definition (options text, resource strings, chart type)
 * with rows from an operations or payroll repository, convert those rows to a Google data table
 * and pick a pie, column or bar partial. Stat actions format one number into a shared partial. Any
 * exception inside an action's try block is logged under that action's name and answered with a
 * JSON false flag and a general error message.
 */
using BLL.Base;
using BLL.Common;
using BLL.Dashboard.GoogleDashboard;
using ERPWeb.Helper;
using ERPWeb.Models;
using Models.Dashboard;
using Models.Dashboard.Resources;
using Models.WorkFlow;
using SSTArchitectureBase.ExtensionMethods;
using System;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Each action creates its own repositories from ConnectionString and CurrentLanguage, so
    /// ClosingDate is the only state shared between calls on one controller instance.
    /// </summary>
    public class GeneralDashboardController : BaseController
    {
        /// <summary>
        /// Holds only StartPeriodTransaction, filled in the constructor. GetDateRange reads it as
        /// the lower bound of every date range, and GetNewHireAndResignationPerMonth passes it
        /// straight to its query.
        /// </summary>
        public ClosingModel ClosingDate { get; set; }

        #region Constructor

        /// <summary>
        /// ASP.NET MVC builds a controller per request by default, so this configuration read runs
        /// on every request, before any action or authorization check.
        /// </summary>
        public GeneralDashboardController()
        {
            // Convert.ToInt32 throws if the configured value is not an integer string. That
            // failure happens at construction, outside every action's try block, so it is not
            // logged or turned into the JSON error reply.
            ClosingDate = new ClosingModel
            {
                StartPeriodTransaction = Convert.ToInt32(CommonHelper.GetConfigParameter("WFStartPeriodTransaction").ConfigValue)
            };
        }

         #endregion

        #region Dashboards

        /// <summary>
        /// Landing page: after the permission check it hands the category list from
        /// GoogleDashboardRepository, in the current language, to the default Index view.
        /// </summary>
        public ActionResult Index()
        {
            // Every action in this controller checks the same permission code, so a user gets
            // either the whole dashboard or only the view named by UnAuthorized. The check sits
            // outside each try block, so an exception thrown inside it is not caught by these
            // actions.
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            GoogleDashboardRepository googleRepository = new GoogleDashboardRepository(ConnectionString, CurrentLanguage);
            // Categories are read fresh on each request; nothing is cached in the controller.
            var dashboard = googleRepository.GetGoogleDashboardCategories();
            
            return View(dashboard);
        }

        /// <summary>
        /// Shows one category page. The category arrives as an encrypted URL token rather than a
        /// plain number, unlike DetailsCharts.
        /// </summary>
        public ActionResult Details(string code)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            GoogleDashboardRepository googleRepository = new GoogleDashboardRepository(ConnectionString, CurrentLanguage);

            // A null or empty code yields category 0 without decrypting. Otherwise the token is
            // decrypted and the resulting text must parse as an integer. A token that does not
            // decrypt, or decrypts to non-digits, throws here with no local catch.
            var categoryCode = string.IsNullOrEmpty(code) ? 0 : Convert.ToInt32(EncryptionManager.DecryptUrl(code.ToString()));
            // The category is loaded with the current language, so its texts come back localized.
            var model = googleRepository.GetGoogleDashboardCategory(categoryCode);
            return View(model);
        }

        /// <summary>
        /// Returns the charts block of a category as a partial, so the page can reload it when the
        /// location, year or month filters change. Omitted filters arrive as 0.
        /// </summary>
        public ActionResult DetailsCharts(int categoryCode, byte locationCode = 0, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            GoogleDashboardRepository googleRepository = new GoogleDashboardRepository(ConnectionString, CurrentLanguage);

            // Takes the plain integer code, so no decryption happens on this path.
            var model = googleRepository.GetGoogleDashboardCategory(categoryCode);
            // Stores the filter values on the model so the _DetailsCharts partial renders with the
            // same location, year and month the request asked for.
            model.SetLocationYearMonth(locationCode, year, month);
            return PartialView("_DetailsCharts", model);
        }

        #region Charts

        /// <summary>
        /// Template for all chart actions. Load the chart definition by chartCode, compute the date
        /// range, query the data repository, convert rows to a Google data table with localized
        /// column labels, then render the partial matching the chart type. This one has no location
        /// parameter and filters only by the start and end of the range.
        /// </summary>
        public ActionResult GetEmployeesCountByLocation(int chartCode, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                GoogleDashboardRepository googleRepository = new GoogleDashboardRepository(ConnectionString, CurrentLanguage);
                // The chart definition supplies three things used below: the options format text,
                // the resource strings substituted into it, and the ChartType that picks the
                // partial.
                var dashboardChart = googleRepository.GetDashboardChart(chartCode);

                var dashboardRepository = new OperationsChartsRepository(ConnectionString, CurrentLanguage);
                // Each GetDateRange call runs its own query for the latest closing, so every
                // widget request costs one extra database round trip.
                var chartDate = GetDateRange(year, month);

                // Rows come back for the whole computed range, from StartDate through EndDate as
                // given by the range model.
                var dt = dashboardRepository.GetEmployeesCountByLocation(chartDate.StartDate, chartDate.EndDate);

                // The labels name the converted table's columns in order: first the category
                // column, then the value column.
                var chartData = dt.ConvertToGoogleDataTable(GoogleDashboardRes.Location, GoogleDashboardRes.EmployeesCount);
                // ChartOptions is produced by string.Format over the stored options text. Literal
                // braces in that text must therefore be doubled as {{ and }}, and every {n}
                // placeholder needs a matching entry in ResourcesArray, or string.Format throws a
                // FormatException that lands in the catch below. GoogleChartId reuses chartCode,
                // so two widgets of the same chart on one page would share an id.
                GoogleChartModel vm = new GoogleChartModel
                {
                    GoogleChartId = chartCode.ToString()
                    ,
                    ChartOptions = string.Format(dashboardChart.Options, dashboardChart.ResourcesArray),
                    ChartData = chartData,
                };
                // ReturnBarOrColumnView maps ChartType to a shared partial path; the same
                // GoogleChartModel feeds whichever one is chosen.
                return PartialView(ReturnBarOrColumnView(dashboardChart), vm);
            }
            catch (Exception e)
            {

                // The log entry carries the full exception text and the action name, so failures
                // of different widgets can be told apart in the log.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Go, nameof(GetEmployeesCountByLocation));
                // MVC's Json serializes the tuple by its properties, so the client receives Item1
                // false and Item2 the localized general error text, not the exception details.
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }

        }

        /// <summary>
        /// Same flow as GetEmployeesCountByLocation, with the data query also narrowed by
        /// locationCode. The result is labeled by gender and employee count.
        /// </summary>
        public ActionResult GetMaleFemaleCount(int chartCode, byte locationCode = 0, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                GoogleDashboardRepository googleRepository = new GoogleDashboardRepository(ConnectionString, CurrentLanguage);
                var dashboardChart = googleRepository.GetDashboardChart(chartCode);

                var dashboardRepository = new OperationsChartsRepository(ConnectionString, CurrentLanguage);
                var chartDate = GetDateRange(year, month);

                // locationCode defaults to 0 when the request omits it, and is passed through
                // unchanged; any meaning of 0 is decided by the repository.
                var dt = dashboardRepository.GetMaleFemaleCount(locationCode, chartDate.StartDate, chartDate.EndDate);

                var chartData = dt.ConvertToGoogleDataTable(GoogleDashboardRes.Gender, GoogleDashboardRes.EmployeesCount);
                GoogleChartModel vm = new GoogleChartModel
                {
                    GoogleChartId = chartCode.ToString()
                    ,
                    ChartOptions = string.Format(dashboardChart.Options, dashboardChart.ResourcesArray),
                    ChartData = chartData,
                };
                return PartialView(ReturnBarOrColumnView(dashboardChart), vm);
            }
            catch (Exception e)
            {

                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Go, nameof(GetMaleFemaleCount));
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }

        }

        /// <summary>
        /// Same flow, giving employee counts per division for the chosen location and date range.
        /// </summary>
        public ActionResult GetEmployeesCountByDivision(int chartCode, byte locationCode = 0, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                GoogleDashboardRepository googleRepository = new GoogleDashboardRepository(ConnectionString, CurrentLanguage);
                var dashboardChart = googleRepository.GetDashboardChart(chartCode);

                var dashboardRepository = new OperationsChartsRepository(ConnectionString, CurrentLanguage);
                var chartDate = GetDateRange(year, month);

                var dt = dashboardRepository.GetEmployeesCountByDivision(locationCode, chartDate.StartDate, chartDate.EndDate);

                var chartData = dt.ConvertToGoogleDataTable(GoogleDashboardRes.Division, GoogleDashboardRes.EmployeesCount);
                GoogleChartModel vm = new GoogleChartModel
                {
                    GoogleChartId = chartCode.ToString()
                    ,
                    ChartOptions = string.Format(dashboardChart.Options, dashboardChart.ResourcesArray),
                    ChartData = chartData,
                };
                return PartialView(ReturnBarOrColumnView(dashboardChart), vm);
            }
            catch (Exception e)
            {

                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Go, nameof(GetEmployeesCountByDivision));
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }

        }

        /// <summary>
        /// Two-series chart: each location row carries a new-hire count and a resignation count,
        /// labeled in that order.
        /// </summary>
        public ActionResult GetNewHireAndResignationPerLocation(int chartCode, byte locationCode = 0, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                GoogleDashboardRepository googleRepository = new GoogleDashboardRepository(ConnectionString, CurrentLanguage);
                var dashboardChart = googleRepository.GetDashboardChart(chartCode);

                var dashboardRepository = new OperationsChartsRepository(ConnectionString, CurrentLanguage);
                var chartDate = GetDateRange(year, month);

                var dt = dashboardRepository.GetNewHireAndResignationPerLocation(locationCode, chartDate.StartDate, chartDate.EndDate);

                // Three labels make three columns: the location, then the new-hire series, then
                // the resignation series, matching the order of the query's value columns.
                var chartData = dt.ConvertToGoogleDataTable(GoogleDashboardRes.Locations, GoogleDashboardRes.NewHire, GoogleDashboardRes.Resignation);
                // If the chart has no resource strings, ten null strings are supplied instead.
                // Placeholders {0} through {9} then format as empty text, and only a placeholder
                // above {9} would still throw.
                GoogleChartModel vm = new GoogleChartModel
                {
                    GoogleChartId = chartCode.ToString()
                    ,
                    ChartOptions = string.Format(dashboardChart.Options, dashboardChart.ResourcesArray ?? new string[10]),
                    ChartData = chartData,
                };
                return PartialView(ReturnBarOrColumnView(dashboardChart), vm);
            }
            catch (Exception e)
            {

                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Go, nameof(GetNewHireAndResignationPerLocation));
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }

        }

        /// <summary>
        /// Monthly new hires and resignations for one year. Only the year of the range and the
        /// configured start period reach the query; the requested month and the range's start and
        /// end dates are not used.
        /// </summary>
        public ActionResult GetNewHireAndResignationPerMonth(int chartCode, byte locationCode = 0, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                GoogleDashboardRepository googleRepository = new GoogleDashboardRepository(ConnectionString, CurrentLanguage);
                var dashboardChart = googleRepository.GetDashboardChart(chartCode);

                var dashboardRepository = new OperationsChartsRepository(ConnectionString, CurrentLanguage);
                var chartDate = GetDateRange(year, month);

                // Passing StartPeriodTransaction lets the query bound the months itself, instead
                // of relying on StartDate and EndDate.
                var dt = dashboardRepository.GetNewHireAndResignationPerMonth(locationCode, chartDate.Year, ClosingDate.StartPeriodTransaction);

                var chartData = dt.ConvertToGoogleDataTable(GoogleDashboardRes.Locations, GoogleDashboardRes.NewHire, GoogleDashboardRes.Resignation);
                // With no resource strings, a single null string is supplied, so only {0} can
                // appear in the options text. A {1} or higher would raise a FormatException and
                // return the JSON error.
                GoogleChartModel vm = new GoogleChartModel
                {
                    GoogleChartId = chartCode.ToString()
                    ,
                    ChartOptions = string.Format(dashboardChart.Options, dashboardChart.ResourcesArray ?? new string[1]),
                    ChartData = chartData,
                };
                return PartialView(ReturnBarOrColumnView(dashboardChart), vm);
            }
            catch (Exception e)
            {

                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Go, nameof(GetNewHireAndResignationPerMonth));
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }

        }

        /// <summary>
        /// Monthly turnover series for one location. Only the range's StartDate is passed, so the
        /// query decides how far the series runs from that date.
        /// </summary>
        public ActionResult GetTurnOverPerMonth(int chartCode, byte locationCode = 0, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                GoogleDashboardRepository googleRepository = new GoogleDashboardRepository(ConnectionString, CurrentLanguage);
                var dashboardChart = googleRepository.GetDashboardChart(chartCode);

                var dashboardRepository = new OperationsChartsRepository(ConnectionString, CurrentLanguage);
                var chartDate = GetDateRange(year, month);

                var dt = dashboardRepository.GetTurnOverPerMonth(locationCode, chartDate.StartDate);

                var chartData = dt.ConvertToGoogleDataTable(GoogleDashboardRes.YearMonth, GoogleDashboardRes.MonthlyTurnover);
                // Same single-null fallback as the per-month hire chart: options text may use at
                // most placeholder {0} when the chart has no resources.
                GoogleChartModel vm = new GoogleChartModel
                {
                    GoogleChartId = chartCode.ToString()
                    ,
                    ChartOptions = string.Format(dashboardChart.Options, dashboardChart.ResourcesArray ?? new string[1]),
                    ChartData = chartData,
                };
                return PartialView(ReturnBarOrColumnView(dashboardChart), vm);
            }
            catch (Exception e)
            {

                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Go, nameof(GetTurnOverPerMonth));
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }

        }

        /// <summary>
        /// Net and gross salary per location for one payroll year and month. The locationCode
        /// parameter is accepted but not passed to the query, so all locations are returned.
        /// </summary>
        public ActionResult GetLocationsSalaries(int chartCode, byte locationCode = 0, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                GoogleDashboardRepository googleRepository = new GoogleDashboardRepository(ConnectionString, CurrentLanguage);
                var dashboardChart = googleRepository.GetDashboardChart(chartCode);

                var dashboardRepository = new PayrollChartsRepository(ConnectionString, CurrentLanguage);
                var chartDate = GetDateRange(year, month);

                // Payroll queries take year and month from the range model instead of the start
                // and end dates used by the operations charts.
                var dt = dashboardRepository.GetLocationsSalaries(chartDate.Year, chartDate.Month);

                // Column order is location, net salary, gross salary; the converted table follows
                // this order, so the query's value columns must come back net first.
                var chartData = dt.ConvertToGoogleDataTable(GoogleDashboardRes.Locations, GoogleDashboardRes.NetSalary, GoogleDashboardRes.GrossSalary);
                GoogleChartModel vm = new GoogleChartModel
                {
                    GoogleChartId = chartCode.ToString()
                    ,
                    ChartOptions = string.Format(dashboardChart.Options, dashboardChart.ResourcesArray),
                    ChartData = chartData,
                };
                return PartialView(ReturnBarOrColumnView(dashboardChart), vm);
            }
            catch (Exception e)
            {

                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Go, nameof(GetLocationsSalaries));
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }

        }

        /// <summary>
        /// Net salary per month across one year for a location. The requested month only affects
        /// the range model and does not reach this query.
        /// </summary>
        public ActionResult GetNetSalaryPerMonth(int chartCode, byte locationCode = 0, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                GoogleDashboardRepository googleRepository = new GoogleDashboardRepository(ConnectionString, CurrentLanguage);
                var dashboardChart = googleRepository.GetDashboardChart(chartCode);

                var dashboardRepository = new PayrollChartsRepository(ConnectionString, CurrentLanguage);
                var chartDate = GetDateRange(year, month);

                var dt = dashboardRepository.GetNetSalaryPerMonth(locationCode, chartDate.Year);

                var chartData = dt.ConvertToGoogleDataTable(GoogleDashboardRes.YearMonth, GoogleDashboardRes.NetSalary);
                GoogleChartModel vm = new GoogleChartModel
                {
                    GoogleChartId = chartCode.ToString()
                    ,
                    ChartOptions = string.Format(dashboardChart.Options, dashboardChart.ResourcesArray),
                    ChartData = chartData,
                };
                return PartialView(ReturnBarOrColumnView(dashboardChart), vm);
            }
            catch (Exception e)
            {

                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Go, nameof(GetNetSalaryPerMonth));
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }

        }

        /// <summary>
        /// Net salary per division for one location, year and month.
        /// </summary>
        public ActionResult GetDivisionsNetSalaries(int chartCode, byte locationCode = 0, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                GoogleDashboardRepository googleRepository = new GoogleDashboardRepository(ConnectionString, CurrentLanguage);
                var dashboardChart = googleRepository.GetDashboardChart(chartCode);

                var dashboardRepository = new PayrollChartsRepository(ConnectionString, CurrentLanguage);
                var chartDate = GetDateRange(year, month);

                var dt = dashboardRepository.GetDivisionsNetSalaries(locationCode, chartDate.Year, chartDate.Month);

                var chartData = dt.ConvertToGoogleDataTable(GoogleDashboardRes.Division, GoogleDashboardRes.NetSalary);
                GoogleChartModel vm = new GoogleChartModel
                {
                    GoogleChartId = chartCode.ToString()
                    ,
                    ChartOptions = string.Format(dashboardChart.Options, dashboardChart.ResourcesArray),
                    ChartData = chartData,
                };
                return PartialView(ReturnBarOrColumnView(dashboardChart), vm);
            }
            catch (Exception e)
            {

                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Go, nameof(GetDivisionsNetSalaries));
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }

        }
        /// <summary>
        /// Net salary for one year and month without a location filter. The converted table uses
        /// the same column labels as GetDivisionsNetSalaries.
        /// </summary>
        public ActionResult GetLocationsNetSalaries(int chartCode, byte locationCode = 0, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                GoogleDashboardRepository googleRepository = new GoogleDashboardRepository(ConnectionString, CurrentLanguage);
                var dashboardChart = googleRepository.GetDashboardChart(chartCode);

                var dashboardRepository = new PayrollChartsRepository(ConnectionString, CurrentLanguage);
                var chartDate = GetDateRange(year, month);

                var dt = dashboardRepository.GetLocationsNetSalaries(chartDate.Year, chartDate.Month);

                var chartData = dt.ConvertToGoogleDataTable(GoogleDashboardRes.Division, GoogleDashboardRes.NetSalary);
                GoogleChartModel vm = new GoogleChartModel
                {
                    GoogleChartId = chartCode.ToString()
                    ,
                    ChartOptions = string.Format(dashboardChart.Options, dashboardChart.ResourcesArray),
                    ChartData = chartData,
                };
                return PartialView(ReturnBarOrColumnView(dashboardChart), vm);
            }
            catch (Exception e)
            {

                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Go, nameof(GetLocationsNetSalaries));
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }

        }
        #endregion

        #region Stats

        /// <summary>
        /// Stat actions skip the chart definition and render _EmptyView with the formatted number
        /// as its string model. The n0 format groups thousands with no decimals, so under a
        /// comma-grouping culture 12345 shows as 12,345.
        /// </summary>
        public ActionResult GetHeadcount(byte locationCode = 0, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                var dashboardRepository = new OperationsChartsRepository(ConnectionString, CurrentLanguage);
                var chartDate = GetDateRange(year, month);

                var count = dashboardRepository.GetHeadcount(locationCode, chartDate.StartDate, chartDate.EndDate);

                // The string goes through the current thread culture, so separators follow the
                // user's language settings.
                return PartialView("~/Views/Shared/GoogleCharts/_EmptyView.cshtml", string.Format("{0:n0}",count));
            }
            catch (Exception exception)
            {

                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Go, nameof(GetHeadcount));
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }
        }

        /// <summary>
        /// Same as GetHeadcount, but counts only the HR group for the location and range, shown
        /// with thousands grouping and no decimals.
        /// </summary>
        public ActionResult GetHrCount(byte locationCode = 0, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                var dashboardRepository = new OperationsChartsRepository(ConnectionString, CurrentLanguage);
                var chartDate = GetDateRange(year, month);

                var count = dashboardRepository.GetHrCount(locationCode, chartDate.StartDate, chartDate.EndDate);

                return PartialView("~/Views/Shared/GoogleCharts/_EmptyView.cshtml", string.Format("{0:n0}", count));
            }
            catch (Exception exception)
            {

                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Go, nameof(GetHrCount));
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }
        }

        /// <summary>
        /// The query result is multiplied by 100 and shown with the n format, which defaults to two
        /// decimals. A returned 0.0525 would therefore show as 5.25%.
        /// </summary>
        public ActionResult GetHrPrecentage(byte locationCode = 0, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                var dashboardRepository = new OperationsChartsRepository(ConnectionString, CurrentLanguage);
                var chartDate = GetDateRange(year, month);

                var count = dashboardRepository.GetHrPrecentage(locationCode, chartDate.StartDate, chartDate.EndDate);

                return PartialView("~/Views/Shared/GoogleCharts/_EmptyView.cshtml", string.Format("{0:n}%", count*100));
            }
            catch (Exception exception)
            {

                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Go, nameof(GetHrPrecentage));
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }
        }

        /// <summary>
        /// Takes no filters and skips GetDateRange, so this stat never queries the last closing; it
        /// shows the overall location count.
        /// </summary>
        public ActionResult GetLocationsCount()
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                var dashboardRepository = new OperationsChartsRepository(ConnectionString, CurrentLanguage);

                var count = dashboardRepository.GetLocationCount();

                return PartialView("~/Views/Shared/GoogleCharts/_EmptyView.cshtml", string.Format("{0:n0}", count));
            }
            catch (Exception exception)
            {

                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Go, nameof(GetLocationsCount));
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }
        }

        /// <summary>
        /// Shown as a percentage the same way as GetHrPrecentage: the result times 100, two
        /// decimals, and a trailing percent sign.
        /// </summary>
        public ActionResult GetTurnover(byte locationCode = 0, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                var dashboardRepository = new OperationsChartsRepository(ConnectionString, CurrentLanguage);
                var chartDate = GetDateRange(year, month);

                var count = dashboardRepository.GetTurnover(locationCode, chartDate.StartDate, chartDate.EndDate);

                return PartialView("~/Views/Shared/GoogleCharts/_EmptyView.cshtml", string.Format("{0:n}%", count*100));
            }
            catch (Exception exception)
            {

                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Go, nameof(GetTurnover));
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }
        }

        /// <summary>
        /// Count of new hires for the location and date range, grouped without decimals.
        /// </summary>
        public ActionResult GetNewHire(byte locationCode = 0, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                var dashboardRepository = new OperationsChartsRepository(ConnectionString, CurrentLanguage);
                var chartDate = GetDateRange(year, month);

                var count = dashboardRepository.GetNewHire(locationCode, chartDate.StartDate, chartDate.EndDate);

                return PartialView("~/Views/Shared/GoogleCharts/_EmptyView.cshtml", string.Format("{0:n0}", count));
            }
            catch (Exception exception)
            {

                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Go, nameof(GetNewHire));
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }
        }

        /// <summary>
        /// Count of resignations for the location and date range, formatted like GetNewHire.
        /// </summary>
        public ActionResult GetResignation(byte locationCode = 0, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                var dashboardRepository = new OperationsChartsRepository(ConnectionString, CurrentLanguage);
                var chartDate = GetDateRange(year, month);

                var count = dashboardRepository.GetResignation(locationCode, chartDate.StartDate, chartDate.EndDate);

                return PartialView("~/Views/Shared/GoogleCharts/_EmptyView.cshtml", string.Format("{0:n0}", count));
            }
            catch (Exception exception)
            {

                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Go, nameof(GetResignation));
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }
        }
       
        /// <summary>
        /// Payroll stats take the location with the range's year and month rather than its dates,
        /// and render through the same _EmptyView partial as the operations stats.
        /// </summary>
        public ActionResult GetGrossSalaries(byte locationCode = 0, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                var dashboardRepository = new PayrollChartsRepository(ConnectionString, CurrentLanguage);
                var chartDate = GetDateRange(year, month);

                // The result is held in an int, so any fractional amount is gone before
                // formatting. The n format still prints two decimals, so 1500000 shows as
                // 1,500,000.00 under a comma-grouping culture.
                int salaries = dashboardRepository.GetGrossSalaries(locationCode, chartDate.Year,chartDate.Month);

                return PartialView("~/Views/Shared/GoogleCharts/_EmptyView.cshtml", string.Format("{0:n}", salaries));
            }
            catch (Exception exception)
            {

                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Go, nameof(GetGrossSalaries));
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }
        }

        /// <summary>
        /// Net salaries total for the location and payroll month, formatted as an int with two
        /// always-zero decimals, like GetGrossSalaries.
        /// </summary>
        public ActionResult GetNetSalaries(byte locationCode = 0, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                var dashboardRepository = new PayrollChartsRepository(ConnectionString, CurrentLanguage);
                var chartDate = GetDateRange(year, month);

                int salaries = dashboardRepository.GetNetSalaries(locationCode, chartDate.Year, chartDate.Month);

                return PartialView("~/Views/Shared/GoogleCharts/_EmptyView.cshtml", string.Format("{0:n}", salaries));
            }
            catch (Exception exception)
            {

                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Go, nameof(GetNetSalaries));
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }
        }
        /// <summary>
        /// Tax total for the location and payroll month, read into an int and formatted like
        /// GetGrossSalaries; the variable name salaries is reused from that action.
        /// </summary>
        public ActionResult GetTaxes(byte locationCode = 0, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                var dashboardRepository = new PayrollChartsRepository(ConnectionString, CurrentLanguage);
                var chartDate = GetDateRange(year, month);

                int salaries = dashboardRepository.GetTaxes(locationCode, chartDate.Year, chartDate.Month);

                return PartialView("~/Views/Shared/GoogleCharts/_EmptyView.cshtml", string.Format("{0:n}", salaries));
            }
            catch (Exception exception)
            {

                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Go, nameof(GetTaxes));
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }
        }
        /// <summary>
        /// Employee share of social insurance for the location and payroll month, formatted with
        /// the same n pattern.
        /// </summary>
        public ActionResult GetSocialInsuranceEmployee(byte locationCode = 0, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                var dashboardRepository = new PayrollChartsRepository(ConnectionString, CurrentLanguage);
                var chartDate = GetDateRange(year, month);

                int salaries = dashboardRepository.GetSocialInsuranceEmployee(locationCode, chartDate.Year, chartDate.Month);

                return PartialView("~/Views/Shared/GoogleCharts/_EmptyView.cshtml", string.Format("{0:n}", salaries));
            }
            catch (Exception exception)
            {

                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Go, nameof(GetSocialInsuranceEmployee));
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }
        }
        /// <summary>
        /// Company share of social insurance for the location and payroll month, formatted with the
        /// same n pattern.
        /// </summary>
        public ActionResult GetSocialInsuranceCompany(byte locationCode = 0, int year = 0, int month = 0)
        {
            if (!CommonHelper.CheckAuthorization(1380))
                return View(UnAuthorized);

            try
            {
                var dashboardRepository = new PayrollChartsRepository(ConnectionString, CurrentLanguage);
                var chartDate = GetDateRange(year, month);

                int salaries = dashboardRepository.GetSocialInsuranceCompany(locationCode, chartDate.Year, chartDate.Month);

                return PartialView("~/Views/Shared/GoogleCharts/_EmptyView.cshtml", string.Format("{0:n}", salaries));
            }
            catch (Exception exception)
            {

                LogInterface.WriteLog(exception.ToString(), LogInterface.LogCategory.Go, nameof(GetSocialInsuranceCompany));
                return Json(new Tuple<bool, string>(false, Models.Base.Resources.ValidationMessageRes.GeneralError));
            }
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the date range shared by chart and stat actions. The requested year and month,
        /// including the 0 defaults, go to DashboardChartDateRangeModel together with the
        /// configured start period and the latest closed year and period. Any fallback for zeros,
        /// and any clamping, happens in that model.
        /// </summary>
        private DashboardChartDateRangeModel GetDateRange(int year, int month)
        {
            var commonRepository = new BLL.WorkFlow.CommonRepository(ConnectionString, CurrentLanguage);
            // Queried on every call, so a newly posted closing widens the range on the next
            // request without restarting the application.
            ClosingModel lastClosing = commonRepository.GetMaxClosingYearMonth();
            return new DashboardChartDateRangeModel(year, month, ClosingDate.StartPeriodTransaction, lastClosing.PYear, lastClosing.Period);
        }

        /// <summary>
        /// Maps the stored chart type to a shared partial: 1 gives the pie chart, 2 the column
        /// chart and 3 the bar chart. For example, a chart whose ChartType is 2 renders
        /// _ColumnChart.cshtml.
        /// </summary>
        private static string ReturnBarOrColumnView(DashboardChartModel dashboardChart)
        {
            if (dashboardChart.ChartType == 1)
            {
                return "~/Views/Shared/GoogleCharts/_PieChart.cshtml";
            }
            if (dashboardChart.ChartType == 2)
            {

                return "~/Views/Shared/GoogleCharts/_ColumnChart.cshtml";
            }
            if (dashboardChart.ChartType == 3)
            {

                return "~/Views/Shared/GoogleCharts/_BarChart.cshtml";
            }
            // Any other chart type, including 0, falls back to _EmptyView, the same partial the
            // stat actions render with a plain string model.
            return "~/Views/Shared/GoogleCharts/_EmptyView.cshtml";
        }


        #endregion
    }
}
