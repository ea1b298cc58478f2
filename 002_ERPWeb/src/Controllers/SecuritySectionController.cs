/*
 * Lets an administrator choose which sections and employees a security user may access at a
 * location. Index guards the page, and the two read actions feed Kendo grids: first the sections,
 * then the employees of whichever sections are ticked. SaveUserSections stores both lists. When
 * auditing is enabled it reads the user's rows before and after the save and hands both images to
 * background logging threads. If administrators edit their own access at their session location,
 * their cached permissions in Session are rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Helper;
using BLL.Common;
using Models.Common;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using BLL.Base;
using System.Threading;
using Models.Base;
namespace ERPWeb.Controllers
{
    public class SecuritySectionController : BaseController
    {

        #region Actions

        [Audit]
        public ActionResult Index()
        {
            // The configuration flag is read on every request. When it is true, the page is
            // refused even to holders of privilege 1028.
            bool PrivilegeDependOnOrgStructure = Convert.ToBoolean(CommonHelper.GetConfigParameter("PrivilegeDependonOrganizationStructure").ConfigValue);

            // Either a missing privilege 1028 or the configuration flag being true sends the
            // unauthorized view.
            if (!CheckAuthorization(1028) || PrivilegeDependOnOrgStructure) return View(UnAuthorized);
            var objRepository = new SecurityGroupRepository(ConnectionString, CurrentLanguage);
            // Groups are loaded for the calling user's code, so the list offered depends on who is
            // logged in.
            ViewBag.Groups = objRepository.GetAll(CurrentUser.UserCode);
            return View();
        }

        /// <summary>
        /// Returns a section grid for one location, optionally narrowed by user, division codes and
        /// section status. Holding privilege 1229 decides whether the caller's own sections limit
        /// the rows.
        /// </summary>
        public ActionResult SecuritySection_Read([DataSourceRequest] DataSourceRequest request, int? userId, List<string> divisionCodes, int? sectionStatus, byte locationCode)
        {
            // Holders of privilege 1229 leave this list empty. Everyone else gets their own
            // sections at the requested location.
            List<string> userSections = new List<string>();
            var objRepository = new SecurityUserSectionRepository(ConnectionString, CurrentLanguage);
            
            if (!CheckAuthorization(1229))
            {
                // For the session's own location, the cached section codes are reused without a
                // query. Any other location needs a fresh repository lookup for the caller.
                if (locationCode == CurrentUser.LocationCode)
                {
                    userSections = CurrentUser.UserSections;
                }
                else
                {
                   userSections = objRepository.GetUserSections(CurrentUser.UserCode, locationCode);
                }
            }

            List<SecurityUserSectionModel> userSectionsLst = objRepository.GetSecurityUserSections(locationCode, userId, divisionCodes, userSections, sectionStatus, CurrentUser.UserCode);
            return Json(userSectionsLst.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
         
        public ActionResult SecurityEmployee_Read([DataSourceRequest] DataSourceRequest request, int? userId, List<SecurityUserSectionModel> selectedSections, byte locationCode)
        {
            // Only rows flagged IsSelected contribute codes. For example, three posted rows with
            // two ticked give two section codes, while a null list or nothing ticked gives an
            // empty list.
            var sections = (selectedSections == null || !selectedSections.Where(p => p.IsSelected).Any()) ? new List<string>() : selectedSections.Where(p => p.IsSelected).Select(p => p.SectionCode).ToList();
            // A null posting returns an empty JSON array without paging. A non-null list with
            // nothing ticked still reaches the repository with an empty section list.
            if (selectedSections == null) return Json(new List<SecurityUserEmployeeModel>(), JsonRequestBehavior.AllowGet);
            var objRepository = new SecurityUserSectionRepository(ConnectionString, CurrentLanguage);
            var empLstSelecteSections = objRepository.GetSecurityUserEmployees(locationCode, userId, sections, CurrentCountry, CurrentUser.IsSST);
            return Json(empLstSelecteSections.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Accepts POST only. The two JsonFilter attributes deserialize the posted JSON into the
        /// typed section and employee lists.
        /// </summary>
        [System.Web.Mvc.AcceptVerbs(HttpVerbs.Post)]
        [JsonFilter(Param = "userSectionsList", JsonDataType = typeof(List<SecurityUserSectionModel>))]
        [JsonFilter(Param = "userEmployeesList", JsonDataType = typeof(List<SecurityUserEmployeeModel>))]
        public ActionResult SaveUserSections(List<SecurityUserSectionModel> userSectionsList, List<SecurityUserEmployeeModel> userEmployeesList, int userCode, List<string> divisionCodes, byte locationCode)
        {
            // An unauthorized caller gets the same false result as a failed save.
            if (!CheckAuthorization(1028)) return Json(new { result = false });
            try
            {
                var objUserSectionRepository = new SecurityUserSectionRepository(ConnectionString, CurrentLanguage);
                List<SecurityUserSectionModel> oldUserSection = null;
                List<SecurityUserEmployeeModel> oldUserEmployees = null;
                // The before-image must be read here, before SaveUserSections changes the rows, or
                // the audit would have nothing to compare against.
                if (AppSettings.AuditingDataEnabled)
                {
                    oldUserSection = objUserSectionRepository.GetSecurityUserSectionsByUser(locationCode, userCode);
                    oldUserEmployees = objUserSectionRepository.GetSecurityUserEmployeesByUser(locationCode, userCode);
                }
                objUserSectionRepository.SaveUserSections(userSectionsList, userCode, locationCode, userEmployeesList, divisionCodes, CurrentCountry, CurrentUser.IsSST);
                var operationDone = false;
                // Only an OperationResult above zero counts as success. Otherwise no audit is
                // written, the session is left untouched, and the response is false.
                if (objUserSectionRepository.OperationResult > 0)
                {
                    if (AppSettings.AuditingDataEnabled)
                    {
                        List<SecurityUserSectionModel> newUserSection = null;
                        List<SecurityUserEmployeeModel> newUserEmployees = null;
                        newUserSection = objUserSectionRepository.GetSecurityUserSectionsByUser(locationCode, userCode);
                        newUserEmployees = objUserSectionRepository.GetSecurityUserEmployeesByUser(locationCode, userCode);
                        // Every row read after the save is logged as an insert and every row read
                        // before it as a delete, rather than only the rows that changed.
                        LogSecuritySectionDataSave(newUserSection, oldUserSection, userCode);
                        LogSecurityEmployeeDataSave(newUserEmployees, oldUserEmployees, userCode);
                    }
                    operationDone = true;
                    // Only when editing their own account at the session's location is the cached
                    // user rebuilt. SecuritySection_Read relies on that cache for the same
                    // location.
                    if (CurrentUser.UserCode == userCode && CurrentUser.LocationCode == locationCode)
                    {
                        var user = CurrentUser;
                        user.UserSections = new List<string>();
                        user.UserSections = objUserSectionRepository.GetSectionsByUser(CurrentUser.UserCode, locationCode, DropDownTextKinds.None).Select(p => p.SectionCode).ToList();
                        var userEmployees = objUserSectionRepository.GetEmployeesByUser(CurrentUser.UserCode, locationCode, DropDownTextKinds.EmployeeNameId);
                        user.UserEmployees = userEmployees.Select(p => p.EmployeeCode).ToList();
                        // Employees flagged FullOption are kept as a separate list alongside the
                        // full employee list.
                        user.UserEmployeesFullOption = userEmployees.Where(p => p.FullOption).Select(p => p.EmployeeCode).ToList();
                        // The user's own employee code is always added to the full-option list,
                        // using 0 when the code is null.
                        user.UserEmployeesFullOption.Add(CurrentUser.EmployeeCode ?? 0);
                        // The modified user is written back to Session so later requests see the
                        // new permissions without signing in again.
                        Session["LoggedUser"] = user;
                    }
                }
                return Json(new { result = operationDone });
            }

            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, and execution falls through to return
                // false.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save User Sections Error");
            }

            return Json(new { result = false });
        }
        /// <summary>
        /// Is called only when auditing is on, after both lists have been loaded. Request, user
        /// code and connection strings are copied into locals so the background thread uses values
        /// read on the request thread.
        /// </summary>
        private void LogSecurityEmployeeDataSave(List<SecurityUserEmployeeModel> newEntityLst, List<SecurityUserEmployeeModel> oldEntityLst, int securityUserCode)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            List<LoggingModel> logs = new List<LoggingModel>();

            SecurityUserRepository userRepository = new SecurityUserRepository(connectionString, CurrentLanguage);
            // One user lookup supplies the name stamped onto every old and new row before logging.
            string userName = userRepository.GetById(securityUserCode).UserName;
            newEntityLst.ForEach(x => x.UserName = userName);
            oldEntityLst.ForEach(x => x.UserName = userName);

            // The worker turns each new row into an Insert entry and each old row into a Delete
            // entry. It then sends all of them in a single LogAsync call under the employee menu.
            Thread thUserSessionLog = new Thread(t =>
            {
                #region new And Old Entity
                foreach (SecurityUserEmployeeModel item in newEntityLst)
                {
                    logs.Add(new LoggingModel
                    {
                        NewEntity = item,
                        Remarks = "Inserting Security User Employee",
                        RemarksAr = "تعديل صلاحيات المستخدم للموظفين  ",
                        AuditType = AuditTypes.Insert
                    });
                }
                foreach (SecurityUserEmployeeModel item in oldEntityLst)
                {
                    logs.Add(new LoggingModel
                    {
                        OldEntity = item,
                        Remarks = "Deleting Security User Employee",
                        RemarksAr = "حذف صلاحيات المستخدم للموظفين",
                        AuditType = AuditTypes.Delete
                    });
                }
                #endregion new And Old Entity
                LogAsync(request, userCode, SystemMenus.SecurityUserEmployee, logs, connectionString, loggingConnectionString);
            });
            // As a background thread it does not keep the process alive. The request returns
            // without waiting for logging to finish.
            thUserSessionLog.IsBackground = true;
            thUserSessionLog.Start();
        }


        /// <summary>
        /// Mirrors the employee logging for section rows and uses the same capture-then-thread
        /// pattern.
        /// </summary>
        private void LogSecuritySectionDataSave(List<SecurityUserSectionModel> newEntityLst, List<SecurityUserSectionModel> oldEntityLst, int securityUserCode)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            List<LoggingModel> logs = new List<LoggingModel>();


            SecurityUserRepository userRepository = new SecurityUserRepository(connectionString, CurrentLanguage);
            string userName = userRepository.GetById(securityUserCode).UserName;
            newEntityLst.ForEach(x => x.UserName = userName);
            oldEntityLst.ForEach(x => x.UserName = userName);

            Thread thUserSessionLog = new Thread(t =>
            {
                #region new And Old Entity
                foreach (SecurityUserSectionModel item in newEntityLst)
                {
                    logs.Add(new LoggingModel
                    {
                        NewEntity = item,
                        Remarks = "Inserting Security User Section",
                        RemarksAr = "تعديل صلاحيات المستخدم للأقسام  ",
                        AuditType = AuditTypes.Insert
                    });
                }
                foreach (SecurityUserSectionModel item in oldEntityLst)
                {
                    logs.Add(new LoggingModel
                    {
                        OldEntity = item,
                        Remarks = "Deleting Security User Section",
                        RemarksAr = "حذف صلاحيات المستخدم للأقسام",
                        AuditType = AuditTypes.Delete
                    });
                }
                #endregion new And Old Entity
                // Entries are filed under the section menu, so section and employee changes from
                // one save appear as two separate audit batches.
                LogAsync(request, userCode, SystemMenus.SecuritySection, logs, connectionString, loggingConnectionString);
            });
            thUserSessionLog.IsBackground = true;
            // The thread is started without being joined, so a save can report success before its
            // audit entries are written.
            thUserSessionLog.Start();
        }

        #endregion

    }
}
