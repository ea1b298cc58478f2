/*
 * Edits the per-user privilege settings for levels, transaction types and export authorities,
 * either for one user or for every user of a security group. The three Read actions feed separate
 * Kendo grids; the save action takes all three edited lists at once and applies them to every user
 * that GetUsers resolves. With auditing on, the current rows for those users are read before the
 * save and again on a background thread after it. The change is then logged as the old rows
 * deleted and the new rows inserted.
 */
using BLL.AdminComm;
using BLL.Base;
using BLL.Common;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using ERPWeb.Controllers;
using Models.AdminComm;
using Models.Base;
using Models.Base.Resources;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    /// <summary>
    /// All actions, reads included, are guarded by the same menu privilege.
    /// </summary>
    public class UserAdminCommPrivilegeController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.UserAdminCommPrivilegeMenu))
            {
                return View(UnAuthorized);
            }

            // The security groups are put in ViewBag so the page can offer a group choice before
            // any grid loads.
            BLL.Common.SecurityGroupRepository repo = new SecurityGroupRepository(ConnectionString, CurrentLanguage);
            ViewBag.Groups = repo.GetAll();

            return View();
        }

        #region Data User

        /// <summary>
        /// When the check fails, an empty list is returned in Kendo's result shape instead of a
        /// view, so the grid renders empty rather than failing to parse the reply. A null userId is
        /// passed through to the repository.
        /// </summary>
        public ActionResult SecurityUserLevel_Read([DataSourceRequest] DataSourceRequest request, int groupId, int? userId)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.UserAdminCommPrivilegeMenu))
            {
                return Json(new List<SecurityUserLevelModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            UserAdminCommPrivilegeRepository repo = new UserAdminCommPrivilegeRepository(ConnectionString, CurrentLanguage);
            List<SecurityUserLevelModel> Items = repo.GetUserTypeLevel(groupId, userId);

            return Json(Items.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult SecurityUserTransType_Read([DataSourceRequest] DataSourceRequest request, int groupId, int? userId)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.UserAdminCommPrivilegeMenu))
            {
                return Json(new List<SecurityUserTransTypeModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            UserAdminCommPrivilegeRepository repo = new UserAdminCommPrivilegeRepository(ConnectionString, CurrentLanguage);
            List<SecurityUserTransTypeModel> Items = repo.GetUserTransType(groupId, userId);

            return Json(Items.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Export Data

        /// <summary>
        /// Unlike the other two reads, this one also passes the current user's LocationCode, so the
        /// export rows depend on the admin's own location.
        /// </summary>
        public ActionResult SecurityUserExportAuthority_Read([DataSourceRequest] DataSourceRequest request, int groupId, int? userId)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.UserAdminCommPrivilegeMenu))
            {
                return Json(new List<SecurityUserExportAuthorityModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            UserAdminCommPrivilegeRepository repo = new UserAdminCommPrivilegeRepository(ConnectionString, CurrentLanguage);
            List<SecurityUserExportAuthorityModel> Items = repo.GetUserExportAuthority(groupId, userId, CurrentUser.LocationCode);

            return Json(Items.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Sync

        /// <summary>
        /// Order matters: users are resolved first, then old rows are read for exactly those users,
        /// then one repository call saves all three lists for every user, then success is judged
        /// only by a positive OperationResult.
        /// </summary>
        [HttpPost]
        public ActionResult SaveUserAdminCommPrivilege(int groupId, int? userId, List<SecurityUserLevelModel> userLevelList,
            List<SecurityUserTransTypeModel> userTransTypeLst, List<SecurityUserExportAuthorityModel> userExportAuthorityLst)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.UserAdminCommPrivilegeMenu))
            {
                return Json(new { Success = false });
            }
            try
            {
                List<int> usersList = GetUsers(groupId, userId);
                List<SecurityUserLevelModel> oldSecurityUserTypeLevels = null;
                List<SecurityUserTransTypeModel> oldSecurityUserTransTypes = null;
                List<SecurityUserExportAuthorityModel> oldSecurityUserExportAuthorities = null;

                UserAdminCommPrivilegeRepository repo = new UserAdminCommPrivilegeRepository(ConnectionString, CurrentLanguage);
                // The old lists stay null when auditing is off; LogDataSave is only reached when
                // auditing is on, so the loops there always get non-null lists.
                if (AppSettings.AuditingDataEnabled)
                {
                    oldSecurityUserTypeLevels = repo.GetUserTypeLevelsForLog(usersList);
                    oldSecurityUserTransTypes = repo.GetUserTransTypesForLog(usersList);
                    oldSecurityUserExportAuthorities = repo.GetUserExportAuthoritiesForLog(usersList, CurrentUser.LocationCode);
                }

                repo.SaveUserAdminCommPrivilege(usersList, userLevelList, userTransTypeLst, userExportAuthorityLst, CurrentUser.LocationCode);

                bool Success = (repo.OperationResult > 0);
                if (Success && AppSettings.AuditingDataEnabled)
                {
                    LogDataSave(usersList, oldSecurityUserTypeLevels, oldSecurityUserTransTypes, oldSecurityUserExportAuthorities);
                }

                return Json(new { Success = Success });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database,
                            "Save User Privilege Error");
            }
            return Json(new { Success = false });
        }

        /// <summary>
        /// Changes are not compared row by row. Every old row becomes a Delete entry and every new
        /// row an Insert entry. For example, a user with 3 levels before and 2 after produces 5
        /// level entries, plus the entries for transaction types and export authorities.
        /// </summary>
        private void LogDataSave(List<int> lstUsers,
                                 List<SecurityUserLevelModel> oldUserTypeLevels,
                                 List<SecurityUserTransTypeModel> oldSecurityUserTransTypes,
                                 List<SecurityUserExportAuthorityModel> oldSecurityUserExportAuthorities)

        {
            var request = HttpContext.Request;
            int user = CurrentUser.UserCode;
            // LocationCode is copied here because the export-authority re-read inside the thread
            // must use the same location as the save.
            int? LocationCode = CurrentUser.LocationCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var thread = new System.Threading.Thread((t) =>
            {
                UserAdminCommPrivilegeRepository repo = new UserAdminCommPrivilegeRepository(connectionString, CurrentLanguage);
                List<SecurityUserLevelModel> newUserTypeLevels = repo.GetUserTypeLevelsForLog(lstUsers);
                List<SecurityUserTransTypeModel> newSecurityUserTransTypes = repo.GetUserTransTypesForLog(lstUsers);
                List<SecurityUserExportAuthorityModel> newSecurityUserExportAuthorities = repo.GetUserExportAuthoritiesForLog(lstUsers, LocationCode);

                string remarks = "Updating Users Privileges for Transactions";
                string remarksAr = "تعديل صلاحيات المستخدمين للمعاملات";
                List<LoggingModel> _logs = new List<LoggingModel>();
                foreach (SecurityUserLevelModel entityOld in oldUserTypeLevels)
                {
                    _logs.Add(new LoggingModel { OldEntity = entityOld, Remarks = remarks, RemarksAr = remarksAr, AuditType = AuditTypes.Delete });
                }
                foreach (SecurityUserLevelModel entityNew in newUserTypeLevels)
                {
                    _logs.Add(new LoggingModel { NewEntity = entityNew, Remarks = remarks, RemarksAr = remarksAr, AuditType = AuditTypes.Insert });
                }
                foreach (SecurityUserTransTypeModel entityOld in oldSecurityUserTransTypes)
                {
                    _logs.Add(new LoggingModel { OldEntity = entityOld, Remarks = remarks, RemarksAr = remarksAr, AuditType = AuditTypes.Delete });
                }
                foreach (SecurityUserTransTypeModel entityNew in newSecurityUserTransTypes)
                {
                    _logs.Add(new LoggingModel { NewEntity = entityNew, Remarks = remarks, RemarksAr = remarksAr, AuditType = AuditTypes.Insert });
                }
                foreach (SecurityUserExportAuthorityModel entityOld in oldSecurityUserExportAuthorities)
                {
                    _logs.Add(new LoggingModel { OldEntity = entityOld, Remarks = remarks, RemarksAr = remarksAr, AuditType = AuditTypes.Delete });
                }
                foreach (SecurityUserExportAuthorityModel entityNew in newSecurityUserExportAuthorities)
                {
                    _logs.Add(new LoggingModel { NewEntity = entityNew, Remarks = remarks, RemarksAr = remarksAr, AuditType = AuditTypes.Insert });
                }

                LogAsync(request, user, SystemMenus.UserAdminCommPrivilege, _logs, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// A given userId produces a one-element list, and the group is then ignored. With no
        /// userId, every user of the group at the current user's location is returned, so one save
        /// can change many users at once.
        /// </summary>
        private List<int> GetUsers(int groupCode, int? userId)
        {
            List<int> usersList = new List<int>();
            if (userId != null)
            {
                usersList.Add(userId.Value);
            }
            else
            {
                SecurityUserRepository usersRep = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                usersList = usersRep.GetUsersByGroup(CurrentUser.LocationCode, groupCode);
            }
            return usersList;
        }


        #endregion
    }
}
