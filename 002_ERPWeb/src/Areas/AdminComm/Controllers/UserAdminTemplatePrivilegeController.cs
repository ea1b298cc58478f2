/*
 * Manages which transaction and reply templates a user, or a whole security group, may use, and
 * serves template lists filtered by type. A non-null userId sends both the read and the save down
 * the single-user path; otherwise the groupId path is used, with a different repository method and
 * audit model. With auditing on, the old template privileges are read before the save. The new
 * ones are read on the request thread, and a background thread then writes one Delete and one
 * Insert record.
 */
using BLL.AdminComm;
using BLL.Base;
using BLL.Common;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.AdminComm;
using Models.Common;
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using Models.Base.Resources;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    /// <summary>
    /// Reads and saves are all guarded by the single UserTemplatePrivilegeMenu privilege.
    /// </summary>
    public class UserAdminTemplatePrivilegeController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.UserTemplatePrivilegeMenu))
            {
                return View(UnAuthorized);
            }

            SecurityGroupRepository repo = new SecurityGroupRepository(ConnectionString, CurrentLanguage);
            ViewBag.Groups = repo.GetAll();

            return View();
        }

        #region Transaction Content

        /// <summary>
        /// A failed check returns an empty grid result, so the page still gets well-formed data.
        /// </summary>
        public ActionResult SecurityUserTransactionContent_Read([DataSourceRequest] DataSourceRequest request, int groupId, int? userId)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.UserTemplatePrivilegeMenu))
            {
                return Json(new List<SecurityUserTemplateModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            SecurityUserTemplateRepository repo = new SecurityUserTemplateRepository(ConnectionString, CurrentLanguage);
            List<SecurityUserTemplateModel> Items = repo.GetUserTransactionContent(groupId, userId);

            return Json(Items.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult SecurityUserTransactionReplyContent_Read([DataSourceRequest] DataSourceRequest request, int groupId, int? userId)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.UserTemplatePrivilegeMenu))
            {
                return Json(new List<SecurityUserTemplateModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }
            SecurityUserTemplateRepository repo = new SecurityUserTemplateRepository(ConnectionString, CurrentLanguage);
            List<SecurityUserTemplateModel> Items = repo.GetUserReplayContent(groupId, userId);

            return Json(Items.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Sync

        /// <summary>
        /// The null test on userId is repeated for the snapshot, the save and the log, so all three
        /// always follow the same user or group path. A user save never touches the group data, and
        /// the reverse holds too.
        /// </summary>
        [HttpPost]
        public ActionResult SaveUserAdminTemplatePrivilege(int groupId, int? userId, List<SecurityUserTemplateModel> userEmailTemplateLst)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.UserTemplatePrivilegeMenu))
            {
                return Json(new { Success = false });
            }

            try
            {
                SecurityUserTemplateModel oldUserEmailTemplate = null;
                SecurityGroupTemplateModel oldGroupEmailTemplate = null;

                SecurityUserTemplateRepository repo = new SecurityUserTemplateRepository(ConnectionString, CurrentLanguage);
                if (AppSettings.AuditingDataEnabled)
                {
                    if (userId != null)
                        oldUserEmailTemplate = repo.GetUserEmailTemplateForLog(Convert.ToInt32(userId));
                    else
                        oldGroupEmailTemplate = repo.GetGroupEmailTemplateForLog(groupId);
                }

                if (userId != null)
                    repo.SaveUserAdminTemplatePrivilege(Convert.ToInt32(userId), userEmailTemplateLst);
                else
                    repo.SavGroupAdminTemplatePrivilege(groupId, userEmailTemplateLst);

                // Success needs a positive OperationResult, and only then is anything logged.
                bool Success = (repo.OperationResult > 0);
                if (Success && AppSettings.AuditingDataEnabled)
                {
                    if (userId != null)
                        LogDataSave(Convert.ToInt32(userId), oldUserEmailTemplate);
                    else
                        LogDataGroupSave(groupId, oldGroupEmailTemplate);
                }

                return Json(new { Success = Success });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database,
                            "Save User Email Template Privilege Error");
            }
            return Json(new { Success = false });
        }

        /// <summary>
        /// Unlike the per-user controller, the new state is read here on the request thread before
        /// the thread starts; only building and writing the log entries happen in the background.
        /// </summary>
        private void LogDataGroupSave(int groupId, SecurityGroupTemplateModel oldGroupEmailTemplate)
        {
            var request = HttpContext.Request;
            int user = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            SecurityUserTemplateRepository repo = new SecurityUserTemplateRepository(ConnectionString, CurrentLanguage);
            SecurityGroupTemplateModel newGroupTypeLevels = repo.GetGroupEmailTemplateForLog(groupId);
            var thread = new System.Threading.Thread((t) =>
            {
                string remarks = "Updating Groups Privileges for Templates";
                string remarksAr = "تعديل صلاحيات مجموعه المستخدمين للنماذج";
                List<LoggingModel> _logs = new List<LoggingModel>();
                _logs.Add(new LoggingModel { OldEntity = oldGroupEmailTemplate, Remarks = remarks, RemarksAr = remarksAr, AuditType = AuditTypes.Delete });
                _logs.Add(new LoggingModel { NewEntity = newGroupTypeLevels, Remarks = remarks, RemarksAr = remarksAr, AuditType = AuditTypes.Insert });

                LogAsync(request, user, SystemMenus.UserEmailTemplatePrivilege, _logs, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Mirrors LogDataGroupSave for a single user: the before and after snapshots are whole
        /// template models, logged as one Delete and one Insert.
        /// </summary>
        private void LogDataSave(int userId, SecurityUserTemplateModel oldUserEmailTemplate)
        {
            var request = HttpContext.Request;
            int user = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            SecurityUserTemplateRepository repo = new SecurityUserTemplateRepository(ConnectionString, CurrentLanguage);
            SecurityUserTemplateModel newUserTypeLevels = repo.GetUserEmailTemplateForLog(userId);
            var thread = new System.Threading.Thread((t) =>
            {
                string remarks = "Updating Users Privileges for Templates";
                string remarksAr = "تعديل صلاحيات المستخدمين للنماذج";
                List<LoggingModel> _logs = new List<LoggingModel>();
                _logs.Add(new LoggingModel { OldEntity = oldUserEmailTemplate, Remarks = remarks, RemarksAr = remarksAr, AuditType = AuditTypes.Delete });
                _logs.Add(new LoggingModel { NewEntity = newUserTypeLevels, Remarks = remarks, RemarksAr = remarksAr, AuditType = AuditTypes.Insert });

                LogAsync(request, user, SystemMenus.UserEmailTemplatePrivilege, _logs, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// The list depends on the calling user's privileges. The cache is kept only in the
        /// browser, for 60 seconds, so one user's list is never served from a shared server cache
        /// to another user.
        /// </summary>
        [OutputCache(Duration = 60, Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetEmailTemplateByTypeAndUserPrivilege(int? emailTemplateTypeCode)
        {
            SecurityUserTemplateRepository repo = new SecurityUserTemplateRepository(ConnectionString, CurrentLanguage);
            List<TransactionTemplateModel> items = repo.GetEmailTemplateByTypeAndUserPrivilege(emailTemplateTypeCode, CurrentUser.UserCode);
            return Json(items, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// This list ignores user privileges and returns every template of the given type. The
        /// output cache here keeps the default location, which the privilege-filtered action above
        /// does not.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetAllTransactionTemplateByType(int? emailTemplateTypeCode)
        {
            SecurityUserTemplateRepository repo = new SecurityUserTemplateRepository(ConnectionString, CurrentLanguage);
            List<TransactionTemplateModel> items = repo.GetAllTransactionTemplateByType(emailTemplateTypeCode);
            return Json(items, JsonRequestBehavior.AllowGet);
        }

        #endregion
    }
}
