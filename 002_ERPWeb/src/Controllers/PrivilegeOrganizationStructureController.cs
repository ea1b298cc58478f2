/*
 * Manages which employees a security user may reach through the organization structure. The page
 * is only offered when the PrivilegeDependonOrganizationStructure configuration value is true.
 * Both the grid read and the save pass the search through PrepareSearch first, which fills in the
 * chosen user's employee privileges and employee code and the logged-in user's locations before
 * the repository runs. A save sends two lists, rows excluded from the organization and rows added
 * from outside it. On success it may log what changed in the user's rows, and it refreshes the
 * session when users edit their own access.
 */
using BLL.Common;
using Models.Common;
using Models.Personal;
using Kendo.Mvc.UI;
using System.Linq;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using BLL.Base;

namespace ERPWeb.Controllers
{
    using Models = global::Models;
    public class PrivilegeOrganizationStructureController : BaseController
    {
        #region Action Methods
        public ActionResult Index()
        {
            // The configuration value is converted with Convert.ToBoolean; a value that is not
            // true, or a missing privilege, returns the UnAuthorized view.
            bool PrivilegeDependonOrganizationStructure = Convert.ToBoolean(CommonHelper.GetConfigParameter("PrivilegeDependonOrganizationStructure").ConfigValue);

            if (!CheckAuthorization((int)Models.Base.Privileges.PrivilegeOrganizationStructure) || !PrivilegeDependonOrganizationStructure)
                return View(UnAuthorized);

            SecurityGroupRepository securityGroupRepository = new SecurityGroupRepository(ConnectionString, CurrentLanguage);
            // Security groups are fetched for the logged-in user's code and handed to the view
            // through ViewBag.Groups.
            ViewBag.Groups = securityGroupRepository.GetAll(CurrentUser.UserCode);
            return View();

        }


        public ActionResult UserEmployeeOrganization_Read([DataSourceRequest] DataSourceRequest request, PrivilegeOrganizationSearch search)
        {
            List<EmployeeModel> employees = new List<EmployeeModel>();
            // With no user chosen yet, the grid gets an empty result and PrepareSearch, which
            // needs UserId, is never reached.
            if (search.UserId == null)
                return Json(employees.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            PrepareSearch(search);
            PrivilegeOrganizationStructureRepository userEmployeeOrgnizationRepository = new PrivilegeOrganizationStructureRepository(ConnectionString, CurrentLanguage);
            var userEmployees = userEmployeeOrgnizationRepository.GetUserEmployeeOrganization(search);
            return Json(userEmployees.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

        }

        [AcceptVerbs(HttpVerbs.Post)]
        [JsonFilter(Param = "userEmployeeExcludeInOrgList", JsonDataType = typeof(List<UserEmployeeOrganizationModel>))]
        [JsonFilter(Param = "userEmployeesFromOutOrgList", JsonDataType = typeof(List<UserEmployeeOrganizationModel>))]
        [JsonFilter(Param = "search", JsonDataType = typeof(PrivilegeOrganizationSearch))]
        public ActionResult SaveUserEmployees(List<UserEmployeeOrganizationModel> userEmployeeExcludeInOrgList, List<UserEmployeeOrganizationModel> userEmployeesFromOutOrgList, PrivilegeOrganizationSearch search)
        {
            // Unlike the page action, a failed check here returns JSON with result false rather
            // than a view.
            if (!CheckAuthorization((int)Models.Base.Privileges.PrivilegeOrganizationStructure))
                return Json(new { result = false });
            try
            {
                var userEmployeeRepository = new PrivilegeOrganizationStructureRepository(ConnectionString, CurrentLanguage);
                List<UserEmployeeOrganizationModel> userEmployeeCurrentlyList = null;

                // The before list is read ahead of the save; search.UserId.Value throws when
                // UserId is null, and the catch below turns that into result false.
                if (AppSettings.AuditingDataEnabled)
                {
                    userEmployeeCurrentlyList = userEmployeeRepository.GetUserEmployeeOrganizationByUserCode(search.UserId.Value);
                }


                // PrepareSearch must run before the save so the repository receives the filled-in
                // employee privileges, locations and employee code.
                PrepareSearch(search);
                userEmployeeRepository.SaveUserEmployeeOrganization(userEmployeeExcludeInOrgList, userEmployeesFromOutOrgList, search);
                var result = false;
                // Only a positive OperationResult counts as saved; otherwise result stays false
                // and nothing is logged.
                if (userEmployeeRepository.OperationResult > 0)
                {
                    if (AppSettings.AuditingDataEnabled)
                    {
                        var newEntitiy = userEmployeeRepository.GetUserEmployeeOrganizationByUserCode(search.UserId.Value);
                        LogSecurityEmployeeDataSave(newEntitiy, userEmployeeCurrentlyList);
                    }

                    result = true;
                    //if the logged user is the current user; then update the privileges in the current sessions
                    if (CurrentUser.UserCode == search.UserId)
                    {
                        // The refreshed employees and sections replace those in the session copy,
                        // the user's own employee code (0 when none) is added to
                        // UserEmployeesFullOption, and the user is stored back under
                        // Session["LoggedUser"] so later requests see the new rights.
                        SecurityRepository securityGroupRepository = new SecurityRepository(ConnectionString, CurrentLanguage);
                        LoggedUser user = CurrentUser;
                        Models.Common.EmployeePrivilage privilage = securityGroupRepository.GetUserSectionsEmployeePrivilage(user);
                        user.UserEmployees = privilage.UserEmployees;
                        user.UserSections = privilage.UserSections;
                        user.UserEmployeesFullOption = user.UserEmployeesFullOption;
                        user.UserEmployeesFullOption.Add(user.EmployeeCode.GetValueOrDefault());
                        Session["LoggedUser"] = user;
                    }
                }
                return Json(new { result });
            }
            catch (Exception ex)
            {
                // The error is logged and execution falls through to the final result false.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save User Employee Organizations Error");
            }
            return Json(new { result = false });
        }

        private void LogSecurityEmployeeDataSave(List<UserEmployeeOrganizationModel> newEntityLst, List<UserEmployeeOrganizationModel> oldEntityLst)
        {
            // Request data, user code and connection strings are copied on the request thread for
            // use inside the background thread.
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            var logs = new List<Models.Base.LoggingModel>();

            var scheduleThread = new System.Threading.Thread(t =>
            {


                // Both code lists are taken before either list is filtered, so the delete check
                // below compares against the full new list rather than only the added rows.
                var userEmployeeOrgCodes = oldEntityLst.Select(x => x.UserEmployeeOrgCode).ToList();
                var userEmployeeOrgNewCodes = newEntityLst.Select(x => x.UserEmployeeOrgCode).ToList();
                //when adding 
                newEntityLst = newEntityLst.Where(x => !userEmployeeOrgCodes.Contains(x.UserEmployeeOrgCode)).ToList();
                // Rows are compared only by UserEmployeeOrgCode: old codes {1, 2} and new {2, 3}
                // give an Add log for 3 and a Delete log for 1, while row 2, present in both, gets
                // no log.
                foreach (var d in newEntityLst)
                {
                    logs.Add(new Models.Base.LoggingModel
                    {
                        NewEntity = d,
                        Remarks = "Inserting User Employee Organizations",
                        RemarksAr = "إضافة صلاحيات هيكل إدارى  المستخدم للموظفين  ",
                        AuditType = Models.Base.AuditTypes.Add
                    });
                }

                //when Deleting 
                oldEntityLst = oldEntityLst.Where(x => !userEmployeeOrgNewCodes.Contains(x.UserEmployeeOrgCode)).ToList();

                foreach (var d in oldEntityLst)
                {
                    logs.Add(new Models.Base.LoggingModel
                    {
                        OldEntity = d,
                        Remarks = "Deleting User Employee Organizations",
                        RemarksAr = "حذف صلاحيات هيكل إدارى المستخدم للموظفين",
                        AuditType = Models.Base.AuditTypes.Delete
                    });
                }
                // All add and delete entries go out in one LogAsync call; when nothing changed the
                // list passed is empty.
                LogAsync(request, userCode, Models.Base.SystemMenus.SecurityOrganizationPrivilage, logs, connectionString, loggingConnectionString);
            });

            scheduleThread.IsBackground = true;
            scheduleThread.Start();

        }


        #region Methods

        /// <summary>
        /// Requires search.UserId to be set; the chosen user's record supplies the employee code (0
        /// when none) for loading that user's employee privileges, while the locations come from
        /// the logged-in user, not the chosen one.
        /// </summary>
        private void PrepareSearch(PrivilegeOrganizationSearch search)
        {
            SecurityUserRepository securityUserRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            var scrUser = securityUserRepository.GetById(search.UserId.Value);

            SecurityRepository securityGroupRepository = new SecurityRepository(ConnectionString, CurrentLanguage);
            var userEmployees = securityGroupRepository.GetUserEmployeePrivilage(scrUser.EmployeeCode.GetValueOrDefault());

            search.UserEmployees = userEmployees;
            search.UserLocations = CurrentUser.UserLocations.Select(x => x.LocationCode).ToList();
            search.EmployeeCode = scrUser.EmployeeCode.GetValueOrDefault();
        }
        #endregion
        #endregion 
    }
}
