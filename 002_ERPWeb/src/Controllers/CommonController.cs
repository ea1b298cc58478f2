/*
 * Serves the ERP web client's shared JSON and file endpoints from one MVC controller: lookup lists
 * for drop-downs, employee, section and user searches scoped to the signed-in user, date
 * conversions, a month counter, URL building, and reads of stored request and page files. Most
 * actions build a fresh repository, or call a static helper, with the base controller's
 * ConnectionString, CurrentLanguage and CurrentUser. The only state kept between requests is the
 * per-session notification entries in HttpContext.Cache and the responses held by the OutputCache
 * attributes. Employee searches fill an EmployeeSearch from CurrentUser's sections, employees and
 * locations, and many first call CheckEmployeePrivilageRequest and answer an empty list when it
 * fails. File actions build a base folder from a branch folder, a request type or page, and a
 * seven-digit code, pass the requested name through ResolveInsideFolder, and on any exception log
 * it and answer empty content.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Models.Base;
using Models.Common;
using Models.Personal;
using Models.AdminComm;
using BLL.Common;
using BLL.Logging;
using BLL.WorkFlow;
using System.IO;
using ERPWeb.Helper;
using ERPWeb.Helper;
using BLL.Personal;
using SST.Integration;
using ERPWeb.Models;
using BLL.Dashboard;
using BLL.Base;
using Models.Dashboard;
using System.Collections.Concurrent;
using Kendo.Mvc;
using Kendo.Mvc.UI;
using SSTArchitectureBase.Paging;
using SSTArchitectureBase.ExtensionMethods;
using Models.WorkFlow;
using Telerik.Reporting;
using Models.SSTWebClients;
using BLL.ConsolidatedDashboard;
using Task = System.Threading.Tasks.Task;

namespace ERPWeb.Controllers
{
    /// <summary>
    /// Each action returns JSON, a file or a view to the browser; most JSON actions pass
    /// JsonRequestBehavior.AllowGet, because MVC's Json result refuses GET requests without it.
    /// </summary>
    public class CommonController : BaseController
    {
        /// <summary>
        /// Converts a Gregorian date string to its Hijri form through
        /// DateUtilities.ConvertDateToHijri. A null or empty date answers an empty JSON string.
        /// Text that cannot be parsed makes DateTime.Parse throw FormatException, and this action
        /// does not catch it.
        /// </summary>
        public JsonResult ConvertGregorainToHijriDate(string date)
        {
            if (string.IsNullOrEmpty(date))
                return Json(string.Empty, JsonRequestBehavior.AllowGet);
            // Parsing under the "en" culture keeps the day and month order the same whatever
            // culture the request thread runs under, so the same input text always yields the same
            // DateTime.
            DateTime d = DateTime.Parse(date, CultureInfo.GetCultureInfoByIetfLanguageTag("en"));

            // The Hijri value from the helper is returned as it comes, with no formatting applied
            // here.
            var res = DateUtilities.ConvertDateToHijri(d);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The reverse conversion hands the Hijri text straight to
        /// DateUtilities.ConvertDateToGregorianJS without parsing it here, so the accepted formats
        /// are that helper's. Only null or empty input is answered early, with an empty string.
        /// </summary>
        public JsonResult ConvertHijriToGregorainDate(string date)
        {
            if (string.IsNullOrEmpty(date))
                return Json(string.Empty, JsonRequestBehavior.AllowGet);
            // The result is whatever the JS-oriented helper produces; this action adds no date
            // formatting of its own.
            var res = DateUtilities.ConvertDateToGregorianJS(date);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Polls a value that other code leaves in HttpContext.Cache for this browser session. The
        /// cache key is the given cacheKey, an underscore and the session ID, so two sessions
        /// polling the same cacheKey never read each other's entries.
        /// </summary>
        public JsonResult ShowNotification(string cacheKey)
        {
            object result;

            // The session ID ties the entry to the caller's session; a request without an
            // established session gets a new ID, which matches no stored entry.
            var sId = HttpContext.Session.SessionID;

            // No entry means nothing is waiting, and the action answers JSON null.
            if (HttpContext.Cache[cacheKey + "_" + sId] == null)
                result = null;
            else
            {
                // The entry's key is built the same way for the check, the read and the removal,
                // so all three address one entry.
                result = HttpContext.Cache[cacheKey + "_" + sId];
                // Any value whose string form is not "-99" is delivered once and then removed, so
                // the next poll answers null. A value whose string form is "-99" is left in place
                // and is returned on every later poll until something else replaces or removes it.
                if (result.ToString() != "-99")
                    HttpContext.Cache.Remove(cacheKey + "_" + sId);
            }


            // The cached object is serialized as it stands, whether a number, a string or a richer
            // object.
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns CommonHelper's Boolean choice list for a drop-down; the list is built by the
        /// helper, not read through a repository.
        /// </summary>
        public JsonResult GetBooleanTypes()
        {
            List<LookupModel> res = CommonHelper.GetBooleanTypes();

            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns CommonHelper's killer-question status list; with no OutputCache attribute it is
        /// rebuilt on every request.
        /// </summary>
        public JsonResult GetKillerQuestionStatus()
        {
            List<LookupModel> res = CommonHelper.GetKillerQuestionStatus();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns CommonHelper's result status list for a drop-down, with no caching and no
        /// dependence on the current user.
        /// </summary>
        public JsonResult GetResultStatus()
        { 
            List<LookupModel> res= CommonHelper.GetResultStatus();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns CommonHelper's evaluation status list; like the other helper-based lists it
        /// takes no request parameters.
        /// </summary>
        public JsonResult GetEvaluationStatus()
        {
            List<LookupModel> res = CommonHelper.GetEvaluationStatus();
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Get Periods 
        /// </summary>
        /// <returns></returns>
        public JsonResult GetPerioStatus()
        {
           // The action is reached by the name GetPerioStatus while its list comes from
           // CommonHelper.GetPeriodStatus, so a client must call the action by the shorter
           // spelling.
           List< LookupModel> res = CommonHelper.GetPeriodStatus();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// This action answers with CommonHelper.GetEmployeeStatusType, while
        /// GetEmployeeStatusActiveOrNot below answers with CommonHelper.GetEmployeeStatus; the two
        /// helper lists are distinct.
        /// </summary>
        public JsonResult GetEmployeeStatus()
        {
            List<LookupModel> res = CommonHelper.GetEmployeeStatusType();
            return Json(res, JsonRequestBehavior.AllowGet);

        }
                
        /// <summary>
        /// Returns CommonHelper.GetEmployeeStatus, the helper list the neighbouring
        /// GetEmployeeStatus action does not use.
        /// </summary>
        public JsonResult GetEmployeeStatusActiveOrNot()
        {
            List<LookupModel> res = CommonHelper.GetEmployeeStatus();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns CommonHelper's employee type list for a drop-down, rebuilt on each request.
        /// </summary>
        public JsonResult GetEmployeeType()
        {
            List<LookupModel> res = CommonHelper.GetEmployeeType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        ///  Get Scholarship For 
        /// </summary>
        /// <returns></returns>
        public JsonResult GetScholarshipFor()
        {
            // Returns CommonHelper's scholarship-for choice list unchanged.
            List<LookupModel> res = CommonHelper.GetScholarshipFor();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        
        /// <summary>
        /// isShortName passes straight to CommonHelper.GetDayOfWeekName, which chooses between
        /// short and full day names; a request without the value fails model binding, since the
        /// parameter is a non-nullable bool with no default.
        /// </summary>
        public JsonResult GetDaysOfWeekNames(bool isShortName)
        {
            List<LookupModel> res = CommonHelper.GetDayOfWeekName(isShortName);
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        
        /// <summary>
        /// Returns CommonHelper's expiry notification type list for a drop-down.
        /// </summary>
        public JsonResult GetExpiryNotificationsType()
        {
           List<LookupModel> res = CommonHelper.GetExpiryNotificationsType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns CommonHelper's duration type list; no parameters affect it.
        /// </summary>
        public JsonResult GetDurationTypes()
        {
            List<LookupModel> res = CommonHelper.GetDurationTypes();
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Returns CommonHelper's evaluation stage type list for a drop-down.
        /// </summary>
        public JsonResult GetEvaluationStageTypes()
        {
            List<LookupModel> res = CommonHelper.GetEvaluationStageTypes();
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Returns CommonHelper's stages-apply-for-job type list, built per request.
        /// </summary>
        public JsonResult GetStagesApplyForJobTypes()
        {
            List<LookupModel> res = CommonHelper.GetStagesApplyForJobTypes();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns CommonHelper's candidate offer type list unchanged.
        /// </summary>
        public JsonResult GetCandidateOfferTypes()
        {
            List<LookupModel> res = CommonHelper.GetCandidateOfferTypes();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns CommonHelper's candidate hire type list unchanged.
        /// </summary>
        public JsonResult GetCandidateHireTypes()
        {
            List<LookupModel> res = CommonHelper.GetCandidateHireTypes();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns CommonHelper's confidentiality degree list for a drop-down.
        /// </summary>
        public JsonResult GetConfidentialityDegrees()
        {
            List<LookupModel> res = CommonHelper.GetConfidentialityDegrees();
            return Json(res, JsonRequestBehavior.AllowGet);
        }




        /// <summary>
        /// OutputCache with Duration 60 and VaryByParam "*" keeps each response for 60 seconds per
        /// distinct set of request parameters, so calls within that window skip the repository and
        /// the database; a change to the action types shows only after the entry expires.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetActionTypes()
        {
            // The AdminComm LookupRepository is used here. The Common and WorkFlow namespaces hold
            // classes of the same name, which is why every use in this controller is fully
            // qualified.
            BLL.AdminComm.LookupRepository lookupRepository = new BLL.AdminComm.LookupRepository(ConnectionString, CurrentLanguage);
            var res = lookupRepository.GetActionTypes();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Transaction statuses from the AdminComm lookup repository, cached for 60 seconds per
        /// parameter set.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetTransactionStatuses()
        {
            BLL.AdminComm.LookupRepository lookupRepository = new BLL.AdminComm.LookupRepository(ConnectionString, CurrentLanguage);
            var res = lookupRepository.GetTransactionStatuses();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached filtered variant of the transaction status list.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetTransactionStatusesFilterd()
        {
            BLL.AdminComm.LookupRepository lookupRepository = new BLL.AdminComm.LookupRepository(ConnectionString, CurrentLanguage);
            // Removes the Notified and Released statuses in memory after the full list is read;
            // the lazy Where is enumerated when the JSON result is serialized.
            var res = lookupRepository.GetTransactionStatuses().Where(p=>p.TransactionStatusCode != (int)TransactionStatus.Notified &&p.TransactionStatusCode != (int)TransactionStatus.Released );
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// User types limited to a fixed set of four codes, cached for 60 seconds.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetUserTypesAvailable()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            // These four codes are passed to the Common lookup repository as the set it works
            // with; adding or removing a code changes which user types this drop-down can offer.
            int[] res = new int[] { 10, 11, 12, 13 };
            List<UserTypeModel> result = lookupRepository.GetUserTypesAvailable(res);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached list of all user types.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetUserTypes()
        {        
            // This list comes from the Common SecurityRepository's GetAllUserType, not from the
            // lookup repository used by the neighbouring actions.
            BLL.Common.SecurityRepository _securityRepository = new BLL.Common.SecurityRepository(ConnectionString, CurrentLanguage);
            List<UserTypeModel> res = _securityRepository.GetAllUserType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached list of user types together with organisation entries, from the Common lookup
        /// repository.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetAllUserTypesAndOrg()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<UserTypeModel> res =lookupRepository.GetAllUserTypesAndOrg();
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        ///  Get Uaser Types And Org Without SpecifiedUser
        ///  to be used in sending message to all
        /// </summary>
        /// <returns></returns>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetAllUserTypesAndOrgWithoutSpecifiedUser()
        {
            // Starts from the same GetAllUserTypesAndOrg list as the action above.
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            // Drops every entry whose UserTypeCode equals UserTypes.User and keeps all the others;
            // the filter runs in memory on the repository's list.
            var res = lookupRepository.GetAllUserTypesAndOrg().Where(p=>p.UserTypeCode != (int)UserTypes.User);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached education status list from the Common lookup repository.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetEducationStatus()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<EducationStatusModel> res = lookupRepository.GetEducationStatus();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached contract list from the Common lookup repository, in EducationStatusModel's
        /// sibling type ContractModel.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetContracts()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<ContractModel> res = lookupRepository.GetContracts();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached level list whose items carry text only.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetLevels()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            // DropDownTextKinds.Text asks for plain names; GetLevelsWithCodes below asks the same
            // method for TextWithCode, so the two actions differ only in how each item's display
            // text is built.
            List<LevelModel> res = lookupRepository.GetLevels(CurrentLanguage, DropDownTextKinds.Text);
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Cached grade list as GradeModel items from the Common lookup repository.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetGrades()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<GradeModel> res = lookupRepository.GetGrades();
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Cached promotion reason list; the action is reached as GetPromotionReasonss and calls
        /// the repository's GetPromotionResons.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetPromotionReasonss()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<PromotionReasonModel> res = lookupRepository.GetPromotionResons();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached employee grades as LookupModel items from the WorkFlow lookup repository, which
        /// is a different source from the GradeModel list of GetGrades.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetEmployeeGrade()
        {
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            List<LookupModel> res = lookupRepository.GetEmployeeGrade();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached levels whose display text includes each level's code.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetLevelsWithCodes()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<LevelModel> res = lookupRepository.GetLevels(CurrentLanguage, DropDownTextKinds.TextWithCode);
            return Json(res, JsonRequestBehavior.AllowGet);
        }



        //************************** Start Sections ************************//
        public JsonResult GetAllSections()
        {
            // Every section through SectionRepository, with no user, location or privilege value
            // passed.
            SectionRepository sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            var res = sectionRepository.GetAllSections();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The filter text goes unchanged to the repository, which decides how it is matched; no
        /// caching applies.
        /// </summary>
        public JsonResult GetFilterAllSections(string filter)
        {
            SectionRepository sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            var res = sectionRepository.GetFilterAllSections(filter);
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// A null or empty code answers an empty list without touching the database.
        /// </summary>
        public JsonResult GetSectionByCodeForMulSelect(string code)
        {
            if (string.IsNullOrEmpty(code))
                return Json(new List<SectionModel>(), JsonRequestBehavior.AllowGet);

            SectionRepository sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            var result = sectionRepository.GetSectionByCode(code);
            // The single section found is wrapped in a one-element list, so the client always
            // receives a JSON array rather than one object.
            return Json(new List<SectionModel>(1) { result }, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// A null or empty code answers an empty list; otherwise the users of that section come
        /// back as the repository returns them.
        /// </summary>
        public JsonResult GetSectionUsersByCode(string code)
        {
            if (string.IsNullOrEmpty(code))
            
                return Json(new List<SectionModel>(), JsonRequestBehavior.AllowGet);

            SectionRepository sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            var res = sectionRepository.GetSectionUsersByCode(code);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Sections granted to the signed-in user at the user's current location; both values come
        /// from CurrentUser, so the client cannot choose another user or location here.
        /// </summary>
        public JsonResult GetSectionUsers()
        {
            SecurityUserSectionRepository _securityUserSectionRepository = new SecurityUserSectionRepository(ConnectionString, CurrentLanguage);
            var result = _securityUserSectionRepository.GetSectionsByUser(CurrentUser.UserCode,
                                                                       CurrentUser.LocationCode);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        
        //************************** End Sections ************************//

        //************************** Start SecurityUserSection ************************//
        public JsonResult GetFilterSectionUsers(string filter, string divisionCode="",string departmentCode = "")
        {
            // Division and department codes default to empty strings when the client omits them;
            // they go to the repository with the filter and the TextWithCode display kind, which
            // makes each item's text carry its code.
            SecurityUserSectionRepository _securityUserSectionRepository = new SecurityUserSectionRepository(ConnectionString, CurrentLanguage);
            List<SecurityUserSectionModel> result = _securityUserSectionRepository.GetSectionsByUser(CurrentUser.UserCode,
                                                                       CurrentUser.LocationCode,
                                                                       DropDownTextKinds.TextWithCode,
                                                                       filter,divisionCode, departmentCode);
            return Json(result, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Same search as GetFilterSectionUsers, but the search text binds from a parameter named
        /// text, so clients that send that name reach the same repository call.
        /// </summary>
        public JsonResult GetFilterSectionUsersForMultiSelect(string text, string divisionCode = "", string departmentCode = "")
        {
            SecurityUserSectionRepository _securityUserSectionRepository = new SecurityUserSectionRepository(ConnectionString, CurrentLanguage);
            List<SecurityUserSectionModel> result = _securityUserSectionRepository.GetSectionsByUser(CurrentUser.UserCode,
                                                                         CurrentUser.LocationCode,
                                                                         DropDownTextKinds.TextWithCode,
                                                                         text, divisionCode, departmentCode);
            return Json(result, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Tries the user's own section privileges first and, only when none match, falls back to
        /// the sections the current employee manages.
        /// </summary>
        public JsonResult GetFilterSectionUsersOrDefault(string filter, string divisionCode = "", string departmentCode = "")
        {
            SecurityUserSectionRepository _securityUserSectionRepository = new SecurityUserSectionRepository(ConnectionString, CurrentLanguage);
            List<SecurityUserSectionModel> result = _securityUserSectionRepository.GetSectionsByUser(CurrentUser.UserCode,
                                                                       CurrentUser.LocationCode,
                                                                       DropDownTextKinds.TextWithCode,
                                                                       filter, divisionCode, departmentCode);
            // An empty privilege result is the only trigger for the fallback; any non-empty result
            // is returned as it is.
            if (result.Count == 0)
            {
                SectionRepository sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
                                // The fallback ignores filter, divisionCode and departmentCode, so
                                // it can return sections the privilege search would have excluded;
                                // a user without an employee record is looked up as employee 0.
                                List<SecurityUserSectionModel> managerSections = sectionRepository.GetEmpSectionManger(CurrentUser.EmployeeCode ?? 0);
                return Json(managerSections, JsonRequestBehavior.AllowGet);
            }
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Section privileges of the signed-in user at a chosen location.
        /// </summary>
        public JsonResult GetFilterSectionUsersByLocation(string filter, byte? LocationCode = null)
        {
            // A LocationCode sent by the client overrides the user's own location; without it the
            // user's location is cast to byte to match the parameter type.
            byte currentLocationCode = LocationCode != null ? LocationCode.Value : (byte)CurrentUser.LocationCode;
            SecurityUserSectionRepository _securityUserSectionRepository = new SecurityUserSectionRepository(ConnectionString, CurrentLanguage);
            var result = _securityUserSectionRepository.GetSectionsByUser(CurrentUser.UserCode,
                                                                       currentLocationCode,
                                                                       DropDownTextKinds.TextWithCode,
                                                                       filter);
            return Json(result, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Finds the user account behind an employee and returns that user's sections at the
        /// caller's location.
        /// </summary>
        public JsonResult GetFilterSectionByEmp(int? employeeCode, string filter )
        {
            // A missing employee code answers an empty list before any database call.
            if (!employeeCode.HasValue)
                return Json(new List<SecurityUserSectionModel>(), JsonRequestBehavior.AllowGet);
            SecurityUserRepository securityRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            // The employee is mapped to a security user code; an employee with no user account
            // answers an empty list.
            int? userCode = securityRepository.GetUserCodeByEmployeeCode(employeeCode.Value);
            if (!userCode.HasValue)
                return Json(new List<SecurityUserSectionModel>(), JsonRequestBehavior.AllowGet);
            SecurityUserSectionRepository _securityUserSectionRepository = new SecurityUserSectionRepository(ConnectionString, CurrentLanguage);
            // The target user's sections are read at the caller's location, not the employee's
            // own, and with the TextWithCode display kind.
            var result = _securityUserSectionRepository.GetSectionsByUser(userCode.Value,
                                                                       CurrentUser.LocationCode,
                                                                       DropDownTextKinds.TextWithCode,
                                                                       filter);
            return Json(result, JsonRequestBehavior.AllowGet);
        }


        //************************** End SecurityUserSection ************************//


        public JsonResult GetSectionUsersByLocation()
        {
            // Reads sections by the user's location alone through SectionRepository; unlike
            // GetSectionUsers no user code is passed.
            SectionRepository _sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            List<SectionModel> result = _sectionRepository.GetSections(CurrentUser.LocationCode);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Location-scoped sections narrowed by the filter text, again without a user code.
        /// </summary>
        public JsonResult GetSectionUsersByLocationFilter(string filter)
        {
            SectionRepository _sectionRepository = new SectionRepository(ConnectionString, CurrentLanguage);
            List<SectionModel> result = _sectionRepository.GetSectionsFilter(CurrentUser.LocationCode, filter);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetAllEmployees()
        {
            // Every employee the repository's GetAll yields; no CurrentUser value or privilege
            // check is applied before returning.
            EmployeeRepository EmployeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            List<EmployeeModel> res = EmployeeRepository.GetAll();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Scoped employee list: the search carries the user's sections, own employee code,
        /// employee list, location and the codes of all the user's locations, and the privilege
        /// check runs before the search.
        /// </summary>
        public JsonResult GetEmployees()
        {
            EmployeeSearch EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = CurrentUser.UserSections,
                EmpCode = CurrentUser.EmployeeCode,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode,
                SrchUserLocations = CurrentUser.UserLocations.Select(x=>x.LocationCode).ToList()
            };

            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);

            // The privilege check is made for the caller's own employee, with EmployeeCode ?? 0 so
            // a user without an employee record is checked as employee 0; a false answer yields an
            // empty list and the search never runs.
            bool hasEmpPrivilege = _EmployeeRepository.CheckEmployeePrivilageRequest(CurrentUser.UserCode, CurrentUser.EmployeeCode ?? 0, CurrentUser.UserEmployees, CurrentCountry, true);
            if (!hasEmpPrivilege)
                return Json(new List<EmployeeModel>(), JsonRequestBehavior.AllowGet);

            // The search itself uses the country from the base controller together with the scoped
            // EmployeeSearch.
            List<EmployeeModel> res = _EmployeeRepository.GetEmployees(EmployeeSearch, CurrentCountry);
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        
        public JsonResult GetEmployeesFilter(string filter)
        {
            // Same scope as GetEmployees; only the property order differs.
            EmployeeSearch EmployeeSearch = new EmployeeSearch(true)
            {
                EmpCode = CurrentUser.EmployeeCode,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode,
                SrchUserLocations = CurrentUser.UserLocations.Select(x => x.LocationCode).ToList(),
                SectionCode = CurrentUser.UserSections
            };

            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);

            // The same privilege gate as GetEmployees; a failed check returns an empty list.
            bool hasEmpPrivilege = _EmployeeRepository.CheckEmployeePrivilageRequest(CurrentUser.UserCode, CurrentUser.EmployeeCode ?? 0, CurrentUser.UserEmployees, CurrentCountry, true);
            if (!hasEmpPrivilege)
                return Json(new List<EmployeeModel>(), JsonRequestBehavior.AllowGet);

            // The filter is passed with a null employee-code list, so only the user's scope and
            // the text narrow the result.
            var res = _EmployeeRepository.GetEmployees(EmployeeSearch, CurrentCountry, null, filter);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Employee search scoped only by the user's location, with the caller's user code and the
        /// filter handed to the authority-privilege query.
        /// </summary>
        public JsonResult GetEmpsFilterForACByAuthourtyPriv(string filter)
        {
            var EmployeeSearch = new EmployeeSearch(true);
            EmployeeSearch.LocationCode = CurrentUser.LocationCode;
            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);

            // No CheckEmployeePrivilageRequest call precedes this search; the user code is passed
            // to the repository instead.
            var res = _EmployeeRepository.GetEmpsFilterForAdminCommByAuthourtyPriv(EmployeeSearch, CurrentUser.UserCode, filter);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds a flat object for a form about one employee, including the manager's name in the
        /// user's language.
        /// </summary>
        public JsonResult GetEmployeeInfo(int employeeCode)
        {
            BLL.Personal.EmployeeRepository EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            var res = EmployeeRepository.GetById(employeeCode);
            string mangerName = string.Empty;
            // The manager is looked up only for a positive ManagerCode; otherwise managerName
            // stays empty.
            if (res.ManagerCode!= null && res.ManagerCode > 0)
            {
                // English users get the manager's Name and all other languages get Arabic_Name;
                // only the chosen branch of the conditional calls GetEmployeeName.
                mangerName = CurrentLanguage == Languages.English
                ? EmployeeRepository.GetEmployeeName(res.ManagerCode.GetValueOrDefault()).Name
                : EmployeeRepository.GetEmployeeName(res.ManagerCode.GetValueOrDefault()).Arabic_Name;
            }
            // Dates use the literal pattern dd-MM-yyyy. A missing contract expiry date becomes an
            // empty string, while missing hiring and contract dates become "01-01-0001", because
            // GetValueOrDefault yields DateTime.MinValue.
            return Json(
                new
                {
                    positionName = res.PositionName,
                    hiringDate = res.HiringDate.GetValueOrDefault().ToString("dd-MM-yyyy"),
                    contractExpireDate = res.ContractExpireDate == null ? "" : res.ContractExpireDate.GetValueOrDefault().ToString("dd-MM-yyyy"),
                    contractDate = res.ContractDate.GetValueOrDefault().ToString("dd-MM-yyyy"),
                    contractName = res.ContractName,
                    hiringDateHijri = res.HiringDateHijri,
                    nationalityName = res.NationalityName,
                    divisionCode=res.DivisionCode,
                    contractCode = res.ContractCode,
                    managerName= mangerName,
                    sectionName=res.SectionName
                }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Richer variant of GetEmployeeInfo that adds organisation names, total salary and the
        /// salary range of the employee's position.
        /// </summary>
        public JsonResult GetEmployeeInfoWithNames(int employeeCode)
        {
            BLL.Personal.EmployeeRepository EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            var res = EmployeeRepository.GetById(employeeCode);
            string mangerName = string.Empty;
            // Manager lookup follows the same rule as GetEmployeeInfo: positive codes only, Name
            // for English and Arabic_Name otherwise.
            if (res.ManagerCode != null && res.ManagerCode > 0)
            {
                mangerName = CurrentLanguage == Languages.English
                ? EmployeeRepository.GetEmployeeName(res.ManagerCode.GetValueOrDefault()).Name
                : EmployeeRepository.GetEmployeeName(res.ManagerCode.GetValueOrDefault()).Arabic_Name;
            }
            PositionRepository PositionRepository = new PositionRepository(ConnectionString, CurrentLanguage);            
            // The position is read by the employee's PositionCode to supply the minimum and
            // maximum salary.
            PositionModel position = PositionRepository.GetById(res.PositionCode);
            // Here "dd/MM/yyyy" is used, where "/" is replaced by the current culture's date
            // separator. The contract expiry date has no null case, so a missing date also shows
            // as DateTime.MinValue. averageSalary is the midpoint of maximum and minimum with
            // missing bounds as zero, rounded to two places by Math.Round's default half-to-even
            // rule: 3000 and 4500.5 give 3750.25; a missing minimum with 5000 gives 2500.
            return Json(
                new
                {
                    positionName = res.PositionName,
                    hiringDate = res.HiringDate.GetValueOrDefault().ToString("dd/MM/yyyy"),
                    contractExpireDate = res.ContractExpireDate.GetValueOrDefault().ToString("dd/MM/yyyy"),
                    hiringDateHijri = res.HiringDateHijri,
                    nationalityName = res.NationalityName,
                    divisionCode = res.DivisionCode,
                    divisionName = res.DivisionName,
                    departmentName = res.DepartmentName,
                    sectionName = res.SectionName,
                    totalSalary = res.TotalSalary,
                    managerName = mangerName,
                    minimumSalary = position.MinimumSalary,
                    maximumSalary = position.MaximumSalary,
                    averageSalary = Math.Round((position.MaximumSalary.GetValueOrDefault() + position.MinimumSalary.GetValueOrDefault()) / 2, 2),
                }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the position, hiring dates and nationality from GetEmpInfoBasedOnNationality;
        /// the hiring date uses the culture's separator through "dd/MM/yyyy" and shows
        /// DateTime.MinValue when missing.
        /// </summary>
        public JsonResult GetEmpInfoBasedOnNationality(int employeeCode)
        {
            BLL.Personal.EmployeeRepository EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            var res = EmployeeRepository.GetEmpInfoBasedOnNationality(employeeCode);
            return Json(
                new
                {
                    positionName = res.PositionName,
                    hiringDate = res.HiringDate.GetValueOrDefault().ToString("dd/MM/yyyy"),
                    hiringDateHijri = res.HiringDateHijri,
                    nationalityName = res.NationalityName
                }, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetFilterEmployeesWithOutPrivilage(string filter)
        {
            // Only the user's location, the country and the filter reach the repository; no
            // sections, employee list or privilege check are involved.
            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            var res = _EmployeeRepository.GetEmployeesByFilter(CurrentUser.LocationCode, CurrentCountry, filter);
            return Json(res, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// GetAll Employees By Privilage For AutoComplete contol
        /// </summary>
        /// <returns></returns>
        /// 

        public JsonResult GetAllEmployeesByPrivilage(string filter, string divisionCode, string departmentCode, string sectionCode,
            bool financialPriv)
        {
            // Widest search scope in this controller: besides the user's lists it carries
            // UserEmployeesFullOption, the division, department and section codes from the
            // request, every user location and the country.
            EmployeeSearch EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = CurrentUser.UserSections,
                EmpCode = CurrentUser.EmployeeCode,
                UserEmployees = CurrentUser.UserEmployees,
                UserEmployeesFullOption = CurrentUser.UserEmployeesFullOption,                
                LocationCode = CurrentUser.LocationCode,
                SrchDivisionCode = divisionCode,
                SrchDepartmentCode = departmentCode,
                SrchSectionCode = sectionCode,
                SrchUserLocations = CurrentUser.UserLocations.Select(x => x.LocationCode).ToList(),
                SrcCountry = CurrentCountry
            };
            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            // financialPriv goes to the repository with the search; no separate privilege check
            // runs first, so access rules rest on what this call applies.
            var res=_EmployeeRepository.GetAllEmployeesByPrivilage(EmployeeSearch, financialPriv, filter);
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        
        /// <summary>
        /// Get Employees By Privilage For AutoComplete
        /// </summary>
        /// <returns></returns>
        public JsonResult GetEmployeesByFilter(string filter)
        {
            // Scoped search for an autocomplete control, without the CheckEmployeePrivilageRequest
            // gate used by GetEmployees.
            var EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = CurrentUser.UserSections,
                EmpCode = CurrentUser.EmployeeCode,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode,
                SrchUserLocations = CurrentUser.UserLocations.Select(x => x.LocationCode).ToList()
            };
            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            // GetEmployeesLst receives the filter; the trailing argument is left at its default
            // here, unlike GetEmployeesNotActiveByFilter.
            List<EmployeeModel> res = _EmployeeRepository.GetEmployeesLst(EmployeeSearch, CurrentCountry, filter);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get Employees By Privilage For AutoComplete
        /// </summary>
        /// <returns></returns>
        public JsonResult GetEmployeesNotActiveByFilter(string filter)
        {
            // Same scope as GetEmployeesByFilter.
            var EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = CurrentUser.UserSections,
                EmpCode = CurrentUser.EmployeeCode,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode,
                SrchUserLocations = CurrentUser.UserLocations.Select(x => x.LocationCode).ToList()
            };
            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            // The extra false argument is the only difference from GetEmployeesByFilter.
            List<EmployeeModel> res = _EmployeeRepository.GetEmployeesLst(EmployeeSearch, CurrentCountry, filter,false);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetFilterEmployeesCodesOnly(string filter)
        {
            // Same scope again, but the repository returns employee codes only, which keeps the
            // JSON small for controls that need nothing else.
            EmployeeSearch EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = CurrentUser.UserSections,
                EmpCode = CurrentUser.EmployeeCode,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode,
                SrchUserLocations = CurrentUser.UserLocations.Select(x => x.LocationCode).ToList()
            };
            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            var res = _EmployeeRepository.GetLstEmployeesCodeOnly(EmployeeSearch,CurrentCountry,filter);
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        public JsonResult GetFilterEmployees(string filter, List<int> employeeCodes, string divisionCode, int year = 0, int month = 0, int? generalTypeCode = null)
        {
            // Scoped search extended with a division code and an optional general type code; year
            // and month default to 0 when the client omits them.
            EmployeeSearch EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = CurrentUser.UserSections,
                EmpCode = CurrentUser.EmployeeCode,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode,
                SrchDivisionCode = divisionCode,
                SrchGeneralTypeCode = generalTypeCode,
                SrchUserLocations = CurrentUser.UserLocations.Select(x=>x.LocationCode).ToList()
            };

            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
             
            // The privilege gate runs before the search, as in GetEmployees.
            bool hasEmpPrivilege = _EmployeeRepository.CheckEmployeePrivilageRequest(CurrentUser.UserCode, CurrentUser.EmployeeCode ?? 0, CurrentUser.UserEmployees, CurrentCountry, true);
            if (!hasEmpPrivilege)
                return Json(new List<EmployeeModel>(), JsonRequestBehavior.AllowGet);

            // employeeCodes, filter, year and month all go to the repository, which decides how
            // they narrow the list.
            var res = _EmployeeRepository.GetEmployees(EmployeeSearch, CurrentCountry, employeeCodes, filter, year, month);
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        public JsonResult GetFilterEmployeesWithoutCurrent(string filter, List<int> employeeCodes, string divisionCode, int year = 0, int month = 0, int? generalTypeCode = null)
        {
            // Same search as GetFilterEmployees, followed by removal of the caller.
            EmployeeSearch EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = CurrentUser.UserSections,
                EmpCode = CurrentUser.EmployeeCode,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode,
                SrchDivisionCode = divisionCode,
                SrchGeneralTypeCode = generalTypeCode,
                SrchUserLocations = CurrentUser.UserLocations.Select(x => x.LocationCode).ToList()
            };

            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);

            // A failed privilege check answers an empty list before the search runs.
            bool hasEmpPrivilege = _EmployeeRepository.CheckEmployeePrivilageRequest(CurrentUser.UserCode, CurrentUser.EmployeeCode ?? 0, CurrentUser.UserEmployees, CurrentCountry, true);
            if (!hasEmpPrivilege)
                return Json(new List<EmployeeModel>(), JsonRequestBehavior.AllowGet);

            var res = _EmployeeRepository.GetEmployees(EmployeeSearch, CurrentCountry, employeeCodes, filter, year, month);
            // The caller's own row is removed after the search. When the user has no employee
            // code, every row's int code differs from null, so no row is removed.
            return Json(res.Where(p=>p.EmployeeCode != CurrentUser.EmployeeCode).ToList(), JsonRequestBehavior.AllowGet);
        }
        public JsonResult GetFilterEmployeesWithoutCurrentByRequestType(string filter, int? requestTypeId)
        {
            // Scoped search without the privilege gate, narrowed by a request type and then
            // stripped of the caller.
            EmployeeSearch EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = CurrentUser.UserSections,
                EmpCode = CurrentUser.EmployeeCode,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode,
                SrchUserLocations = CurrentUser.UserLocations.Select(x => x.LocationCode).ToList()
            };
            // Employees come from GetEmployeesLst, the request type gives a list of employee
            // codes, and WhereIf receives the non-empty test on that list as its condition and
            // membership in it as its predicate; the caller is removed last.
            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            //Get Employees
            var res = _EmployeeRepository.GetEmployeesLst(EmployeeSearch, CurrentCountry, filter);

            //Get List Employees By RequestType Code
            List<int> employeeCodeList = _EmployeeRepository.GetEmployeesByRequestType(requestTypeId);

            //Bind with List Employees
            res = res.WhereIf(employeeCodeList.Count > 0, p => employeeCodeList.Contains(p.EmployeeCode))
                                  .Where(p => p.EmployeeCode != CurrentUser.EmployeeCode)
                                  .ToList();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same narrowing by request type, but with the privilege gate and without removing the
        /// caller.
        /// </summary>
        public JsonResult GetFilterEmployeesByRequestType(string filter, int? requestTypeId)
        {
            EmployeeSearch EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = CurrentUser.UserSections,
                EmpCode = CurrentUser.EmployeeCode,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode,
                SrchUserLocations = CurrentUser.UserLocations.Select(x => x.LocationCode).ToList()
            };

            // The repository is created before the check because the check itself is one of its
            // methods.
            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);

            // A failed check returns an empty list, so the request-type lookup is never made.
            bool hasEmpPrivilege = _EmployeeRepository.CheckEmployeePrivilageRequest(CurrentUser.UserCode, CurrentUser.EmployeeCode ?? 0, CurrentUser.UserEmployees, CurrentCountry, true);
            if (!hasEmpPrivilege)
                return Json(new List<EmployeeModel>(), JsonRequestBehavior.AllowGet);
            //get employees
            var res = _EmployeeRepository.GetEmployees(EmployeeSearch, CurrentCountry, null, filter);

            //Get List Employees By RequestType Code
            List<int> employeeCodeList = _EmployeeRepository.GetEmployeesByRequestType(requestTypeId);

            //Bind with List Employees
            res = res.WhereIf(employeeCodeList.Count > 0, p => employeeCodeList.Contains(p.EmployeeCode))
                                  .ToList();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Scoped search at a chosen location, falling back to the user's own location when none is
        /// sent.
        /// </summary>
        public JsonResult GetFilterEmployeesWithLocation(string filter, int? locationCode)
        {
            if (!locationCode.HasValue)
            {
                // Filling the nullable parameter first lets the single cast below serve both
                // cases.
                locationCode = CurrentUser.LocationCode;
            }
            // The location is cast to byte; in an unchecked context a value above 255 wraps, so
            // 300 becomes 44.
            EmployeeSearch EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = CurrentUser.UserSections,
                EmpCode = CurrentUser.EmployeeCode,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = (byte)locationCode.Value,
                SrchUserLocations = CurrentUser.UserLocations.Select(x => x.LocationCode).ToList()

            };

            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);

            // The privilege gate uses the caller's own employee whatever location was chosen.
            bool hasEmpPrivilege = _EmployeeRepository.CheckEmployeePrivilageRequest(CurrentUser.UserCode, CurrentUser.EmployeeCode ?? 0, CurrentUser.UserEmployees, CurrentCountry, true);
            if (!hasEmpPrivilege)
                return Json(new List<EmployeeModel>(), JsonRequestBehavior.AllowGet);

            //get employees
            var res = _EmployeeRepository.GetEmployees(EmployeeSearch, CurrentCountry, null, filter);
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Get All Employee By Filter for Autocomplete in view messages
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public JsonResult GetAllEmployeeByFilter(string filter)
        {
            // Every employee matching the filter, with no CurrentUser scope passed to the
            // repository.
            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            List<EmployeeModel> res = _EmployeeRepository.GetAllEmployeeByFilter(filter);
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Search through GetEmployeesNotActive with the user's sections, own code, employee list,
        /// location and an optional division, but without the location list or a privilege gate.
        /// </summary>
        public JsonResult GetEmployeesNotActive(string filter, List<int> employeeCodes, string divisionCode, int year = 0, int month = 0)
        {
            EmployeeSearch EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = CurrentUser.UserSections,
                EmpCode=CurrentUser.EmployeeCode,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode,
                SrchDivisionCode = divisionCode
            };

            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            // employeeCodes, filter, year and month go to the repository unchanged.
            var res = _EmployeeRepository.GetEmployeesNotActive(EmployeeSearch, CurrentCountry, employeeCodes, filter, year, month);
            return Json(res, JsonRequestBehavior.AllowGet);

        }


        /// <summary>
        /// Security users at a location, defaulting to the user's own location when none is sent.
        /// </summary>
        public JsonResult GetFilterSecurityUserByLocation(string filter, byte? locationCode = null)
        {
            // The client's location wins when present; otherwise the user's location is cast to
            // byte.
            byte currentLocationCode = locationCode == null ? (byte)CurrentUser.LocationCode : locationCode.GetValueOrDefault();
            BLL.AdminComm.SecurityUserAuthorityRepository _securityUserAuthorityRepository = new BLL.AdminComm.SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);
            var res = _securityUserAuthorityRepository.GetSecurityUserByLocation(currentLocationCode, filter);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same repository call pinned to the user's own location.
        /// </summary>
        public JsonResult GetFilterSecurityUser(string filter)
        {

            BLL.AdminComm.SecurityUserAuthorityRepository _securityUserAuthorityRepository = new BLL.AdminComm.SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);
            var res = _securityUserAuthorityRepository.GetSecurityUserByLocation((byte)CurrentUser.LocationCode, filter);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Search by security level: the user's sections, own code, full-option employee list,
        /// employee list and location, with the filter and no privilege gate.
        /// </summary>
        public JsonResult GetFilterEmpInfoBySecLevel(string filter)
        {
            EmployeeSearch EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = CurrentUser.UserSections,
                EmpCode = CurrentUser.EmployeeCode,
                UserEmployeesFullOption = CurrentUser.UserEmployeesFullOption,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode
            };
            
            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            var res = _EmployeeRepository.GetEmployeesInfoBySecLevel(EmployeeSearch, CurrentCountry,filter);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same security-level scope as the action above, read through GetEmployeesBySearch with an
        /// empty filter.
        /// </summary>
        public JsonResult GetEmployeesBySecurityLevel()
        {
            EmployeeSearch EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = CurrentUser.UserSections,
                EmpCode = CurrentUser.EmployeeCode,
                UserEmployeesFullOption = CurrentUser.UserEmployeesFullOption,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode
            };

            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            var res = _EmployeeRepository.GetEmployeesBySearch(EmployeeSearch, CurrentCountry,"");
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Security-level search narrowed by the filter text.
        /// </summary>
        public JsonResult GetFilterEmployeesBySecurityLevel(string filter)
        {
            EmployeeSearch EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = CurrentUser.UserSections,
                EmpCode = CurrentUser.EmployeeCode,
                UserEmployeesFullOption = CurrentUser.UserEmployeesFullOption,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode
            };

            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            var res = _EmployeeRepository.GetEmployeesBySearch(EmployeeSearch, CurrentCountry, filter);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get Employees By User Privilege In PaySlip
        /// </summary>
        /// <returns></returns>
        public JsonResult GetFilterEmployeesBySecurityPaySlip(string filter)
        {
            // Same security-level scope; the pay-slip privilege filtering below applies only when
            // the config parameter is on.
            EmployeeSearch EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = CurrentUser.UserSections,
                EmpCode = CurrentUser.EmployeeCode,
                UserEmployeesFullOption = CurrentUser.UserEmployeesFullOption,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode
            };
            // WorkByFinancialPrivilegeInPaySlip is read on every call; Convert.ToBoolean accepts
            // "True" or "False" in any case, treats null as false and throws FormatException for
            // any other text.
            var ParameterMenagerRow = CommonHelper.GetConfigParameter("WorkByFinancialPrivilegeInPaySlip");

            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);

            // With the parameter off, the plain security-level search is the whole answer.
            if (!Convert.ToBoolean(ParameterMenagerRow.ConfigValue))
            {
                var resNoParamater = _EmployeeRepository.GetEmployeesBySearch(EmployeeSearch, CurrentCountry, filter);
                return Json(resNoParamater, JsonRequestBehavior.AllowGet);
            }
            
            BLL.Common.PaySlipPrivilegeRepository _PaySlipPrivilege = new BLL.Common.PaySlipPrivilegeRepository(ConnectionString, CurrentLanguage);

            // The user's pay-slip privilege record drives both filters below; a user without one
            // gets an empty list.
            PaySlipPrivilegeModel FinancialPrivil = _PaySlipPrivilege.GetByUserCode(CurrentUser.UserCode);

            if(FinancialPrivil == null)
                return Json(new List<EmployeeModel>(), JsonRequestBehavior.AllowGet);


            var res = _EmployeeRepository.GetEmployeesBySearch(EmployeeSearch, CurrentCountry, filter);

            // SalaryTypeCode 2 keeps the caller plus employees with BankCode 0, 3 keeps the caller
            // plus employees with a non-zero BankCode, and any other value applies no bank filter.
            if (FinancialPrivil.SalaryTypeCode == 2)
                res = res.Where(x => x.EmployeeCode== CurrentUser.EmployeeCode || x.BankCode == 0).ToList() ;
            else if (FinancialPrivil.SalaryTypeCode == 3)            
                res = res.Where(x => x.EmployeeCode == CurrentUser.EmployeeCode || x.BankCode != 0).ToList();

            // Level codes the privilege grants; an empty set leaves only the caller after the next
            // step.
            List<byte> levelCodes = FinancialPrivil.PaySlipPrivilegeLevels.Select(x => x.LevelCode).ToList();

            // Keeps the caller and employees whose level is in the granted set: with levels {4, 5}
            // an employee at level 6 is dropped unless it is the caller.
            res = res.Where(x =>
                x.EmployeeCode == CurrentUser.EmployeeCode ||
                levelCodes.Contains((byte)x.LevelCode.Value)).ToList();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the user record behind an employee; a positive employeeCode overrides the
        /// caller's own, and 0, a negative value or null falls back to the caller.
        /// </summary>
        public JsonResult GetCurrentEmployeeUser(int? employeeCode)
        {
            int currentEmployeeCode = CurrentUser.EmployeeCode ?? 0;

            if (employeeCode != null && employeeCode > 0)
                currentEmployeeCode = employeeCode.Value;

            BLL.Personal.EmployeeRepository EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            // No privilege check is made before this read.
            var res = EmployeeRepository.GetCurrentEmployeeUser(currentEmployeeCode);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns one employee's details, defaulting to the caller, after two access checks.
        /// </summary>
        public JsonResult GetCurrentEmployee(int? employeeCode)
        {
            int currentEmployeeCode = CurrentUser.EmployeeCode ?? 0;

            // Only a positive code replaces the caller's own employee code.
            if (employeeCode != null && employeeCode > 0)
                currentEmployeeCode = employeeCode.Value;
            // The target must be in the user's employee list or be the caller; otherwise the
            // answer is an empty list.
            if (!CurrentUser.UserEmployees.Contains(currentEmployeeCode) && currentEmployeeCode != CurrentUser.EmployeeCode)
            {
                return Json(new List<EmployeeModel>(), JsonRequestBehavior.AllowGet);
            }
            BLL.Personal.EmployeeRepository EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            // The caller's own record needs no further check; for anyone else
            // CheckEmployeePrivilageRequest runs with the target's code.
            if (currentEmployeeCode != (CurrentUser.EmployeeCode ?? 0))
            {
                bool hasEmpPrivilege = EmployeeRepository.CheckEmployeePrivilageRequest(CurrentUser.UserCode, currentEmployeeCode, CurrentUser.UserEmployees, CurrentCountry, true);
                if (!hasEmpPrivilege)
                    return Json(new List<EmployeeModel>(), JsonRequestBehavior.AllowGet);
            }

            // The repository returns the target's details as a list.
            var res = EmployeeRepository.GetCurrentEmployees(currentEmployeeCode);
           

            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same access rule as GetCurrentEmployee without the employee-list test, answering only
        /// the resolved employee code.
        /// </summary>
        public JsonResult GetCurrentEmployeeCodeOnly(int? employeeCode)
        {
            int currentEmployeeCode = CurrentUser.EmployeeCode ?? 0;

            if (employeeCode != null && employeeCode > 0)
                currentEmployeeCode = employeeCode.Value;
            // The repository is needed only for the privilege check of another employee.
            BLL.Personal.EmployeeRepository EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            List<EmployeeModel> emplist = new List<EmployeeModel>();
            if (currentEmployeeCode != (CurrentUser.EmployeeCode ?? 0))
            {
                bool hasEmpPrivilege = EmployeeRepository.CheckEmployeePrivilageRequest(CurrentUser.UserCode, currentEmployeeCode, CurrentUser.UserEmployees, CurrentCountry, true);
                // A refused request answers an empty integer list; in JSON this is the same empty
                // array as an empty employee list.
                if (!hasEmpPrivilege)
                    return Json(new List<int>(), JsonRequestBehavior.AllowGet);
            }
            // The single model carries only EmployeeCode; every other field is left at its
            // default.
            emplist.Add(new EmployeeModel() { EmployeeCode = currentEmployeeCode}); 




            return Json(emplist, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Details of a given employee, only after a privilege check on that employee.
        /// </summary>
        public JsonResult GetEmployeeRequest(int? employeeCode)
        {
            // A missing, zero or negative code answers an empty list without a database call.
            if (employeeCode != null && employeeCode > 0)
            {
                BLL.Personal.EmployeeRepository EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
                // The check uses the requested employee, not the caller.
                bool hasEmpPrivilege = EmployeeRepository.CheckEmployeePrivilageRequest(CurrentUser.UserCode, employeeCode.GetValueOrDefault(), CurrentUser.UserEmployees, CurrentCountry, true);
                if (!hasEmpPrivilege)
                    return Json(new List<EmployeeModel>(), JsonRequestBehavior.AllowGet);
                var res = EmployeeRepository.GetCurrentEmployees(employeeCode.Value);
                return Json(res, JsonRequestBehavior.AllowGet);
            }
            else
                return Json(new List<EmployeeModel>(), JsonRequestBehavior.AllowGet);
        }
        
        /// <summary>
        /// Returns the rows of a user account, defaulting to the caller's own.
        /// </summary>
        public JsonResult GetCurrentUser(int? userCode)
        {
            int currentUserCode = CurrentUser.UserCode;

            // A positive userCode replaces the caller's code.
            if (userCode != null && userCode > 0)
                currentUserCode = userCode.GetValueOrDefault();

            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);

            // The privilege gate here is on the caller's own employee, not on the requested user.
            bool hasEmpPrivilege = _EmployeeRepository.CheckEmployeePrivilageRequest(CurrentUser.UserCode, CurrentUser.EmployeeCode ?? 0, CurrentUser.UserEmployees, CurrentCountry, true);
            if (!hasEmpPrivilege)
                return Json(new List<EmployeeModel>(), JsonRequestBehavior.AllowGet);

            // When the requested user is the caller every row is kept; otherwise only rows whose
            // EmployeeCode is in the user's employee list survive.
            var res = _EmployeeRepository.GetCurrentUser(currentUserCode).Where(p => currentUserCode == CurrentUser.UserCode || CurrentUser.UserEmployees.Contains(p.EmployeeCode)).ToList();
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Reads a user through the Common SecurityUserRepository; a missing or non-positive code
        /// answers an empty list.
        /// </summary>
        public JsonResult GetUserByCode(int? userCode)
        {
            if (userCode != null && userCode > 0)
            {
                BLL.Common.SecurityUserRepository securityUserRepository = new BLL.Common.SecurityUserRepository(ConnectionString, CurrentLanguage);
                var res = securityUserRepository.GetCurrentUser(userCode.GetValueOrDefault());
                return Json(res, JsonRequestBehavior.AllowGet);
            }
            else
                return Json(new List<EmployeeModel>(), JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Picks replacement candidates for an employee: stored replacements first, then a
        /// configured organisational unit.
        /// </summary>
        public JsonResult GetEmployeesReplacement(int? employeeCode, int? replacementEmployeeCode)
        {
            ReplacementEmployeeRepository _repo = new ReplacementEmployeeRepository(ConnectionString, CurrentLanguage);
            // A missing replacementEmployeeCode is passed as 0.
            List<ReplacementEmployeeModel> list = _repo.GetEmployeesReplacement(employeeCode, replacementEmployeeCode.GetValueOrDefault());

            // Any stored replacement ends the search.
            if (list.Count > 0)
                return Json(list, JsonRequestBehavior.AllowGet);

            // The employee defaults to the caller when none is sent.
            EmployeeSearch EmployeeSearch = new EmployeeSearch(true)
            {
                EmpCode = employeeCode ?? CurrentUser.EmployeeCode,
                LocationCode = CurrentUser.LocationCode
            };

            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);

            // VacEmployeeReplacement decides which unit of the employee is looked up and searched;
            // Convert.ToByte throws FormatException for non-numeric text and OverflowException
            // outside 0 to 255.
            string configParam = CommonHelper.GetConfigParameter("VacEmployeeReplacement").ConfigValue;
            // Returns the code of the employee's unit for the configured value, as text.
            string SelectedCode = _EmployeeRepository.GetEmpInfoByVacReplacement(EmployeeSearch.EmpCode,
                                                                          Convert.ToByte(configParam)
                                                                          );
            // The chained assignment makes the three list fields share one new empty list, so no
            // section, department or division codes carry into this search.
            EmployeeSearch.DepartmentCode = EmployeeSearch.SectionCode = EmployeeSearch.DivisionCode = new List<string>();
            bool searchByLocation = false;
            // The config value picks the field that receives the unit code: 30 division, 31
            // department, 32 section, 92 location, 93 to 98 Org4 to Org9. Any other value leaves
            // only EmpCode and LocationCode set.
            if (Convert.ToByte(configParam) == 30)
                EmployeeSearch.SrchDivisionCode = SelectedCode;
            else if (Convert.ToByte(configParam) == 31)
                EmployeeSearch.SrchDepartmentCode = SelectedCode;
            else if (Convert.ToByte(configParam) == 32)
                EmployeeSearch.SrchSectionCode = SelectedCode;
            else if (Convert.ToByte(configParam) == 92)
            {
                searchByLocation = true;
                // The location unit code must be numeric text from 0 to 255; searchByLocation
                // tells the repository to scope by it.
                EmployeeSearch.LocationCode = Convert.ToByte(SelectedCode);
            }
            else if (Convert.ToByte(configParam) == 93)
                EmployeeSearch.Org4 = SelectedCode;
            else if (Convert.ToByte(configParam) == 94)
                EmployeeSearch.Org5 = SelectedCode;
            else if (Convert.ToByte(configParam) == 95)
                EmployeeSearch.Org6 = SelectedCode;
            else if (Convert.ToByte(configParam) == 96)
                EmployeeSearch.Org7 = SelectedCode;
            else if (Convert.ToByte(configParam) == 97)
                EmployeeSearch.Org8 = SelectedCode;
            else if (Convert.ToByte(configParam) == 98)
                EmployeeSearch.Org9 = SelectedCode;



            // The search, the country and the location flag go to the repository together.
            var res = _EmployeeRepository.GetEmployeesReplacement(EmployeeSearch, CurrentCountry, searchByLocation);
           




            return Json(res, JsonRequestBehavior.AllowGet);

        }


        /// <summary>
        /// Picks guarantor candidates for an employee by the unit that the WFGuarantor config value
        /// names.
        /// </summary>
        public JsonResult GetEmployeesGuarantor(int? employeeCode, int? guarantorCode)
        {

            // The employee defaults to the caller when none is sent.
            EmployeeSearch EmployeeSearch = new EmployeeSearch(true)
            {
                EmpCode = employeeCode ?? CurrentUser.EmployeeCode,
                LocationCode = CurrentUser.LocationCode
            };

            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            string configParam = CommonHelper.GetConfigParameter("WFGuarantor").ConfigValue;
            // Returns the employee's unit code for the configured value, as text.
            string SelectedCode = _EmployeeRepository.GetEmpInfoByWFGuarantor(EmployeeSearch.EmpCode,
                                                                          Convert.ToByte(configParam)
                                                                          );
            
            // Three separate lists here, unlike the shared list in GetEmployeesReplacement, so
            // adding a code to one leaves the others empty.
            EmployeeSearch.DepartmentCode = new List<string>(); EmployeeSearch.SectionCode = new List<string>(); EmployeeSearch.DivisionCode = new List<string>();
            bool searchByLocation = false;
            // Values 56, 57 and 58 add the unit code to the division, department or section list;
            // 67 searches by location; other values add nothing.
            if (Convert.ToByte(configParam) == 56)
                EmployeeSearch.DivisionCode.Add(SelectedCode);

            else if (Convert.ToByte(configParam) == 57)
                EmployeeSearch.DepartmentCode.Add(SelectedCode);
            else if (Convert.ToByte(configParam) == 58)
                EmployeeSearch.SectionCode.Add(SelectedCode);

            else if (Convert.ToByte(configParam) == 67)
            {
                // The location list is replaced, so only the employee's own locations scope the
                // search.
                EmployeeSearch.SrchUserLocations = new List<int>();
                searchByLocation = true;
                // Locations are read for the employeeCode as sent, 0 when null, although EmpCode
                // fell back to the caller; the location is 0 when LocationCode is null.
                List<byte> locations = _EmployeeRepository.GetEmpLocations(employeeCode.GetValueOrDefault(), EmployeeSearch.LocationCode.GetValueOrDefault());
                EmployeeSearch.SrchUserLocations.AddRange(locations.Select(p => (int)p));
            }          



            // searchByLocation is true only for config value 67.
            var res = _EmployeeRepository.GetEmployeesGuarantor(EmployeeSearch, CurrentCountry, searchByLocation);




            return Json(res, JsonRequestBehavior.AllowGet);

        }



        public JsonResult GetEmployeesInfoBySecLevel()
        {
            // Same security-level scope as GetFilterEmpInfoBySecLevel.
            var EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = CurrentUser.UserSections,
                EmpCode = CurrentUser.EmployeeCode,
                UserEmployeesFullOption = CurrentUser.UserEmployeesFullOption,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode
            };
           
                BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
                // An empty filter makes this the unfiltered form of GetFilterEmpInfoBySecLevel.
                var res = _EmployeeRepository.GetEmployeesInfoBySecLevel(EmployeeSearch, CurrentCountry, "");
                return Json(res, JsonRequestBehavior.AllowGet);
            
        }

        /// <summary>
        /// Get Employees By Privilage For AutoComplete control
        /// </summary>
        /// <returns></returns>
        public JsonResult GetEmployeesBySection(string section)
        {
            // An empty section falls back to the user's sections and own code; a given section
            // replaces them, and EmpCode becomes null.
            var EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = string.IsNullOrEmpty(section) ? CurrentUser.UserSections : new List<string>() { section },
                EmpCode = string.IsNullOrEmpty(section) ? CurrentUser.EmployeeCode : null,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode,
                SrchUserLocations = CurrentUser.UserLocations.Select(x => x.LocationCode).ToList()
            };
            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            // The privilege gate uses the caller's own employee whichever section is asked for.
            bool hasEmpPrivilege = _EmployeeRepository.CheckEmployeePrivilageRequest(CurrentUser.UserCode, CurrentUser.EmployeeCode ?? 0, CurrentUser.UserEmployees, CurrentCountry, true);
            if (!hasEmpPrivilege)
                return Json(new List<EmployeeModel>(), JsonRequestBehavior.AllowGet);

            var res = _EmployeeRepository.GetEmployees(EmployeeSearch, CurrentCountry);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get Employees By Privilage For control records from section 
        /// need this method to get employees of any section despite of the user priv
        /// </summary>
        /// <returns></returns>
        public JsonResult GetEmployeesBySectionX(string section)
        {
            // The parameterless constructor is used here, with no location list and no privilege
            // check, and GetEmployeesBySection reads the result.
            var EmployeeSearch = new EmployeeSearch()
            {
                SectionCode = string.IsNullOrEmpty(section) ? CurrentUser.UserSections : new List<string>() { section },
                EmpCode = string.IsNullOrEmpty(section) ? CurrentUser.EmployeeCode : null,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode,
            };
            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            var res = _EmployeeRepository.GetEmployeesBySection(EmployeeSearch);
            return Json(res, JsonRequestBehavior.AllowGet);
        }



        public JsonResult GetEmployeesBySectionLst(string sectionCodes)
        {
            // A comma-separated list is split without trimming: "S1,S2" gives S1 and S2, while
            // "S1, S2" gives S1 and " S2". EmpCode is always null here.
            var EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = string.IsNullOrEmpty(sectionCodes) ? CurrentUser.UserSections : sectionCodes.Split(',').ToList(),
                EmpCode = null,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode,
                SrchUserLocations = CurrentUser.UserLocations.Select(x=>x.LocationCode).ToList()
            };
            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            // Standard privilege gate on the caller's own employee.
            bool hasEmpPrivilege = _EmployeeRepository.CheckEmployeePrivilageRequest(CurrentUser.UserCode, CurrentUser.EmployeeCode ?? 0, CurrentUser.UserEmployees, CurrentCountry, true);
            if (!hasEmpPrivilege)
                return Json(new List<EmployeeModel>(), JsonRequestBehavior.AllowGet);

            var res = _EmployeeRepository.GetEmployees(EmployeeSearch, CurrentCountry);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get Employees By Privilage For AutoComplete control
        /// </summary>
        /// <returns></returns>
        public JsonResult GetEmployeesByCandidacySetup(string section, int candidacySetupCode)
        {
            // Loads the candidacy setup and then its candidacy type, because the candidate query
            // needs both.
            CandidacySetupRepository CandidacySetupRepository = new CandidacySetupRepository(ConnectionString, CurrentLanguage);
            CandidacyTypeRepository CandidacyTypeRepository = new CandidacyTypeRepository(ConnectionString, CurrentLanguage);
            CandidacySetupModel model = CandidacySetupRepository.GetById(candidacySetupCode);
            CandidacyTypeModel candidacyType = CandidacyTypeRepository.GetById(model.CandidacyTypeCode);

            // Section scope follows the same empty-or-given rule as GetEmployeesBySection.
            var EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = string.IsNullOrEmpty(section) ? CurrentUser.UserSections : new List<string>() { section },
                EmpCode = string.IsNullOrEmpty(section) ? CurrentUser.EmployeeCode : null,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode
            };

            EmployeeCandidacyRepository _EmployeeCandidacyRepository = new EmployeeCandidacyRepository(ConnectionString, CurrentLanguage);

            // The section is passed a second time on its own beside the search, with the setup
            // code and country.
            var res = _EmployeeCandidacyRepository.GetEmployeeForCandidacy(
                EmployeeSearch,
                candidacyType,
                candidacySetupCode, section, CurrentCountry);
          
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get Employees By Privilage For AutoComplete control
        /// </summary>
        /// <returns></returns>
        public JsonResult GetEmployeesBySections(List<string> sections)
        {
            // A null or empty section list falls back to the user's sections; the caller's own
            // code stays set in both cases.
            var EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = sections != null && sections.Any() ? sections : CurrentUser.UserSections,
                EmpCode = CurrentUser.EmployeeCode,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode,
                SrchUserLocations = CurrentUser.UserLocations.Select(x => x.LocationCode).ToList()
            };
            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            // Privilege gate before the multi-section search.
            bool hasEmpPrivilege = _EmployeeRepository.CheckEmployeePrivilageRequest(CurrentUser.UserCode, CurrentUser.EmployeeCode ?? 0, CurrentUser.UserEmployees, CurrentCountry, true);
            if (!hasEmpPrivilege)
                return Json(new List<EmployeeModel>(), JsonRequestBehavior.AllowGet);

            var res = _EmployeeRepository.GetEmployees(EmployeeSearch, CurrentCountry);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetEmployeesBySectionCode(string sectionCode)
        {
            // Every employee of one section code, with no CurrentUser scope or privilege check.
            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            List<EmployeeModel> res = _EmployeeRepository.GetEmployeesBySectionCode(sectionCode);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get Employees By SecurityLevel For AutoComplete control
        /// </summary>
        /// <returns></returns>
        public JsonResult GetEmployeesBySectionAndSecLevel(string section)
        {
            // Security-level search with the same section rule as GetEmployeesBySection and an
            // empty filter.
            var EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = string.IsNullOrEmpty(section) ? CurrentUser.UserSections : new List<string>() { section },
                EmpCode = string.IsNullOrEmpty(section) ? CurrentUser.EmployeeCode : null,
                UserEmployees = CurrentUser.UserEmployees,
                UserEmployeesFullOption = CurrentUser.UserEmployeesFullOption,
                LocationCode = CurrentUser.LocationCode
            };
            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            var res = _EmployeeRepository.GetEmployeesBySearch(EmployeeSearch, CurrentCountry, "");
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get Employees By SecurityLevel For AutoComplete control
        /// </summary>
        /// <returns></returns>
        public JsonResult GetEmployeesBySectionAndSecLevelFilter(string section, string filter, int year =  0, int month = 0)
        {
            // Security-level search with the section rule, a filter and year and month defaulting
            // to 0.
            var EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = string.IsNullOrEmpty(section) ? CurrentUser.UserSections : new List<string>() { section },
                EmpCode = string.IsNullOrEmpty(section) ? CurrentUser.EmployeeCode : null,
                UserEmployees = CurrentUser.UserEmployees,
                UserEmployeesFullOption = CurrentUser.UserEmployeesFullOption,
                LocationCode = CurrentUser.LocationCode
            };
            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            var res = _EmployeeRepository.GetEmployeesBySearch(EmployeeSearch, CurrentCountry, filter, year, month);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get Employees By Privilage For AutoComplete control
        /// </summary>
        /// <returns></returns>
        public JsonResult GetEmployeesBySectionFilter(string section, string filter)
        {
            // Scoped section search with the privilege gate and a filter.
            var EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = string.IsNullOrEmpty(section) ? CurrentUser.UserSections : new List<string>() { section },
                EmpCode = string.IsNullOrEmpty(section) ? CurrentUser.EmployeeCode : null,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode,
                SrchUserLocations = CurrentUser.UserLocations.Select(x => x.LocationCode).ToList()
            };
            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            bool hasEmpPrivilege = _EmployeeRepository.CheckEmployeePrivilageRequest(CurrentUser.UserCode, CurrentUser.EmployeeCode ?? 0, CurrentUser.UserEmployees, CurrentCountry, true);
            if (!hasEmpPrivilege)
                return Json(new List<EmployeeModel>(), JsonRequestBehavior.AllowGet);

            // A null employee-code list leaves the section, scope and filter as the only
            // narrowing.
            var res = _EmployeeRepository.GetEmployees(EmployeeSearch, CurrentCountry, null, filter);

            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetEmployeesByDivisionFilter(string divisionCode, string filter, bool financialPriv = true)
        {
            // Scope by division only, with no sections or own code; financialPriv defaults to
            // true.
            EmployeeSearch EmployeeSearch = new EmployeeSearch(true)
            {                
                UserEmployeesFullOption = CurrentUser.UserEmployeesFullOption,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode,
                SrchDivisionCode = divisionCode
            };
            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            // financialPriv and the filter go to GetEmployeesByFilter with the search.
            var res = _EmployeeRepository.GetEmployeesByFilter(EmployeeSearch, CurrentCountry,  financialPriv ,filter);
                       return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetEmployeesByDepartmentFilter(string departmentCode, string filter, bool financialPriv)
        {
            // Department-level variant; financialPriv has no default, so a request without it
            // fails model binding for the non-nullable bool.
            EmployeeSearch EmployeeSearch = new EmployeeSearch(true)
            {
                UserEmployeesFullOption = CurrentUser.UserEmployeesFullOption,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode,
                SrchDepartmentCode = departmentCode
            };
            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            var res = _EmployeeRepository.GetEmployeesByFilter(EmployeeSearch, CurrentCountry,financialPriv,  filter);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetEmployeeswithoutCurrentUser()
        {
            // Same scope and privilege gate as GetEmployees; the caller's own row is not removed
            // here.
            EmployeeSearch EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = CurrentUser.UserSections,
                EmpCode = CurrentUser.EmployeeCode,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode,
                SrchUserLocations = CurrentUser.UserLocations.Select(x => x.LocationCode).ToList()
            };

            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);

            bool hasEmpPrivilege = _EmployeeRepository.CheckEmployeePrivilageRequest(CurrentUser.UserCode, CurrentUser.EmployeeCode ?? 0, CurrentUser.UserEmployees, CurrentCountry, true);
            if (!hasEmpPrivilege)
                return Json(new List<EmployeeModel>(), JsonRequestBehavior.AllowGet);

            var res = _EmployeeRepository.GetEmployees(EmployeeSearch, CurrentCountry);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Years up to the current one from CommonHelper, cached for 60 seconds per isDescending
        /// value.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetYearsToCurrent(bool isDescending = false)
        {
            var res = CommonHelper.GetYearsToCurrent(isDescending);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Location Client keeps the response only in the browser cache for 60 seconds; each
        /// browser still makes one server call.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetYears()
        {
            var res = CommonHelper.GetYears();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Browser-cached year list whose source depends on the WorkBySeason config parameter.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetYearIfWorkBySeason()
        {
            // A true WorkBySeason yields the season years and false the plain years; the same
            // Convert.ToBoolean rules apply to the text.
            var res = Convert.ToBoolean(CommonHelper.GetConfigParameter("WorkBySeason").ConfigValue)?CommonHelper.GetYearForWorkBySeason():CommonHelper.GetYears();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached birth year list from CommonHelper.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetBirthYears()
        {
            var res = CommonHelper.GetBirthYears();
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        public JsonResult GetYearsWithFilter(int minYearReturn)
        {
            // Keeps years whose code is at least minYearReturn, so the minimum itself is included;
            // this action has no cache.
            var res = CommonHelper.GetYears().Where(p=>p.LookupCode>=minYearReturn);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached list of expiry notification search types.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetExpiryNotificationsSearchTypes()
        {
            var res = CommonHelper.GetExpiryNotificationsSearchType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Month list kept in the browser cache for 60 seconds.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetMonths()
        {
            var res = CommonHelper.GetMonths();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached list of the seasons of a year from CommonHelper.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetSeasonsYear()
        {
            var res = CommonHelper.GetSeasonsYear();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached list of the hours of a day from CommonHelper.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetHoursDay()
        {
            var res = CommonHelper.GetHoursDay();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Request type list from CommonHelper.GetRequestType, uncached.
        /// </summary>
        public JsonResult GetRequstTypes()
        {
            List< LookupModel> res = CommonHelper.GetRequestType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Loan depend-on type list; the action name lacks the Get prefix that most others carry.
        /// </summary>
        public JsonResult LoanDependOnTypes()
        {
            List< LookupModel> res = CommonHelper.GetLoanDependOnType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Choices for the salary a loan percentage is taken from.
        /// </summary>
        public JsonResult GetLoanPercentFromSalaryType()
        {
            List<LookupModel> res = CommonHelper.GetLoanPercentFromSalaryType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Group-by choices for grouped views.
        /// </summary>
        public JsonResult GetGroupByTypes()
        {
            List<LookupModel> res = CommonHelper.GetGroupByTypes();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Loan type list from CommonHelper.
        /// </summary>
        public JsonResult GetLoanType()
        {
            List<LookupModel> res = CommonHelper.GetLoanType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Annual or monthly choice list.
        /// </summary>
        public JsonResult GetAnnualMonthly()
        {
            List<LookupModel> res = CommonHelper.GetAnnualMonthly();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Payment way list from CommonHelper.
        /// </summary>
        public JsonResult GetPayway()
        {
            List<LookupModel> res = CommonHelper.GetPayway();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Approval type list from CommonHelper, uncached.
        /// </summary>
        public JsonResult GetApprovalTypes()
        {
            List<LookupModel> res = CommonHelper.GetApprovalTypes();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Time type list from CommonHelper.
        /// </summary>
        public JsonResult GetTimeType()
        {
            List<LookupModel> res = CommonHelper.GetTimeType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get vacation types
        /// </summary>
        /// <returns></returns>
      
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetVacationTypes()
        {
            // Every vacation type from the WorkFlow lookup repository, cached for 60 seconds.
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            List<VacationTypeModel> res = lookupRepository.GetAllVacationTypes();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get vacation types for create mix  dropdown
        /// </summary>
        /// <returns></returns>

        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetVacationTypesNotMultiSelect()
        {
            // Vacation types from the repository method that leaves out those not suited to the
            // mixed drop-down named by the action.
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            List<VacationTypeModel> res = lookupRepository.GetVacationTypesNotMultiSelect();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Get vacation types for create attendance dropdown
        /// </summary>
        /// <returns></returns>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetVacationTypesAttendance()
        {
            // Vacation types for the attendance drop-down, with an attendance entry added after
            // the repository's items.
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            List<VacationTypeModel> res = lookupRepository.GetVacationTypesAttendance();

            // The added entry has code 0, English and Arabic names, colour 0 and abbreviation "P";
            // it is appended, so it shows last, and it is cached with the rest of the response.
            VacationTypeModel model = new VacationTypeModel(){ VacationCode = 0, Name = "Attandance",Arabic_Name="الحضور",MYColor =0, Abbreviation= "P"};
            res.Add(model);

            return Json(res, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Get vacation types for create att sheet dropdown
        /// </summary>
        /// <returns></returns>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetVacationTypesAttendanceNotClosed()
        {
            // Vacation types that are not closed, for the attendance sheet drop-down.
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            List<VacationTypeModel> res = lookupRepository.GetVacationTypesAttendanceNotClosed();

            // The same synthetic attendance entry as GetVacationTypesAttendance, appended after
            // the not-closed types.
            VacationTypeModel model = new VacationTypeModel() { VacationCode = 0, Name = "Attandance", Arabic_Name = "الحضور", MYColor = 0, Abbreviation = "P" };
            res.Add(model);

            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached vacation types that are not closed and are shown in movements; the blank line
        /// does not detach the attribute.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]

        public JsonResult GetVacationTypeNotClosedDisplayinMovements()
        {
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            List<VacationTypeModel> res = lookupRepository.GetVacationTypeNotClosedDisplayinMovements();
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Permission types as the payroll configuration defines them, cached for 60 seconds.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetPermissionTypesByPayrollConfig()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<TimePermissionsTypeModel> res = lookupRepository.GetPermissionTypesFromPayroll();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached city list from the Common lookup repository.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetCities()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<CitiesModel> res = lookupRepository.GetCities();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Tells the client whether a vacation type needs an attached file.
        /// </summary>
        public JsonResult AttachFileMandatory(byte vacationTypeCode)
        {
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            bool result= lookupRepository.IsVacationTypeAttachedFileMandatory(vacationTypeCode);
            // The bool is wrapped in an object, so the client reads the result property rather
            // than a bare value.
            return Json(new { result = result }, JsonRequestBehavior.AllowGet); ;
        }

        /// <summary>
        /// Get permission types
        /// </summary>
        /// <returns></returns>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetPermissionTypes(bool haveDifferentTrack=false)
        {
            // haveDifferentTrack defaults to false and, when sent, becomes part of the cache key
            // through VaryByParam.
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            var res = lookupRepository.GetPermissionTypes(haveDifferentTrack);
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// One permission type by code, read on every call.
        /// </summary>
        public JsonResult GetPermissionType(int timePermissionCode)
        {
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            var res = lookupRepository.GetPermissionType(timePermissionCode);
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Get permission statuse
        /// </summary>
        /// <returns></returns>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetPermissionStatuses()
        {
            // Cached permission status list from the WorkFlow lookup repository.
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            List<PermissionStatusModel> res = lookupRepository.GetPermissionStatuses();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached transaction kind list from CommonHelper.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetTransactionKinds()
        {
            List<LookupModel> res = CommonHelper.GetTransactionKinds();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Pending-on kind list from CommonHelper, uncached.
        /// </summary>
        public JsonResult GetPendingOn()
        {
            List<LookupModel> res = CommonHelper.GetPendingOnKinds();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached employee transaction statuses from the AdminComm lookup repository.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetEmpTransactionStatuses()
        {
            BLL.AdminComm.LookupRepository lookupRepository = new BLL.AdminComm.LookupRepository(ConnectionString, CurrentLanguage);
            List<TransactionStatusModel> res = lookupRepository.GetEmpTransactionStatuses();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Levels per user type for the caller's own user code; with no OutputCache, every request
        /// reads fresh data for that user.
        /// </summary>
        public JsonResult GetUserTypeLevels()
        {
            BLL.AdminComm.UserAdminCommPrivilegeRepository lookupRepository = new BLL.AdminComm.UserAdminCommPrivilegeRepository(ConnectionString, CurrentLanguage);
            List<SecurityUserLevelModel> res = lookupRepository.GetUserTypeLevels(CurrentUser.UserCode);
            return Json(res, JsonRequestBehavior.AllowGet);
        
        }

        /// <summary>
        /// Cached bank list from the Common lookup repository.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetBank()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<BankModel> res = lookupRepository.GetBanks();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached marital status list.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetMaritalStatus()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<MaritalStatusModel> res = lookupRepository.GetMaritalStatus();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached military status list.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetMilitary()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<MilitaryModel> res = lookupRepository.GetMilitary();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached nationality list.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetNationality()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<NationalityModel> res = lookupRepository.GetNationality();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached nationality list whose items carry their codes in the text.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetNationalityWithCodes()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<NationalityModel> res = lookupRepository.GetNationalityWithCodes();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached religion list as LookupModel items.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetReligion()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<LookupModel> res = lookupRepository.GetReligion();
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Cached airline company list from the WorkFlow lookup repository.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetAirlinesCompanies()
        {
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            List<AirlinesCompanyModel> res = lookupRepository.GetAirlinesCompanies();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached airline list from the WorkFlow lookup repository.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetAirlines()
        {
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            List<AirlineModel> res = lookupRepository.GetAirlines();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached air ticket condition list.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetAirTicketConditions()
        {
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            List<AirTicketConditionModel> res = lookupRepository.GetAirTicketConditions();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached general type list from the Common lookup repository.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetGeneralTypes()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<GeneralTypeModel> res = lookupRepository.GetGeneralTypes();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached HR status list.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetHRStatuses()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<HRStatusModel> res = lookupRepository.GetHRStatuses();
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Direction type list from CommonHelper, uncached.
        /// </summary>
        public JsonResult GetDirectionTypes()
        {
            List<LookupModel> res = CommonHelper.GetDirectionTypes();
                
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Cached currency list; the action keeps the spelling GetCurriences.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetCurriences()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<CurrencyModel> res = lookupRepository.GetCurriences();
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Cached vacation calculation way list.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetVacationCalculationWays()
        {
            BLL.Common.LookupRepository lookupRepository= new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<VacationCalculationWayModel> res = lookupRepository.GetVacationCalculationWays();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached passport ID type list.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetPassportIdType()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<IDTypesCodeModel> res = lookupRepository.GetPassportIdType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached insurance type list.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetInsuranceTypes()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<InsuranceTypeModel> res = lookupRepository.GetInsuranceTypes();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached insurer list.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetInsurers()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<InsurerModel> res = lookupRepository.GetInsurers();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached insurer list whose items include their codes.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetInsuranceWithCodes()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<InsurerModel> res = lookupRepository.GetInsuranceWithCodes();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached resignation reason list.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetResignationReasons()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<ResignationReasonModel> res = lookupRepository.GetResignationReasons();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached setup type list from GetSetUpType.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetSetupType()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<SetUpTypeModel> res = lookupRepository.GetSetUpType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Parameter type list from CommonHelper.
        /// </summary>
        public JsonResult GetParameterTypes()
        {
            List<LookupModel> res = CommonHelper.GetParameterTypes();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

       

        /// <summary>
        /// Distribution level list from CommonHelper.
        /// </summary>
        public JsonResult GetDistributionLevels()
        {
            List<LookupModel> res = CommonHelper.GetDistributionLevels();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Transaction reminder timer choices from CommonHelper.
        /// </summary>
        public JsonResult GetTransactionReminderTimer()
        {
            List<LookupModel> res = CommonHelper.GetTransactionReminderTimer();
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Choices for how a reminder duration is calculated.
        /// </summary>
        public JsonResult GetCalculationOfReminderDuration()
        {
            List<LookupModel> res = CommonHelper.GetCalculationOfReminderDuration();
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// templateTypeCode may be null and is passed unchanged, so the helper decides which
        /// subject items fit the template type.
        /// </summary>
        public JsonResult GetSubjectAppendItems(int? templateTypeCode)
        {
            List<LookupModel> res = CommonHelper.GetSubjectAppendItems(templateTypeCode);
            return Json(res, JsonRequestBehavior.AllowGet);
        }



        /// <summary>
        /// Cached training course list as LookupModel items.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetTrainingCourses()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<LookupModel> res = lookupRepository.GetTrainingCourses();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Sort choices for notifications from CommonHelper.
        /// </summary>
        public JsonResult GetNotificationSortItems()
        {
            List<LookupModel> res = CommonHelper.GetNotificationSortItems();
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Cached penalty list from the WorkFlow lookup repository.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetPenalitiesList()
        {
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            List<PenaltiesListModel> res = lookupRepository.GetPenalitiesList();
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Cached field data-source list from CommonHelper.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetFieldsDataSource()
        {
            var res = CommonHelper.GetFieldsDataSource();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached overtime event type list.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetOvertimeEventTypes()
        {
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            List<OvertimeEventTypeModel> res = lookupRepository.GetOvertimeEventTypes();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached instead-time sign list from the WorkFlow lookup repository.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetInsteadTimeSign()
        {
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            var res = lookupRepository.GetInsteadTimeSign();
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Reading status list from CommonHelper.
        /// </summary>
        public JsonResult GetReadingStatuses()
        {
            List<LookupModel> res = CommonHelper.GetReadingStatuses();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Overtime request type choices from CommonHelper.
        /// </summary>
        public JsonResult GetEmployeeOverTimeRequestType()
        {
            List<LookupModel> res = CommonHelper.GetEmployeeOverTimeRequestType();
            return Json(res, JsonRequestBehavior.AllowGet);
            
        }

        /// <summary>
        /// Sort choices for folders from CommonHelper.
        /// </summary>
        public JsonResult GetFoldersSortItems()
        {
            List<LookupModel> res = CommonHelper.GetFoldersSortItems();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Signature turn list from CommonHelper.
        /// </summary>
        public JsonResult GetSignatureTurns()
        {
            List<LookupModel> res = CommonHelper.GetSignatureTurns();
            return Json(res, JsonRequestBehavior.AllowGet);
        }



        /// <summary>
        /// Service charge rate type list from CommonHelper.
        /// </summary>
        public JsonResult GetServiceChargeRatesTypes()
        {
            List<LookupModel> res = CommonHelper.GetServiceChargeRatesTypes();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Salary statistics type list from CommonHelper.
        /// </summary>
        public JsonResult GetEmployeeSalaryStatisticsTypes()
        {
            List<LookupModel> res = CommonHelper.GetEmployeeSalaryStatisticsTypes();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached reference status list.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetReferenceStatus()
        {
            var res = CommonHelper.GetReferenceStatus();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached operator list from CommonHelper.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetOperator()
        {
            var res = CommonHelper.GetOperator();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Exceeded duration choices from CommonHelper, uncached.
        /// </summary>
        public JsonResult GetExceededDurations()
        {
            var res = CommonHelper.GetExceededDurations();
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Cached part-shift list from the WorkFlow lookup repository.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetPartShift()
        {
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            var res = lookupRepository.GetPartShift();
            return Json(res, JsonRequestBehavior.AllowGet);
        }



        /// <summary>
        /// Counts months between two month-year pairs, both ends included.
        /// </summary>
        public JsonResult GetCountMonthFromDateToAnother(int? fromMonth, int? fromYear, int? toMonth, int? toYear)
        {
            // Any missing part answers 0 rather than an error.
            if (fromMonth == null || fromYear == null || toMonth == null || toYear == null)
                return Json(0, JsonRequestBehavior.AllowGet);

            // A start year after the end year answers 0.
            if (fromYear > toYear)
                return Json(0, JsonRequestBehavior.AllowGet);

            // Within one year, a start month after the end month answers 0, so only forward ranges
            // produce counts.
            if(fromYear == toYear && fromMonth > toMonth)
                return Json(0, JsonRequestBehavior.AllowGet);

            // Whole years become months. From month 11 of one year to month 2 of the next: 1 × 12
            // = 12, then 12 + 2 = 14, then 14 − 11 + 1 = 4 months.
            int? yearToMonth = (toYear - fromYear) * 12;
            int? monthTo = (yearToMonth + toMonth);

            // The + 1 includes the start month: the same month and year on both ends gives 1.
            int? countMonthFromDateToAnother = monthTo - fromMonth + 1;
            return Json(countMonthFromDateToAnother, JsonRequestBehavior.AllowGet);

        }


        #region Budget Module
        /// <summary>
        /// Budget item calculation method list from CommonHelper.
        /// </summary>
        public JsonResult GetBudgetItemCalculationMethod()
        {
            List<LookupModel> res = CommonHelper.GetBudgetItemCalculationMethod();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Budget item compare type list from CommonHelper.
        /// </summary>
        public JsonResult GetBudgetItemCompareType()
        {
            List<LookupModel> res = CommonHelper.GetBudgetItemCompareType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cost entry type list from CommonHelper.
        /// </summary>
        public JsonResult GetCostEntryType()
        {
            List<LookupModel> res = CommonHelper.GetCostEntryType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Budget item effect type list from CommonHelper.
        /// </summary>
        public JsonResult GetBudgetItemEffectType()
        {
            List<LookupModel> res = CommonHelper.GetBudgetItemEffectType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Budget item calculation date type list.
        /// </summary>
        public JsonResult GetBudgetItemCalculationDateType()
        {
            List<LookupModel> res = CommonHelper.GetBudgetItemCalculationDateType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Compare type choices for the budget dashboard.
        /// </summary>
        public JsonResult GetBudgetDashboardCompareType()
        {
            List<LookupModel> res = CommonHelper.GetBudgetDashboardCompareType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Band Module
        /// <summary>
        /// Calculated-by type list for the band module.
        /// </summary>
        public JsonResult GetCalculatedByType()
        {
            List<LookupModel> res = CommonHelper.GetCalculatedByType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        #endregion

        public JsonResult GetAllBandSalary()
        {
            // Salary bands from the employee repository, uncached.
            BLL.Personal.EmployeeRepository employeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            List<LookupModel> res = employeeRepository.GetAllBandSalary();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetAllBandSalaryWithoutFilter()
        {
            // Salary bands through the repository's unfiltered method.
            BLL.Personal.EmployeeRepository employeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            List<LookupModel> res = employeeRepository.GetAllBandSalaryWithoutFilter();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetAllDeductionsBandSalary()
        {
            // Deduction salary bands from the employee repository.
            BLL.Personal.EmployeeRepository employeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            List<LookupModel> res = employeeRepository.GetAllDeductionsBandSalary();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetCostCenter()
        {
            // Cost centres from the WorkFlow lookup repository.
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            var res = lookupRepository.GetCostCenter();
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        public JsonResult GetCostCenterWithCode()
        {
            // Cost centres whose items include their codes.
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            var res = lookupRepository.GetCostCenterWithCode();
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        public JsonResult GetMangerCostCenter(string costCenter)
        {
            // The manager of a cost centre, returned in an object under EmpName.
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            var res = lookupRepository.GetMangerCostCenter(costCenter);
            return Json(new
            {
                EmpName = res
            }, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetFaculties()
        {
            // Faculty list from the WorkFlow lookup repository.
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            var res = lookupRepository.GetFaculties();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetRelativeTypes()
        {
            // Relative type list from the WorkFlow lookup repository.
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            var res = lookupRepository.GetRelativeTypes();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetShiftTypesAttendance()
        {
            // Shift types for the attendance screens.
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            var res = lookupRepository.GetShiftTypesAttendance();
            return Json(res, JsonRequestBehavior.AllowGet);
        }



        public JsonResult GetJobTypes()
        {
            // Job type list from the WorkFlow lookup repository.
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            var res = lookupRepository.GetJobTypes();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetBandSalaryForBudget(string compareTypeItemsExclude)
        {
            // Salary bands for the budget, optionally leaving out compare-type items.
            BLL.Personal.EmployeeRepository employeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            // Without an exclusion list, the answer is the same as GetAllBandSalary.
            if (string.IsNullOrEmpty(compareTypeItemsExclude))
            {
                List<LookupModel> res = employeeRepository.GetAllBandSalary();
                return Json(res, JsonRequestBehavior.AllowGet);
            }
            else
            {
                // The list is split on commas and each part parsed with int.Parse: "3,7" gives 3
                // and 7, while a non-numeric or empty part throws FormatException.
                List<int> compareTypeItemsExcludeLst = compareTypeItemsExclude.Split(',').Select(int.Parse).ToList();
                List<LookupModel> res = employeeRepository.GetBandSalaryForBudget(compareTypeItemsExcludeLst);
                return Json(res, JsonRequestBehavior.AllowGet);
            }
        }

        public JsonResult GetAllowanceType()
        {
            // Allowance type list from CommonHelper.
            List<LookupModel> res = CommonHelper.GetAllowanceType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }



        public JsonResult GetOverTimeAllowanceType()
        {
            // The config flag is read as text and converted to bool; the helper builds the
            // overtime allowance list for that setting.
            bool isWorkingByAllowance = Convert.ToBoolean(CommonHelper.GetConfigParameter("WF_WorkingByAllowanceTypeMoneyAndBalance").ConfigValue);
            List<LookupModel> res = CommonHelper.GetOverTimeAllowanceType(isWorkingByAllowance);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetOvertimeDependOnType()
        {
            // Overtime depend-on choices, narrowed by a config flag.
            List<LookupModel> res = CommonHelper.GetOvertimeDependOnType();
            bool isWorkBenefits = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFOvertimeDependOnVacation").ConfigValue);
            // With WFOvertimeDependOnVacation off, the item with LookupCode 1 is removed and the
            // rest are kept in order.
            if(!isWorkBenefits)
                res = res.Where(x=>x.LookupCode != 1).ToList();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetCompensationReqForADayOfRestDependOnType()
        {
            // Depend-on choices for compensation requests for a day of rest.
            List<LookupModel> res = CommonHelper.GetCompensationReqForADayOfRestDependOn();
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        
        public JsonResult GetWorkingHourExchange()
        {
            // Working-hour exchange choices from CommonHelper.
            List<LookupModel> res = CommonHelper.GetWorkingHourExchange();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult LoanCategoryType()
        {
            // Loan category type list; the action name lacks the Get prefix.
            List<LookupModel> res = CommonHelper.LoanCategoryType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetFinancialPaymentTypeRelated()
        {
            // Related financial payment type list from CommonHelper.
            List<LookupModel> res = CommonHelper.GetFinancialPaymentTypeRelated();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetCostCenterRelated()
        {
            // Related cost centre choices from CommonHelper.
            List<LookupModel> res = CommonHelper.GetCostCenterRelated();
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        public JsonResult GetAuthorityType()
        {
            // Authority type list from CommonHelper.
            List<LookupModel> res = CommonHelper.GetAuthorityType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }



        public JsonResult GetVacationType()
        {
            // The helper's vacation type list as LookupModel items, which differs from the
            // repository-backed GetVacationTypes.
            List<LookupModel> res = CommonHelper.GetVacationType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetApprovalTypesForRequest()
        {
            // Approval types used for requests.
            List<LookupModel> res = CommonHelper.GetApprovalTypesForRequest();
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        public JsonResult GetMaxRequestCountType()
        {
            // Choices for how a maximum request count is applied.
            List<LookupModel> res = CommonHelper.GetMaxRequestCountType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetBonusType()
        {
            // Bonus type list from CommonHelper.
            List<LookupModel> res = CommonHelper.GetBonusType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetSectionStatus()
        {
            // Section status list from CommonHelper.
            List<LookupModel> res = CommonHelper.GetSectionStatus();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetLawType()
        {
            // Law type list from CommonHelper.
            List<LookupModel> res = CommonHelper.GetLawType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetGender()
        {
            // Gender list from CommonHelper.GetGenderBasedOnZero.
            List<LookupModel> res = CommonHelper.GetGenderBasedOnZero();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetLanguage()
        {
            // Language list from CommonHelper.GetLanguage.
            List<LookupModel> res = CommonHelper.GetLanguage();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetcategoryTypeForConfigParameter()
        {
            // Category types used by config parameters.
            List<LookupModel> res = CommonHelper.GetCategoryType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetConsolidatedReport()
        {
            // Cached consolidated report list from the Common lookup repository.
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<ConsolidatedReportModel> res = lookupRepository.GetConsolidatedReport();
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetConsolidatedReportForAllBranchs()
        {
            // Cached consolidated report list across all branches.
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<ConsolidatedReportModel> res = lookupRepository.GetConsolidatedReportForAllBranchs();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetUserTypesNotification()
        {
            // Notification user types limited to a fixed set of nine codes.
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            // Changing this array changes which user types the notification drop-down can offer.
            int[] c = new int[] { 1, 2, 10, 11, 12, 13, 16, 17,18 };
            List<UserTypeModel> res = lookupRepository.GetUserTypesNotification(c);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Month list between two dates from CommonHelper.
        /// </summary>
        public JsonResult GetYearMonths(DateTime? fromDate, DateTime? toDate)
        {
            List<LookupModel> lstEmptyResult = new List<LookupModel>();
            // Either date missing answers an empty list.
            if (!fromDate.HasValue || !toDate.HasValue)
                return Json(lstEmptyResult, JsonRequestBehavior.AllowGet);
            List<LookupModel> lstResult = CommonHelper.GetYearMonths(fromDate.GetValueOrDefault(), toDate.GetValueOrDefault());

            return Json(lstResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Month list from CommonHelper.GetNextYearMonths for the given range.
        /// </summary>
        public JsonResult GetNextYearMonths(DateTime? fromDate, DateTime? toDate)
        {
            List<LookupModel> lstEmptyResult = new List<LookupModel>();
            // Both dates are required; either missing gives an empty list.
            if (!fromDate.HasValue || !toDate.HasValue)
                return Json(lstEmptyResult, JsonRequestBehavior.AllowGet);
            List<LookupModel> lstResult = CommonHelper.GetNextYearMonths(fromDate.GetValueOrDefault(), toDate.GetValueOrDefault());

            return Json(lstResult, JsonRequestBehavior.AllowGet);
        }


        public JsonResult GetViewInOrganisationChart()
        {
            // Organisation-chart view choices from CommonHelper.
            List<LookupModel> res = CommonHelper.GetViewInOrganisationChart();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetIsHiredForeignerUser()
        {
            // Foreign-user hiring rows for the caller's own user code.
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<ForeignerUserModel> res = lookupRepository.GetIsHiredForeignerUser(CurrentUser.UserCode);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetBeneficiaryType()
        {
            // Beneficiary type list from CommonHelper.
            List<LookupModel> res = CommonHelper.GetBeneficiaryType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetCardLanguage()
        {
            // Card language choices from CommonHelper.
            List<LookupModel> res = CommonHelper.GetCardLanguage();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetRecJobStatus()
        {
            // Recruitment job status list from CommonHelper.
            List<LookupModel> res = CommonHelper.GetRecJobStatus();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Numbers from 1 up to the ClosingTransactionNumber config value.
        /// </summary>
        public JsonResult GetCalculationNumber()
        {
            List<int> res = new List<int>();

            // Convert.ToInt32 throws FormatException on non-numeric text; zero or a negative count
            // gives an empty list.
            int count = Convert.ToInt32(CommonHelper.GetConfigParameter("ClosingTransactionNumber").ConfigValue);

            if(count > 0)
            {
                // A count of 3 yields 1, 2 and 3.
                for (int i = 1; i <= count; i++)
                    res.Add(i);
            }
            
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Appraisal category nature types from CommonHelper.
        /// </summary>
        public JsonResult GetAppraisalCategoryNatureType()
        {
            List<LookupModel> res = CommonHelper.GetAppraisalCategoryNatureType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cached mapping table list from CommonHelper.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetMappingTable()
        {
            List<LookupModel> res = CommonHelper.GetMappingTable();
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Sends a stored workflow request file as a download. Any exception while reading is
        /// logged, and the answer is an empty content result rather than an error page.
        /// </summary>
        [Audit]
        public async Task<ActionResult> DownloadRequstFile(double code, string filePath, int requestTypeCode, int stepNumber= 0, int branchId = 0)
        {
            ActionResult actionResult;
            try
            {
                // GetFileContent chooses Azure storage or a branch folder according to config.
                var content = await GetFileContent(code, filePath, requestTypeCode, stepNumber, branchId);

                // File with a download name sends it as an attachment; MimeMapping picks the type
                // from the extension and falls back to application/octet-stream for unknown ones.
                actionResult = File(content, MimeMapping.GetMimeMapping(filePath), filePath);
            }
            catch (Exception ex)
            {

                // The full exception text goes to the error log under a fixed title.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Show Requst File Error");

                actionResult = Content(string.Empty);
            }

            return actionResult;

        }


        /// <summary>
        /// Same read as DownloadRequstFile, but the file is shown inline in the browser.
        /// </summary>
        [Audit]
        public async Task<ActionResult> ShowRequstFile(double code, string filePath, int requestTypeCode, int stepNumber = 0, int branchId = 0)
        {
            ActionResult actionResult;
            try
            {
                var content = await GetFileContent(code, filePath, requestTypeCode, stepNumber, branchId);
                // The inline disposition puts filePath into the header as given, with no quoting.
                Response.AppendHeader("content-disposition", "inline; filename=" + filePath);

                var contentType = MimeMapping.GetMimeMapping(filePath);
                // FileContentResult without a download name does not add its own disposition, so
                // the inline header above stays in effect.
                actionResult = new FileContentResult(content, MimeMapping.GetMimeMapping(filePath));
            }
            catch (Exception ex)
            {

                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Show Requst File Error");

                actionResult = Content(string.Empty);
            }


            return actionResult;

        }

        /// <summary>
        /// Reads a workflow request file either from Azure storage or from the disk, as the
        /// WFWorkedAzure config flag decides.
        /// </summary>
        private async Task<byte[]> GetFileContent(double code, string filePath, int requestTypeCode, int stepNumber, int branchId)
        {
            var isAzure = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFWorkedAzure").ConfigValue);
            byte[] content;

            if (isAzure)
            {
                // The request type is padded to three digits: 5 becomes "005".
                var middlePath = requestTypeCode.ToString("000");

                // The storage client uses the first service plan, the workflow module and the
                // padded request type as its location.
                var _azureStorageManagement = new AzureStorageManagement(
                    AzureServicePlanEnum.Plan1,
                    CommonHelper.WorkFlowModuel,
                    middlePath);


                // The code is written as seven digits with its fraction rounded away: 123 becomes
                // "0000123" and 123.6 becomes "0000124".
                content = await _azureStorageManagement.ReadFile(code.ToString("0000000"), filePath);
            }
            else
            {
                string basePath = string.Empty;
                // A positive branchId reads from that branch's data-centre folder; otherwise the
                // selected branch's workflow folder is used.
                if (branchId > 0)
                {
                    // The branch is read through the application connection with the client code
                    // and English.
                    BranchRepository _branchRepository = new BranchRepository(CommonHelper.AppConnectionString, ClientCode, Languages.English);
                    var branch = _branchRepository.GetByBrancheId(branchId);
                    // The folder is built from the branch's root and data-centre folder names
                    // followed by WorkFlow.
                    var workFlowFolder = $"{branch.DcRootFolder}/{branch.DCenterFolderName}/WorkFlow/";
                    // A positive stepNumber adds a two-digit step folder under the code folder:
                    // request type 5, code 123 and step 3 give "<folder>/005/0000123" mapped to
                    // disk, then "03".
                    basePath =
                        stepNumber > 0
                       ? Path.Combine(Server.MapPath((string.Format("{0}/{1:000}/{2}", workFlowFolder, requestTypeCode, code.ToString("0000000")))), stepNumber.ToString("00"))
                       : Path.Combine(Server.MapPath((string.Format("{0}/{1:000}/", workFlowFolder, requestTypeCode))), code.ToString("0000000"));
                }
                else
                    basePath =
                        stepNumber > 0
                        ? Path.Combine(Server.MapPath((string.Format("{0}/{1:000}/{2}", CommonHelper.SelectedBranch.WorkFlowFolder, requestTypeCode, code.ToString("0000000")))), stepNumber.ToString("00"))
                        : Path.Combine(Server.MapPath((string.Format("{0}/{1:000}/", CommonHelper.SelectedBranch.WorkFlowFolder, requestTypeCode))), code.ToString("0000000"));
                // filePath is resolved against the base folder, and a name that leads outside it
                // throws before any byte is read.
                content = System.IO.File.ReadAllBytes(ResolveInsideFolder(basePath, filePath));
            }

            return content;
        }

        /// <summary>A report's filter, the text after '?': "<column>=<value>" (a WHERE or AND may lead), split at '='; the column joins
        /// the select command and the value goes as its parameter, so any other text is refused.</summary>
        internal static string[] ReportFilter(string text)
        {
            // Splits at every '='; empty text skips the check and returns one empty string, while
            // "where e.Code = 5" gives "where e.Code " and " 5".
            string[] filter = text.Split('=');
            // Only the first part is checked: optional spaces, an optional "where" or "and", then
            // one run of letters, digits, underscores, dots and square brackets, any case. "a b"
            // or "name;x" fail, and so does text with no '='.
            if (!string.IsNullOrEmpty(text) && (filter.Length < 2 || !System.Text.RegularExpressions.Regex.IsMatch(filter[0], @"^\s*((where|and)\s+)?[\w.\[\]]+\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase)))
                throw new ArgumentException("The report's filter is not a column compared with a value.");
            return filter;
        }

        /// <summary>
        /// Resolves a relative path against a base folder and refuses any result outside it.
        /// </summary>
        internal static string ResolveInsideFolder(string baseFolder, string path)
        {
            // The root gets exactly one trailing separator, so a sibling folder such as "0000123x"
            // cannot pass the prefix test meant for "0000123".
            var root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath collapses ".." segments; an absolute path makes Path.Combine return that
            // path alone, and it meets the same test.
            var fullPath = Path.GetFullPath(Path.Combine(root, path));
            // The test ignores case: "<root>\a.pdf" passes, while "..\0000124\a.pdf" ends outside
            // and throws UnauthorizedAccessException.
            if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException("The requested path is outside of its base folder.");
            return fullPath;
        }

        /// <summary>
        /// Shows a stored page file inline from the selected branch's folder, under area, page name
        /// and seven-digit code.
        /// </summary>
        [Audit]
        public async Task<ActionResult> CommonShowFiles(int code, string filePath, string area, string pageName)
        {
            ActionResult actionResult;
            try
            {
                // The code is padded to seven digits: 42 becomes "0000042".
                var basePath = Path.Combine(Server.MapPath((CommonHelper.SelectedBranch.BranchFolder+"/"+area+"/"+pageName+"/")), code.ToString("0000000"));
                // The base folder itself must lie inside the branch folder, which bounds area and
                // pageName.
                basePath = ResolveInsideFolder(Server.MapPath(CommonHelper.SelectedBranch.BranchFolder + "/"), basePath);
                // The requested name must then lie inside the base folder.
                var content = System.IO.File.ReadAllBytes(ResolveInsideFolder(basePath, filePath));
                Response.AppendHeader("content-disposition", "inline; filename=" + filePath);

                actionResult = new FileContentResult(content, MimeMapping.GetMimeMapping(filePath));
            }
            catch (Exception ex)
            {

                // Any failure is logged under "Show  File Error" and answered with empty content.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Show  File Error");

                actionResult = Content(string.Empty);
            }

            return actionResult;

        }


        /// <summary>
        /// Shows a stored page file inline, reading it under its name without extension.
        /// </summary>
        [Audit]
        public ActionResult ShowFile(int code, string filePath, string area, string pageName)
        {
            ActionResult actionResult;
            try
            {
                // Same base folder as CommonShowFiles, checked against the branch folder.
                var basePath = Path.Combine(Server.MapPath((CommonHelper.SelectedBranch.BranchFolder+"/"+area+"/"+pageName+"/")), code.ToString("0000000"));
                basePath = ResolveInsideFolder(Server.MapPath(CommonHelper.SelectedBranch.BranchFolder + "/"), basePath);
                // GetFileNameWithoutExtension drops any directory part as well as the extension:
                // "docs/report.pdf" reads "report".
                var ccfileName = Path.GetFileNameWithoutExtension(filePath);
                var content = System.IO.File.ReadAllBytes(ResolveInsideFolder(basePath, ccfileName));

                // The header and the MIME type still use the full filePath, so the browser sees
                // the original name and type.
                Response.AppendHeader("content-disposition", "inline; filename=" + filePath);

                  actionResult = new FileContentResult(content, MimeMapping.GetMimeMapping(filePath));
            }
            catch (Exception ex)
            {

                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Show  File Error");

                actionResult = Content(string.Empty);
            }

            return actionResult;

        }

        /// <summary>
        /// Same lookup as ShowFile, but sent as an attachment named after filePath.
        /// </summary>
        [Audit]
        public ActionResult DownloadFile(int code, string filePath, string area, string pageName)
        {
            ActionResult actionResult;
            try
            {
                var basePath = Path.Combine(Server.MapPath((CommonHelper.SelectedBranch.BranchFolder+"/"+area+"/"+pageName+"/")), code.ToString("0000000"));
                basePath = ResolveInsideFolder(Server.MapPath(CommonHelper.SelectedBranch.BranchFolder + "/"), basePath);
                var ccfileName = Path.GetFileNameWithoutExtension(filePath);
                // The stored file is read by the name without extension, as in ShowFile.
                var content = System.IO.File.ReadAllBytes(ResolveInsideFolder(basePath, ccfileName));
                actionResult = File(content, MimeMapping.GetMimeMapping(filePath), filePath);
            }
            catch (Exception ex)
            {

                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Download File Error");

                actionResult = Content(string.Empty);
            }

            return actionResult;

        }




        /// <summary>
        /// Serves a Kendo grid page of employees the user's security allows, filtered by location,
        /// organisation codes and level.
        /// </summary>
        public ActionResult Employee_Read([Kendo.Mvc.UI.DataSourceRequest]DataSourceRequest request, byte srchLocationCode, string srchSectionCode, string srchDepartmentCode, string srchDivisionCode, byte? srchLevelCode)
        {
            var EmployeeSearch = new EmployeeSearch(true)
            {
                LocationCode = srchLocationCode,
                SrchDepartmentCode = srchDepartmentCode,
                SrchDivisionCode = srchDivisionCode,
                SrchSectionCode = srchSectionCode,
                SrchLevelCode = srchLevelCode == null ? null : (int?)srchLevelCode,

            };
            // The country comes from the branch setting, not from CurrentCountry.
            EmployeeSearch.SrcCountry = CommonHelper.BranchCountryCode;

            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);

            // The grid request is converted to a paging request, and the paged result is converted
            // back into Kendo's data-source format.
            PagingResult<EmployeeModel> res = _EmployeeRepository.GetAllEmployeesBySecUser(EmployeeSearch, CurrentUser.UserCode, ConvertDataSourceRequestToPagingRequest(request));

            return Json(ConvertPagingResultToDataSourceResult(res), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Opens the employee selection screen: a partial view for AJAX calls and a full view
        /// otherwise.
        /// </summary>
        [Audit]
        [HttpGet]
        public ActionResult SearchEmployee()
        {
            // The view receives the user's location through ViewBag.
            ViewBag.LocationCode = CurrentUser.LocationCode;
            if (Request.IsAjaxRequest())
                return PartialView("_EmployeeSelect");
            else
                return View("_EmployeeSelect");
        }

        /// <summary>
        /// Turns base64 text posted by the client back into a file download with the given type and
        /// name.
        /// </summary>
        [HttpPost]
        public ActionResult Excel_Export_Save(string contentType, string base64, string fileName)
        {
            // Invalid base64 makes Convert.FromBase64String throw FormatException.
            var fileContents = Convert.FromBase64String(base64);
           return File(fileContents, contentType, fileName);
        }

        public JsonResult GetHealthInsuranceTypes()
        {
            // Health insurance types from the WorkFlow CommonRepository.
            BLL.WorkFlow.CommonRepository lookupRepository = new BLL.WorkFlow.CommonRepository(ConnectionString, CurrentLanguage);
            List<HealthInsuranceTypeModel> res = lookupRepository.GetHealthInsuranceTypes();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetResidenceTypes()
        {
            BLL.WorkFlow.CommonRepository lookupRepository = new BLL.WorkFlow.CommonRepository(ConnectionString, CurrentLanguage);
            // Residence types from payroll; the connection string is passed again as an argument.
            List<ResidenceTypeFromPayrollModel> res = lookupRepository.GetResidenceTypes(ConnectionString);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetPrintRequset()
        {
            // Print request choices from CommonHelper.
            List<LookupModel> res = CommonHelper.GetRequsetPrint();
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Cached establishment list from the WorkFlow CommonRepository.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetEstablishment()
        {
            BLL.WorkFlow.CommonRepository lookupRepository = new BLL.WorkFlow.CommonRepository(ConnectionString, CurrentLanguage);
            List<LookupModel> res = lookupRepository.GetEstablishment();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds a URL to a controller action whose query values are each encrypted; actionName
        /// defaults to Save and area to empty.
        /// </summary>
        public ActionResult EncryptUrl(Dictionary<string, string> dictParam, string controllerName, string area = "", string actionName ="Save")
        {
            string encryptedQueryParams = "?";
            int i = 1;
            

          

            // Values are appended in the dictionary's enumeration order.
            foreach (KeyValuePair<string, string> entry in dictParam)
            {
                string paramName = entry.Key;
                // The key "id" is renamed "strId"; every other key is kept.
                if (entry.Key == "id")
                    paramName = "strId";

                // Each value is encrypted and then URL-encoded, so characters such as '+', '/' or
                // '=' survive in the query string.
                var resEncry = System.Web.HttpUtility.UrlEncode(BLL.Base.EncryptionManager.EncryptUrl(entry.Value.ToString()));

                // A dictionary of {id: 5, type: 2} gives "?strId=<e1>&type=<e2>".
                encryptedQueryParams += paramName + "=" + resEncry;

                // '&' is added between pairs but not after the last; an empty dictionary leaves
                // only "?".
                if (i != dictParam.Count)
                    encryptedQueryParams += "&";
                i++;
            }

            // The area goes in as a route value, and the encrypted query is appended to the
            // generated path.
            var url = Url.Action(actionName, controllerName, new { area}) + encryptedQueryParams;

            return Json(new { url = url }, JsonRequestBehavior.AllowGet);

        }

        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetQualifications()
        {
            // Cached qualification list from the Common lookup repository.
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List< LookupModel> res = lookupRepository.GetQualifications();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetOrg4(string fatherCode)
        {
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            // Org4 entries under one parent, matched by ordinal string equality; a null fatherCode
            // keeps only entries whose FatherCode is null.
            var res =lookupRepository.GetOrg4().Where(p => p.FatherCode == fatherCode);
            
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        public JsonResult GetOrg5()
        {
            // Every Org5 entry from the WorkFlow lookup repository.
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            List<Org5Model> res = lookupRepository.GetOrg5();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetOrg6()
        {
            // Every Org6 entry from the WorkFlow lookup repository.
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            List<Org6Model> res = lookupRepository.GetOrg6();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetOrg5ByParent(string fatherCode)
        {
            BLL.WorkFlow.LookupRepository lookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            // Org5 entries whose FatherCode equals the given code exactly, case included.
            List<Org5Model> res = lookupRepository.GetOrg5().Where(p => p.FatherCode == fatherCode).ToList();

            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetTransactionEnquiryReplyStatus()
        {
            // Enquiry reply statuses from CommonHelper.
            List<LookupModel> res = CommonHelper.GetTransactionEnquiryReplyStatus();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetHiredStatus()
        {
            // Hired status list from CommonHelper.
            List<LookupModel> res = CommonHelper.GetHiredStatus();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetLang()
        {
            // Cached language list from CommonHelper.GetLang.
            List<LookupModel> res = CommonHelper.GetLang();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetEvaluationGroup()
        {
            // Cached evaluation group list from CommonHelper.
            List<LookupModel> res = CommonHelper.GetEvaluationGroup();
            return Json(res, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Resigned employees within the user's scope, cached in the browser for 60 seconds per
        /// filter.
        /// </summary>
        [OutputCache(Duration = 60, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetResignedEmployees(string filter)
        {
            EmployeeSearch EmployeeSearch = new EmployeeSearch(true)
            {
                SectionCode = CurrentUser.UserSections,
                EmpCode = CurrentUser.EmployeeCode,
                UserEmployees = CurrentUser.UserEmployees,
                LocationCode = CurrentUser.LocationCode
            };
            BLL.Personal.EmployeeRepository _EmployeeRepository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
            // The filter and country go to GetResignedEmployees with no privilege gate.
            var res = _EmployeeRepository.GetResignedEmployees(EmployeeSearch, CurrentCountry, filter);

            return Json(res, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetAllBranches()
        {
            // Every branch, read through the application connection and the client code, not the
            // branch connection.
            BranchRepository branchRepository = new BranchRepository(AppConnectionString, ClientCode, CurrentLanguage);
            List<BranchModel> res = branchRepository.GetAll();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60, VaryByParam = "*", Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetAllBranchesWithoutSelectedBranch()
        {
            BranchRepository branchRepository = new BranchRepository(AppConnectionString, ClientCode, CurrentLanguage);
            // Leaves out the user's selected branch; the browser keeps the response for 60
            // seconds.
            var res = branchRepository.GetAll().Where(x=>x.BranchId != CurrentUser.SelectedBranchId).ToList();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetNotificationServiceLogSendBy()
        {
            // Choices for who sent a notification service log entry.
            List<LookupModel> res = CommonHelper.GetNotificationServiceLogSendBy();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetLanguages()
        {
            // Cached language list from the Common lookup repository.
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            List<LookupModel> res = lookupRepository.GetLanguages();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetBlockEvaluateStatus()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            // The list is the helper's block-evaluate statuses.
            List<LookupModel> res = CommonHelper.GetBlockEvaluateStatus();
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetEvaluateStatus()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            // The list is the helper's evaluate statuses.
            List<LookupModel> res = CommonHelper.GetEvaluateStatus();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetIsTrainer()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            // The list is the helper's trainer yes-or-no choices.
            List<LookupModel> res = CommonHelper.GetIsTrainer();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetRelatedRequest()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            // The list is the helper's related-request choices.
            List<LookupModel> res = CommonHelper.GetRelatedRequest();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetBandSystemEffect()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            // The list is the helper's band system effect choices.
            List<LookupModel> res = CommonHelper.GetBandSystemEffect();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetRepeatLoan()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            // The list is the helper's repeat-loan choices.
            List<LookupModel> res = CommonHelper.GetRepeatLoan();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetDocumented()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            // The list is the helper's documented choices.
            List<LookupModel> res = CommonHelper.GetDocumented();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetHealthInsuranceTypeFamily()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            // The list is the helper's health insurance family types.
            List<LookupModel> res = CommonHelper.GetHealthInsuranceTypeFamily();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetBalanceCalculateType()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            // The list is the helper's balance calculation types.
            List<LookupModel> res = CommonHelper.GetBalanceCalculateType();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60, VaryByParam = "*")]
        public JsonResult GetAccountsChartNotParentId()
        {
            BLL.Common.LookupRepository lookupRepository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            // Accounts without a parent id; the connection string is passed to the method again.
            List<AccountsChartModel> res = lookupRepository.GetAccountsChartNotParentId(ConnectionString);
            return Json(res, JsonRequestBehavior.AllowGet);
        }



        public JsonResult GetStatusActiveOrNot()
        {  
            // Active or inactive choices from CommonHelper.GetStatus.
            List<LookupModel> res = CommonHelper.GetStatus();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetBooleanTypesStartWithOne()
        {
            // Boolean choices whose codes start at one, unlike GetBooleanTypes.
            List<LookupModel> res = CommonHelper.GetBooleanTypesStartWithOne();
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        public JsonResult GetRandomPasswordStatus()
        {
            // Random password status choices from CommonHelper.
            List<LookupModel> res = CommonHelper.GetRandomPasswordStatus();
            return Json(res, JsonRequestBehavior.AllowGet);
        }
    }
}
