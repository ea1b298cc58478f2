/*
 * Serves the personnel dashboard. Index renders the page after an authorization check, and the
 * remaining actions return chart or grid data as JSON. Most data actions build a search object or
 * argument list from the posted filters plus the signed-in user's section and employee codes,
 * which are joined into comma-separated strings. Each action then creates a repository from
 * ConnectionString and CurrentLanguage, calls one query and returns its list. Nothing is kept
 * between requests. Several actions catch any exception and answer with an empty list, and
 * GetSectionsApproval feeds a Kendo grid rather than a chart.
 */
using BLL.Dashboard.Personnel;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Dashboard;
using Models.Dashboard.Personnel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Personal.Controllers
{ 

    /// <summary>
    /// CurrentUser, ConnectionString, CurrentLanguage and CurrentCountry come from BaseController,
    /// and every action reads them afresh, so repositories and searches live only for one request.
    /// </summary>
    public class PersonnelDashboardController : BaseController
    { 
        // GET: PersonnelDashboard
        [Audit]
        public ActionResult Index()
        {
            // When CheckAuthorization(7002) returns false, the UnAuthorized view is rendered and
            // ViewBag.LocationCode is never set.
            if (!CheckAuthorization(7002))
                return View(UnAuthorized);

            ViewBag.LocationCode = CurrentUser.LocationCode;
            return View();
        }


        [HttpPost]
        public ActionResult GetExpiryNotificationsStatistics(DateTime fromDate, DateTime toDate, int searchType)
        {
            // SearchType is stored in the search as well as driving the switch below. Sections 4
            // and 9, for example, become "4,9".
            ExpiryNotificationSearch search = new ExpiryNotificationSearch()
            {
                FromDate = fromDate,
                ToDate = toDate,
                SectionCodes = string.Join(",", CurrentUser.UserSections),
                EmployeeCodes = string.Join(",", CurrentUser.UserEmployees),
                SearchType = searchType
            };

            ExpiryNotificationsRepository repository = new ExpiryNotificationsRepository(ConnectionString, CurrentLanguage);

            List<ChartModel> chartData = null;

            // Only the two eDashboardStatisticsType values are handled. Any other searchType
            // leaves chartData null, so the response is a JSON null rather than an empty array.
            switch (searchType)
            {
                case (int)eDashboardStatisticsType.BecomeExpired:

                    chartData = repository.GetExpiryNotificationsExpiredStatistics(search);

                    break;
                case (int)eDashboardStatisticsType.Missed:

                    // The missed-notifications query also takes CurrentCountry, which the expired
                    // query does not receive.
                    chartData = repository.GetExpiryNotificationsMissedStatistics(search, CurrentCountry);

                    break;
                default:
                    break;
            }

            return Json(chartData);
        }


        [HttpPost]
        public ActionResult GetEmployeeStatistics(DateTime fromDate, DateTime toDate , List<string> listDepartmentCodes)
        {
            EmployeeStatisticsRepository repository = new EmployeeStatisticsRepository(ConnectionString, CurrentLanguage);
            // Unlike the other actions, the department codes are passed on as a list instead of
            // being joined. The user's scope and CurrentCountry accompany the date range.
            List<ChartModel> chartData = repository.GetEmployeeStatistics(string.Join(",", CurrentUser.UserSections)
                                                                                                                , string.Join(",", CurrentUser.UserEmployees)
                                                                                                                , CurrentCountry
                                                                                                                , fromDate
                                                                                                                , toDate
                                                                                                                , listDepartmentCodes);

            return Json(chartData);
        }

        [HttpPost]
        public ActionResult GetEmployeesCities()
        {
            EmployeeStatisticsRepository repository = new EmployeeStatisticsRepository(ConnectionString, CurrentLanguage);
            // Only the user's employee codes and location code scope this query; section codes are
            // not passed.
            List<ChartModel> chartData = repository.GetEmployeesCities( string.Join(",", CurrentUser.UserEmployees)

                                                                                                                , CurrentUser.LocationCode);

            return Json(chartData);
        }

        [HttpPost]
        public ActionResult GetSelfServiceStatistics(DateTime fromDate, DateTime toDate, bool deptPending, bool deptAccepted, bool deptRefused, bool haveEmployee)
        {
            // The three Dept flags pass straight through to the repository. HaveEmployee is set
            // here but not in the academic variant further down.
            DashboardModelSearch search = new DashboardModelSearch();
            search.FromDate = fromDate;
            search.ToDate = toDate;
            search.DeptPending = deptPending;
            search.DeptAccepted = deptAccepted;
            search.DeptRefused = deptRefused;
            search.SectionCodes = string.Join(",", CurrentUser.UserSections);
            search.UserCode = CurrentUser.UserCode;
            search.EmployeeCodes = string.Join(",", CurrentUser.UserEmployees);
            search.HaveEmployee = haveEmployee;

            SelfServiceRequestsRepository repository = new SelfServiceRequestsRepository(ConnectionString, CurrentLanguage);
            List<ChartModel> chartData = repository.GetSelfServiceRequests(search);

            return Json(chartData);
        }


        [HttpPost]
        public ActionResult GetDailyAttandance(DateTime fromAttandanceDate, DateTime toAttandanceDate, List<int> srchVacationTypes, int? careerLevelCode)
        {
            // Any exception raised while building the search or querying is caught and answered
            // with an empty JSON array, so the chart gets no points and the client sees no error.
            try
            {
                DailyAttandanceSearch search = new DailyAttandanceSearch();
                search.FromAttandanceDate = fromAttandanceDate;
                search.ToAttandanceDate = toAttandanceDate;
                search.CareerLevelCode = careerLevelCode;
                // A null list, meaning no vacation types were posted, leaves VacationTypeCodes
                // unset. A list of 3 and 5 becomes "3,5".
                if (srchVacationTypes != null) { 
                search.VacationTypeCodes = string.Join(",", srchVacationTypes);
                }
                search.SectionCodes = string.Join(",", CurrentUser.UserSections);
                search.EmployeeCodes = string.Join(",", CurrentUser.UserEmployees);
                // UserEmployeesFullOption is a separate employee list from UserEmployees, and both
                // are sent with the search.
                search.EmployeeCodesFullOption= string.Join(",", CurrentUser.UserEmployeesFullOption);

                DailyAttandanceRepository repository = new DailyAttandanceRepository(ConnectionString, CurrentLanguage);
                List<ChartModel> chartData = repository.GetDailyAttandance(search);

                return Json(chartData);
            }
            catch (Exception)
            {
              return Json(new List<ChartModel>());
            }
        }


        [HttpPost]
        public ActionResult GetEmployeeDistributionStatistics(int distributionLevel, int? drillDownFlag, int? fieldCode, string code, byte? locationCode)
        {
            // A missing or zero locationCode falls back to the user's own location, cast to byte?.
            if (!locationCode.HasValue || locationCode == 0)
                locationCode = (byte?)CurrentUser.LocationCode;

            EmployeeDistributionRepository repository = new EmployeeDistributionRepository(ConnectionString, CurrentLanguage);
            // A non-null drillDownFlag selects the six-argument overload. A null fieldCode becomes
            // 0 through GetValueOrDefault, so drillDownFlag 2 with no fieldCode sends 2 and 0.
            // Without drillDownFlag, fieldCode and code are ignored.
            List<ChartModel> chartData = drillDownFlag != null ? repository.GetEmployeeDistributionStatistics(string.Join(",", CurrentUser.UserEmployees), distributionLevel, locationCode.GetValueOrDefault(), drillDownFlag.GetValueOrDefault(), fieldCode.GetValueOrDefault(), code)
                                                                                                                                                                                                    : repository.GetEmployeeDistributionStatistics(string.Join(",", CurrentUser.UserEmployees), distributionLevel, locationCode.GetValueOrDefault());

            return Json(chartData);
        }


        [HttpPost]
        public ActionResult GetEmployeeBirthDate(DateTime fromDate, DateTime toDate)
        {
            DashboardModelSearch search = new DashboardModelSearch();
            search.FromDate = fromDate;
            search.ToDate = toDate;
            search.SectionCodes = string.Join(",", CurrentUser.UserSections);
            search.EmployeeCodes = string.Join(",", CurrentUser.UserEmployees);

            EmployeeBirthDateRepository repository = new EmployeeBirthDateRepository(ConnectionString, CurrentLanguage);
            List<ChartModel> chartData = repository.GetBirthDatesEmpSections(search);

            return Json(chartData);
        }


        /// <summary>
        /// Feeds a Kendo grid: ToDataSourceResult pages, sorts and filters the repository's full
        /// list in memory. AllowGet lets the grid read the result with a GET request.
        /// </summary>
        public ActionResult GetSectionsApproval([DataSourceRequest] DataSourceRequest request, SectionsApprovalModel search)
        {
            // The user's sections are converted with ToString because the requested codes arrive
            // as text and are matched as strings.
            List<string> userSections = CurrentUser.UserSections.Select(s => s.ToString()).ToList();
            // Requested codes are trimmed and kept only if the user owns them, and duplicates are
            // kept. With user sections 10 and 20, " 20, 30" yields "20".
            List<string> allowedSections = string.IsNullOrEmpty(search.SectionCode)
                ? new List<string>()
                : search.SectionCode.Split(',').Select(c => c.Trim()).Where(c => userSections.Contains(c)).ToList();
            // When nothing was requested or no requested code matched, the search widens to all of
            // the user's sections instead of returning nothing.
            if (allowedSections.Count == 0)
            {
                search.SectionCode = string.Join(",", CurrentUser.UserSections);
            }
            else
            {
                search.SectionCode = string.Join(",", allowedSections);
            }
            // The filtered SectionCode is written back into the posted model, which then serves as
            // the search passed to the repository.
            SectionsApprovalRepository repository = new SectionsApprovalRepository(ConnectionString
                                                              , CurrentLanguage);
            List<SectionsApprovalModel> data = repository.GetSectionsApproval(search);

            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }


        [HttpPost]
        public ActionResult GetRequiredDocument()
        {
            // Only the user's section and employee scope filters the required-document counts; no
            // date range is involved.
            DashboardModelSearch search = new DashboardModelSearch();
            search.SectionCodes = string.Join(",", CurrentUser.UserSections);
            search.EmployeeCodes = string.Join(",", CurrentUser.UserEmployees);

            RequiredDocumentsRepository repository = new RequiredDocumentsRepository(ConnectionString, CurrentLanguage);
            List<ChartModel> chartData = repository.GetRequiredDocumentsTypes(search);

            return Json(chartData);
        }



        [HttpPost]
        public ActionResult Get_AcademicRequestsChartStatistics(DateTime fromDate, DateTime toDate, bool deptPendingAcademic, bool deptAcceptedAcademic, bool deptRefusedAcademic)
        {
            // Mirrors GetSelfServiceStatistics with academic flag names but calls
            // GetAcademicRequests and leaves HaveEmployee unset.
            DashboardModelSearch search = new DashboardModelSearch();
            search.FromDate = fromDate;
            search.ToDate = toDate;
            search.DeptPending = deptPendingAcademic;
            search.DeptAccepted = deptAcceptedAcademic;
            search.DeptRefused = deptRefusedAcademic;
            search.SectionCodes = string.Join(",", CurrentUser.UserSections);
            search.UserCode = CurrentUser.UserCode;
            search.EmployeeCodes = string.Join(",", CurrentUser.UserEmployees);

            SelfServiceRequestsRepository repository = new SelfServiceRequestsRepository(ConnectionString, CurrentLanguage);
            List<ChartModel> chartData = repository.GetAcademicRequests(search);

            return Json(chartData);
        }


        [HttpPost]
        public ActionResult GetPenaltyType(DateTime fromPenaltyTypeDate, DateTime toPenaltyTypeDate, List<int> srchDepartment)
        {
            try
            {
                // The date range and the optional department list form the whole search. A null
                // list leaves SrchDepartment unset, and department 7 and 12 become "7,12".
                PenaltiesTypesSearch search = new PenaltiesTypesSearch();
                search.FromDate = fromPenaltyTypeDate;
                search.ToDate = toPenaltyTypeDate;
                if (srchDepartment != null)
                {
                    search.SrchDepartment = string.Join(",", srchDepartment);
                }

                DepartmentStatisticsRepository repository = new DepartmentStatisticsRepository(ConnectionString, CurrentLanguage);
                List<ChartModel> chartData = repository.GetPenaltyTypeForDepartment(search);

                return Json(chartData);
            }
            catch (Exception)
            {
                return Json(new List<ChartModel>());
            }
        }


        /// <summary>
        /// Returns EmployeesSexChartModel rows rather than ChartModel, scoped by the user's
        /// employee codes.
        /// </summary>
        public ActionResult GetNumberMaleAndFemale(List<string> srchLocations)
        {
            DashboardModelSearch search = new DashboardModelSearch();
            EmployeeStatisticsRepository repository = new EmployeeStatisticsRepository(ConnectionString, CurrentLanguage);
            search.EmployeeCodes = string.Join(",", CurrentUser.UserEmployees);

            // Location codes are optional. When none are posted, SrchLocations stays unset and
            // only the employee scope applies.
            if (srchLocations != null)
            {
                search.SrchLocations = string.Join(",", srchLocations);
            }

            List<EmployeesSexChartModel> chartData = repository.GetNumberMaleAndFemaleBranch(search);

            return Json(chartData);
        }


        [HttpPost]
        public ActionResult GetCountOfDepartmentVaction(DateTime fromDate, DateTime toDate, List<string> VacationTypes)
        {
            try
            {
                DashboardModelSearch search = new DashboardModelSearch();
                search.FromDate = fromDate;
                search.ToDate = toDate;
                if (VacationTypes != null)
                {
                    // Vacation codes go into SrcVacationCode as one comma-separated string, so "1"
                    // and "4" give "1,4". A null list leaves the field unset.
                    search.SrcVacationCode = string.Join(",", VacationTypes);
                }
                DepartmentStatisticsRepository repository = new DepartmentStatisticsRepository(ConnectionString, CurrentLanguage);
                List<ChartModel> chartData = repository.GetCountOfDepartmentVaction(search);

                return Json(chartData);
            }
            catch (Exception)
            {
                // As in the other guarded actions, a failure yields an empty chart rather than an
                // error response.
                return Json(new List<ChartModel>());
            }
        }


        [HttpPost]
        public ActionResult GetDepartmentPenaltiesStatistics(DateTime fromDate, DateTime toDate, List<string> penaltyCodes)
        {
            try
            {
                DashboardModelSearch search = new DashboardModelSearch();
                search.FromDate = fromDate;
                search.ToDate = toDate;
                if (penaltyCodes != null )
                {
                    // Penalty codes are joined the same way into SrcPenaltyCode. A null list
                    // leaves it unset, so only the date range filters the query.
                    search.SrcPenaltyCode = string.Join(",", penaltyCodes);
                }
                DepartmentStatisticsRepository repository = new DepartmentStatisticsRepository(ConnectionString, CurrentLanguage);
                List<ChartModel> chartData = repository.GetDepartmentPenaltiesStatistics(search);

                return Json(chartData);
            }
            catch (Exception)
            {
                return Json(new List<ChartModel>());
            }
        }

        [HttpPost]
        public ActionResult GetQualification()
        {
            try
            {
                // Takes no request parameters and sends no user scope; the repository gets only
                // the connection string and language.
                QualificationRepository repository = new QualificationRepository(ConnectionString, CurrentLanguage);
                List<ChartModel> chartData = repository.GetCountOfQualification();

                return Json(chartData);
            }
            catch (Exception)
            {
                return Json(new List<ChartModel>());
            }
        }
    }
}
