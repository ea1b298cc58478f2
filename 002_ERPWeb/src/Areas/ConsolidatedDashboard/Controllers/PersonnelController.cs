/*
 * Serves the consolidated human-resources dashboard. Index renders the page after a permission
 * check, the POST actions return chart data as JSON, and the GET lookup actions fill the page's
 * filter lists. Each chart action first turns a missing branch list or a failed permission into an
 * empty chart list. It then builds a repository for the request from the base controller's
 * connection strings, client code and language, and passes on the filters together with the
 * current user's section and employee codes. The lookup actions use only ConnectionString and the
 * language, and their output is cached.
 */
using BLL.ConsolidatedDashboard;
using BLL.ConsolidatedDashboard.Personnel;
using ERPWeb.Controllers;
using Models.Base;
using Models.ConsolidatedDashboard;
using Models.ConsolidatedDashboard.Personnel;
using System.Collections.Generic;
using System.Web.Mvc;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    /// <summary>
    /// إحصائيات الموارد البشرية في ظل البيانات الموحدة
    /// </summary>
    public class PersonnelController : BaseController
    {
        public ActionResult Index()
        {
            // Permission 11008 gates the page, and every chart action below repeats the same check
            // on each call, so granting or revoking it affects both the page and its data.
            if (!CheckAuthorization(11008)) //إحصائيات الموارد البشرية في ظل البيانات الموحدة
                return View(UnAuthorized);

            return View();
        }

        /// <summary>
        /// توزيع الموظفين حسب الفروع
        /// </summary>
        [HttpPost]
        public ActionResult GetEmployeeDistributionBranchesStatistics(List<int> srchBranches, string divisionCode, string departmentCode, string sectionCode, string positionCode)
        {
            // A null branch list and a failed permission both produce an empty JSON array rather
            // than an error, so the chart renders empty. A null list is what arrives when nothing
            // was posted.
            if (srchBranches == null || !CheckAuthorization(11008))
                return Json(new List<ChartModel>());

            // A new repository is built per request and receives both AppConnectionString and
            // ConnectionString, unlike the lookup actions, which use only ConnectionString.
            var employeeDistributionRepository = new EmployeeDistributionRepository(AppConnectionString, ConnectionString, ClientCode, CurrentLanguage);

            // The division, department, section and position codes are passed as raw strings
            // exactly as posted, with the current country added last.
            var chartData = employeeDistributionRepository.GetEmployeeDistributionStatistics(srchBranches, divisionCode, departmentCode, sectionCode, positionCode, CurrentCountry);

            return Json(chartData);
        }

        /// <summary>
        /// الحضور اليومي
        /// </summary>
        [HttpPost]
        public ActionResult GetDailyAttandance(List<int> srchBranches, System.DateTime fromAttandanceDate, System.DateTime toAttandanceDate, int vacationTypeCode, int? careerLevelCode)
        {
            if (srchBranches == null || !CheckAuthorization(11008))
                return Json(new List<ChartModel>());

            // Bundles the filters into one search object. The user's sections and employees are
            // flattened to comma-separated strings: sections {4, 7} become "4,7", and an empty
            // collection becomes an empty string.
            var dailyAttandanceSearch = new DailyAttandanceSearch
            {
                FromAttandanceDate = fromAttandanceDate,
                ToAttandanceDate = toAttandanceDate,
                CentralCareerLevelCode = careerLevelCode,
                CentralVacationCode = vacationTypeCode,
                SrchBranches = srchBranches,
                SectionCodes = string.Join(",", CurrentUser.UserSections),
                EmployeeCodes = string.Join(",", CurrentUser.UserEmployees)
            };

            var dailyAttandanceRepository = new DailyAttandanceRepository(AppConnectionString, ConnectionString, ClientCode, CurrentLanguage);

            var chartData = dailyAttandanceRepository.GetDailyAttandance(dailyAttandanceSearch);

            return Json(chartData);
        }

        /// <summary>
        /// مقارنة تعداد الموظفين
        /// </summary>
        [HttpPost]
        public ActionResult GetEmployeeStatistics(List<int> srchBranches, int? employeeStatusId, int period, int year)
        {
            if (srchBranches == null || !CheckAuthorization(11008))
                return Json(new List<ChartModel>());

            var employeeStatisticsRepository = new EmployeeStatisticsRepository(AppConnectionString, ConnectionString, ClientCode, CurrentLanguage);

            // Unlike the other chart actions, the section and employee lists go in as separate
            // positional string arguments rather than through a search object, so the argument
            // order must match the repository signature.
            var chartData = employeeStatisticsRepository.GetEmployeeStatistics(
                srchBranches,
                string.Join(",", CurrentUser.UserSections),
                string.Join(",", CurrentUser.UserEmployees),
                employeeStatusId,
                period,
                year,
                CurrentCountry);

            return Json(chartData);
        }


        /// <summary>
        /// الوثائق القاربة على الإنتهاء والمنتهية
        /// </summary>
        [HttpPost]
        public ActionResult GetExpiryNotificationBranches(List<int> srchBranches, int? expiryNotificationId, System.DateTime fromDate, System.DateTime toDate, int searchType)
        {
            // Besides the usual checks, a missing expiry notification type also returns an empty
            // array, so ExpiryNotificationCode always holds a value when the search object is
            // built below.
            if (srchBranches == null || !expiryNotificationId.HasValue || !CheckAuthorization(11008))
                return Json(new List<ChartModel>());

            var expiryNotificationSearch = new ExpiryNotificationSearch
            {
                FromDate = fromDate,
                ToDate = toDate,
                SectionCodes = string.Join(",", CurrentUser.UserSections),
                EmployeeCodes = string.Join(",", CurrentUser.UserEmployees),
                SrchBranches = srchBranches,
                ExpiryNotificationCode = expiryNotificationId,
                SearchType = searchType
            };

            var expiryNotificationsRepository = new ExpiryNotificationsRepository(AppConnectionString, ConnectionString, ClientCode, CurrentLanguage);

            // searchType selects the query. Expired runs the expired-documents statistics, and
            // Missed runs the near-expiry statistics, which also take the current country. Any
            // other value leaves chartData null, which is returned as JSON null rather than an
            // empty array.
            var chartData = searchType == (int)Enums.ExpiryNotificationSearchType.Expired //المنتهية
                ? expiryNotificationsRepository.GetExpiryNotificationsExpiredStatistics(expiryNotificationSearch)
                : searchType == (int)Enums.ExpiryNotificationSearchType.Missed //القاربة على الانتهاء
                    ? expiryNotificationsRepository.GetExpiryNotificationsMissedStatistics(expiryNotificationSearch, CurrentCountry)
                    : null;

            return Json(chartData);
        }

        /// <summary>
        /// Each lookup below caches its JSON output for 60 seconds and allows GET requests, so a
        /// change to a central list can take up to a minute to appear on the page.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetCentralDivisions()
        {
            var lookupRepository = new LookupRepository(ConnectionString, CurrentLanguage);

            var centralDivisions = lookupRepository.GetCentralDivisions();

            return Json(centralDivisions, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetCentralDepartments()
        {
            var lookupRepository = new LookupRepository(ConnectionString, CurrentLanguage);

            var centralDepartments = lookupRepository.GetCentralDepartments();

            return Json(centralDepartments, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetCentralSections()
        {
            var lookupRepository = new LookupRepository(ConnectionString, CurrentLanguage);

            var centralSections = lookupRepository.GetCentralSections();

            return Json(centralSections, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetCentralPositions()
        {
            var lookupRepository = new LookupRepository(ConnectionString, CurrentLanguage);

            var centralPositions = lookupRepository.GetCentralPositions();

            return Json(centralPositions, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetCentralVacationType()
        {
            var lookupRepository = new LookupRepository(ConnectionString, CurrentLanguage);

            var centralVacationType = lookupRepository.GetCentralVacationType();

            return Json(centralVacationType, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetCentralLevels()
        {
            var lookupRepository = new LookupRepository(ConnectionString, CurrentLanguage);

            var centralLevels = lookupRepository.GetCentralLevels();

            return Json(centralLevels, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetCentralContracts()
        {
            var lookupRepository = new LookupRepository(ConnectionString, CurrentLanguage);

            var centralContracts = lookupRepository.GetCentralContracts();

            return Json(centralContracts, JsonRequestBehavior.AllowGet);
        }
    }
}
