/*
 * Serves a dashboard for administrative communications. Index checks the user's permissions and
 * authority setup, then fills ViewBag with counts and filter defaults for each section the user
 * may see. The POST actions return JSON statistics that the page's charts request. Each action
 * builds its own repository from ConnectionString and CurrentLanguage and reads CurrentUser for
 * location and authority defaults. Every JSON action catches any exception and returns an empty
 * list, so a failed query shows up as empty data rather than an error response.
 */
using BLL.AdminComm;
using BLL.Common;
using Models.AdminComm;
using Models.Base.Resources;
using Models.Common;
using Models.Dashboard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using ERPWeb.Models;
using Models.Base;
namespace ERPWeb.Areas.AdminComm.Controllers
{
    using Models = global::Models;
    public class AdminCommDashboardController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {

            // The dashboard permission is checked first; without it the user gets the UnAuthorized
            // view and no repository is touched.
            if (!CheckAuthorization((int)Authorization.VAC_Dashboard))
            {
                return View(UnAuthorized);
            }
            // This null check has to run before any of the Select calls on UserAuthorities below,
            // which would throw on a null collection.
            if (CurrentUser.UserAuthorities == null)
            {
                return View("_ShowMessage", new WindowMessage { Message = ValidationMessageRes.MsgUserAuthorityUndefined });
            }
            else
            {
                // A CEOAuthorityCode of 0 means no CEO authority is set for the user's location,
                // and the dashboard is refused.
                if (CurrentUser.CEOAuthorityCode == 0)
                {
                    return View("_ShowMessage", new WindowMessage { Message = ValidationMessageRes.MsgCEOAuthorityUndefinedForLocation });
                }
                // A zero ACAuthorityCode is rejected only when ACMode is Disable; in any other
                // mode the page still loads with no AC authority.
                if (CurrentUser.ACAuthorityCode == 0 && AppSettings.ACMode == (int)ACModes.Disable)
                {
                    return View("_ShowMessage", new WindowMessage { Message = ValidationMessageRes.MsgACAuthorityUndefinedForLocation });
                }
            }
          
          
            // Each section's count is computed only when the user holds that section's permission;
            // otherwise its ViewBag entry is never set, so the view must cope with a missing
            // value.
            if (CheckAuthorization((int)Authorization.AC_OutTransactions))
            {
                TransactionSearch serachModel = new TransactionSearch
                {
                    MyAuthoritiesIdz = CurrentUser.UserAuthorities.Select(p => new int?(p.AuthorityCode))
                };
                TransactionRepository repo = new TransactionRepository(ConnectionString, CurrentLanguage);
                ViewBag.OutgoingTransactionCount = repo.GetOutgoingTransactionsCount(serachModel);
            }
            if (CheckAuthorization((int)Authorization.AC_InTransactions))
            {
                // Incoming transactions are narrowed further than outgoing ones by the user's
                // location and the configured AC mode.
                TransactionSearch serachModel = new TransactionSearch
                {
                    MyAuthoritiesIdz = CurrentUser.UserAuthorities.Select(p=>new int?(p.AuthorityCode)),
                    LocationCode = CurrentUser.LocationCode,
                    SrchACMode = AppSettings.ACMode
                };
                TransactionRepository repo = new TransactionRepository(ConnectionString, CurrentLanguage);
                ViewBag.IncomingTransactionCount = repo.GetIncomingTransactionsCount(serachModel);
            }
            if (CheckAuthorization((int)Authorization.AC_WF_Transactions))
            {
                // Employee workflow transactions are searched by location and user code, not by
                // the user's authorities.
                var serachModel = new EmpTransactionSearch
                {
                    SrchLocationCode = CurrentUser.LocationCode,
                    SrchUserCode = CurrentUser.UserCode
                };
                EmpTransactionRepository repo = new EmpTransactionRepository(ConnectionString, CurrentLanguage);
                ViewBag.EmpTransactionsCount = repo.GetEmpTransactionsCount(serachModel);
            }
            if (CheckAuthorization((int)Authorization.AC_Decisions))
            {
                DecisionSearch serachModel = new DecisionSearch
                {
                    MyAuthoritiesIdz = CurrentUser.UserAuthorities.Select(p => p.AuthorityCode).ToList(),
                    SrchLocationCode = CurrentUser.LocationCode
                };
                DecisionRepository repo = new DecisionRepository(ConnectionString,CurrentLanguage);
                ViewBag.DecisionsCount = repo.GetDecisionsCount(serachModel);
            }

            if (CheckAuthorization((int)Authorization.AC_Statistics_Dashboard_Decision_Transactions_Services_Authorities_Locations)
                || CheckAuthorization((int)Authorization.AC_Statistics_Dashboard_DecisionPerAuthType)
                || CheckAuthorization((int)Authorization.AC_Statistics_Dashboard_TransactionPerAuthType)
                || CheckAuthorization((int)Authorization.AC_Statistics_Dashboard_TransactionsPerMonthPerAuthority))
            {
                // The current UTC time is converted to the client's local time, so the default
                // year and half-year follow the user's clock.
                var dt = GetClientDateTime(DateTime.UtcNow);
                ViewBag.Year = dt.Year;
                int fromMonth = dt.Month;
                // Defaults the month filter to the current half-year. For example, month 8 gives
                // months 7 to 12, and month 6 gives months 1 to 6. These values come back as
                // srchFromMonth and srchToMonth in the POST actions.
                if (fromMonth > 6)
                {
                    ViewBag.FromMonth = 7;
                    ViewBag.ToMonth = 12;
                }
                else
                {
                    ViewBag.FromMonth = 1;
                    ViewBag.ToMonth = 6;
                }

                List<int> userlocations = new List<int>();
                // The codes of all the user's locations are passed to GetLocationsAccess, and the
                // returned models fill the location picker.
                userlocations.AddRange(CurrentUser.UserLocations.Select(t => t.LocationCode));
                LocationRepository locRepo = new LocationRepository(ConnectionString,CurrentLanguage);
                List<LocationModel> userLocationsList = locRepo.GetLocationsAccess(userlocations);
                ViewBag.UserLocations = userLocationsList;

                ViewBag.LocationCode = CurrentUser.LocationCode;
            }

            // The authority list is loaded if the user holds either of these two permissions;
            // GetTransactionsEnquiryStatistics checks the same pair.
            if (CheckAuthorization((int)Authorization.AC_Authorities) || CheckAuthorization((int)Authorization.AC_Statistics_Dashboard_Authorities))
            {
                AuthorityRepository repo = new AuthorityRepository(ConnectionString,CurrentLanguage);
                ViewBag.UserAuthorities = repo.GetUserAuthorities(CurrentUser.UserCode, CurrentUser.LocationCode);

            }
            // Set on every successful load, whatever sections the user may see.
            ViewBag.UserAuthorityCode = CurrentUser.UserAuthorityCode;
            return View();

        }

        [HttpPost]
        public ActionResult GetTransactionsStatistics(int? authorityCode)
        {
            try
            {
                ACDashboardRepository repo = new ACDashboardRepository(ConnectionString,CurrentLanguage);
                // A null authorityCode is passed straight through; the filtering is left to the
                // repository, together with the AC mode and the user's location.
                List<TransactionStatistic> result = repo.GetTransactionsStatistics(authorityCode, AppSettings.ACMode, CurrentUser.LocationCode);

                return Json(result);
            }
            catch (Exception)
            {
                return Json(new List<TransactionStatistic>());
            }
        }

        [HttpPost]
        public ActionResult GetTransactionsPendingStatistics(int? authorityCode)
        {
            try
            {
                // A config value that Convert.ToBoolean cannot parse, or a missing parameter,
                // throws here, and the catch turns that into an empty list.
                bool pendingOnOneAuthority =Convert.ToBoolean(ERPWeb.Helper.CommonHelper.GetConfigParameter("ACPendingOnOneAuthority").ConfigValue);
                ACDashboardRepository repo = new ACDashboardRepository(ConnectionString, CurrentLanguage);
                // Both the user's AC and CEO authority codes go to the repository alongside the
                // flag, which decides whether pending items count against one authority.
                List<TransactionStatistic> result = repo.GetTransactionsPending(authorityCode, CurrentUser.ACAuthorityCode, CurrentUser.CEOAuthorityCode, AppSettings.ACMode, CurrentUser.LocationCode, pendingOnOneAuthority);

                return Json(result);
            }
            catch (Exception)
            {
                return Json(new List<TransactionStatistic>());
            }
        }

        [HttpPost]
        public ActionResult GetTransactionAuthoritiesStatistics(int? srcAuthorityCode,int srchFromMonth,int srchToMonth,int srchPYear,List<int> srchUserLocations)
        {
            try
            {
                // Both bounds are the first day of their month, so months 7 and 12 give the first
                // of month 7 and the first of month 12. A month outside 1 to 12 makes the DateTime
                // constructor throw, and the caller then gets an empty list.
                var fromDate =new DateTime(srchPYear, srchFromMonth, 1);
                var toDate = new DateTime(srchPYear, srchToMonth, 1);

                // Copies the posted value unchanged; a null authority stays null.
                int? SrcAuthorityCode = null;
                if (srcAuthorityCode.HasValue)
                {
                    SrcAuthorityCode = srcAuthorityCode.GetValueOrDefault();
                }
                // Only a null list is replaced with all of the user's location codes; an empty
                // posted list is passed on as it is.
                if (srchUserLocations== null)
                {
                    srchUserLocations = new List<int>();
                    srchUserLocations.AddRange(CurrentUser.UserLocations.Select(t=>t.LocationCode));
                }
                ACDashboardRepository repo = new ACDashboardRepository(ConnectionString,CurrentLanguage);
                List<TransactionStatistic> result = repo.GetTransactionAuthoritiesStatistics(SrcAuthorityCode, fromDate, toDate, srchUserLocations);
                return Json(result);
            }
            catch (Exception)
            {
                return Json(new List<TransactionStatistic>());
            }
        }

        [HttpPost]
        public ActionResult GetTransactionAuthoritiesPercentage(List<int?> SrchAuthorityCodes, int srchFromMonth, int srchToMonth, int srchPYear, List<int> srchUserLocations)
        {
            try
            {
                // With no authorities posted, the percentages are computed for a one-element list
                // holding the user's own UserAuthorityCode.
                if (SrchAuthorityCodes == null)
                {
                    SrchAuthorityCodes = new List<int?> { CurrentUser.UserAuthorityCode };
                }

                // Builds the same first-of-month bounds as GetTransactionAuthoritiesStatistics; an
                // invalid month falls into the catch.
                var fromDate = new DateTime(srchPYear, srchFromMonth, 1);
                var toDate = new DateTime(srchPYear, srchToMonth, 1);
                if (srchUserLocations == null)
                {
                    srchUserLocations = new List<int>();
                    srchUserLocations.AddRange(CurrentUser.UserLocations.Select(t => t.LocationCode));
                }
                
                ACDashboardRepository repo = new ACDashboardRepository(ConnectionString, CurrentLanguage);
                List<TransactionStatistic> result = repo.GetTransactionsAuthoritiesPercentageDashboard(SrchAuthorityCodes, fromDate, toDate,srchUserLocations);
                return Json(result);
            }
            catch (Exception)
            {
                return Json(new List<TransactionStatistic>());
            }
        }

        [HttpPost]
        public ActionResult GetTransactionAuthoritiesAllStatistics(int? srcAuthorityCode, int srchFromMonth, int srchToMonth, int srchPYear, List<int> srchUserLocations)
        {
            try
            {
                var fromDate = new DateTime(srchPYear, srchFromMonth, 1);
                var toDate = new DateTime(srchPYear, srchToMonth, 1);

                int? SrcAuthorityCode = null;
                if (srcAuthorityCode.HasValue)
                {
                    SrcAuthorityCode = srcAuthorityCode.GetValueOrDefault();
                }
                if (srchUserLocations == null)
                {
                    srchUserLocations = new List<int>();
                    srchUserLocations.AddRange(CurrentUser.UserLocations.Select(t => t.LocationCode));
                }

                ACDashboardRepository repo = new ACDashboardRepository(ConnectionString, CurrentLanguage);
                // Returns full report rows rather than TransactionStatistic items, so the fallback
                // in the catch is an empty list of the same report type.
                List<TransactionAuthoritiesReportModel> result = repo.GetTransactionAuthoritiesAllStatistics(SrcAuthorityCode, fromDate, toDate, srchUserLocations);
                return Json(result);
            }
            catch (Exception)
            {
                return Json(new List<TransactionAuthoritiesReportModel>());
            }
        }

        [HttpPost]
        public ActionResult GetTransactionAuthoritiesStatisticsPerMonth(int srchPYear, List<int> srchUserLocations)
        {
            try
            {
                if (srchUserLocations == null)
                {
                    srchUserLocations = new List<int>();
                    srchUserLocations.AddRange(CurrentUser.UserLocations.Select(t => t.LocationCode));
                }
                ACDashboardRepository repo = new ACDashboardRepository(ConnectionString,CurrentLanguage);
                // Takes only a year, so the month filters chosen on the page do not apply to this
                // chart.
                List<ChartModel> result = repo.GetTransactionAuthStatisticsPerMonth(srchPYear,srchUserLocations);

                return Json(result);
            }
            catch (Exception)
            {
                return Json(new List<ChartModel>());
            }
        }

        [HttpPost]
        public ActionResult GetTransactionsEnquiryStatistics(int? srcAuthorityCode)
        {
            try
            {
                // The permission pair from Index is rechecked here because this action can be
                // posted to directly; without either permission it returns an empty list.
                if (!CheckAuthorization((int)Authorization.AC_Authorities) && !CheckAuthorization((int)Authorization.AC_Statistics_Dashboard_Authorities))
                {
                    return Json(new List<TransactionStatistic>());
                }
                Models.AdminComm.TransactionSearch transactionSearchModel = new Models.AdminComm.TransactionSearch();
                TransactionRepository repo = new TransactionRepository(ConnectionString,CurrentLanguage);
                var ceoUserCode = repo.GetCeoUserCode();
                // The search covers only the requested authority, and a null srcAuthorityCode is
                // kept as a null entry in the list.
                transactionSearchModel.MyAuthoritiesIdz = new List<int?> { srcAuthorityCode };
                AuthorityRepository authRepo = new AuthorityRepository(ConnectionString,CurrentLanguage);
                // GetValueOrDefault yields 0 for a null code, so the kind lookup and the user
                // lookup below both run with authority 0.
                transactionSearchModel.IsAcAuthority = authRepo.GetAuthorityKind(srcAuthorityCode.GetValueOrDefault()) ==
                                                       (int)Authoritykind.AC;
                transactionSearchModel.LocationCode = CurrentUser.LocationCode;
                SecurityUserAuthorityRepository userRepo = new SecurityUserAuthorityRepository(ConnectionString,CurrentLanguage);
                var ceogRepo = userRepo.GetAuthorityUsers(srcAuthorityCode.GetValueOrDefault());
                ACDashboardRepository acRepo=new ACDashboardRepository(ConnectionString,CurrentLanguage);
                // Only the first user returned for the authority is used. If the authority has no
                // users, indexing the list throws and the catch returns an empty list.
                var result = acRepo.GetTransEnquiryForReply(transactionSearchModel, ceoUserCode, ceogRepo[0].SecurityUserCode);
                return Json(result);
            }
            catch (Exception)
            {
                return Json(new List<TransactionStatistic>());
            }
        }
    }
    }
