/*
 * Shows and updates per-user archive storage capacity. The read action works out which sections
 * the caller may view, loads the employees of those sections and adds each user's current file
 * size before Kendo paging is applied. Save writes the new capacities through
 * IUsersArchiveStorageService. When auditing is enabled, it logs each user's old and new
 * MaxStorageSize on a background thread, using snapshots taken before and after the save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web.Mvc;
using BLL.Archive.Services;
using BLL.Base;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Archive;
using Models.Base;
using Models.Base.Resources;

namespace ERPWeb.Areas.Archive.Controllers
{
    /// <summary>
    /// User Archive Storage Controller
    /// </summary>
    public class UsersArchiveStorageController : BaseController
    {
        /// <summary>
        /// Service used to read employees and file sizes, save capacities and fetch audit
        /// snapshots; its OperationResult reports the last save.
        /// </summary>
        private readonly IUsersArchiveStorageService _usersArchiveStorageService;
        public UsersArchiveStorageController(IUsersArchiveStorageService usersArchiveStorageService)
        {
            _usersArchiveStorageService = usersArchiveStorageService;
        }

        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)ArchivePrivileges.UpdateUserArchiveStorageCapacity))
            {
                return View(UnAuthorized);
            }
            return View();
        }

        public ActionResult UsersArchiveStorage_Read([DataSourceRequest] DataSourceRequest request, string sectionCode)
        {
            if (!CheckAuthorization((int)ArchivePrivileges.UpdateUserArchiveStorageCapacity))
            {
                return View(UnAuthorized);
            }
            // A requested section must be one of the caller's UserSections. If that list is null,
            // any explicit section is rejected.
            if (!string.IsNullOrWhiteSpace(sectionCode) && (CurrentUser.UserSections == null || !CurrentUser.UserSections.Contains(sectionCode)))
            {
                return View(UnAuthorized);
            }
            // With no section given, all the caller's sections are used. For UserSections
            // ["A","B"], sectionCode "A" gives ["A"], and an empty sectionCode gives ["A","B"].
            var sections = !string.IsNullOrWhiteSpace(sectionCode) ? new List<string>() { sectionCode } : CurrentUser.UserSections;
            var result = _usersArchiveStorageService.GetEmployeesBySection(sections,CurrentLanguage);
            // File sizes are fetched with one service call per user after loading, so a section
            // with 50 users makes 50 extra calls.
            foreach (var user in result)
            {
                var userCode = user.UserCode;
                var size = _usersArchiveStorageService.GetFileSizeForEachUser(userCode);
                user.FileSize = size;
            }
            // ToDataSourceResult pages, sorts and filters the already loaded list in memory.
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }


        [HttpPost]
        [JsonFilter(JsonDataType = typeof(List<UserArchiveStorageModel>), Param = "users")]
        public ActionResult Save(List<UserArchiveStorageModel> users)
        {
            if (!CheckAuthorization((int)ArchivePrivileges.EditUserArchiveStorageCapacity))
            {
                return View(UnAuthorized);
            }
            try
            {
                var saveSucceeded = false;
                var msg = "";
                List<UserArchiveStorageModel> oldEntityLst = null;
                // These user codes select which records are snapshotted before and after the save.
                // The old snapshot is read only when auditing is enabled.
                var lstUsers = users.Select(s => s.UserCode).ToList();
                var logEnabled = AppSettings.AuditingDataEnabled;
                if (logEnabled)
                {
                    oldEntityLst = _usersArchiveStorageService.GetUsersArchiveStorageForLog(lstUsers);
                }

                _usersArchiveStorageService.Save(users);
                if (_usersArchiveStorageService.OperationResult > 0)
                {
                    saveSucceeded = true;
                    msg = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    saveSucceeded = false;
                    msg = ValidationMessageRes.SaveFailed;
                }

                // Logging needs both a successful save and auditing turned on, which also ensures
                // oldEntityLst was loaded.
                if (saveSucceeded && logEnabled)
                {
                    LogDataSave(lstUsers, oldEntityLst);
                }

                return Json(new { success = saveSucceeded, msg = msg });
            }

            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }



        private void LogDataSave(List<int> lstUsers, List<UserArchiveStorageModel> oldEntityLst)
        {
            var currentRequest = HttpContext.Request;
            var currentUserCode = CurrentUser.UserCode;
            var currentConnection = ConnectionString;
            var currentLoggingConnection = LoggingConnectionString;

            // The new values are read on the request thread right after the save, before the
            // worker thread starts.
            var newEntityLst = _usersArchiveStorageService.GetUsersArchiveStorageForLog(lstUsers);
            var thread = new Thread(t =>
            {
                const string auditTitle = "Updating Users Archive Storage Capacity";
                const string auditArTitle = "تعديل سعة التخزين لأرشيف المستخدمين";
                var logs = new List<LoggingModel>();
                foreach (var secUserCode in lstUsers)
                {
                    // Single needs exactly one snapshot per user code in each list; a missing or
                    // duplicated code throws inside the worker thread.
                    var oldEntity = oldEntityLst.Single(p => p.UserCode == secUserCode);
                    var newEntity = newEntityLst.Single(p => p.UserCode == secUserCode);
                    // Only UserCode and MaxStorageSize are copied into the log entities, so the
                    // audit records just the capacity change.
                    logs.Add(new LoggingModel
                    {
                        OldEntity = new UserArchiveStorageModel
                        {
                            UserCode = secUserCode,
                            MaxStorageSize = oldEntity.MaxStorageSize
                        },

                        NewEntity = new UserArchiveStorageModel
                        {
                            UserCode = secUserCode,
                            MaxStorageSize = newEntity.MaxStorageSize
                        },
                        Remarks = auditTitle,
                        RemarksAr = auditArTitle,
                        AuditType = AuditTypes.Modified
                    });
                }

                LogAsync(currentRequest,
                    currentUserCode,
                    SystemMenus.UserArchiveStorageCapacity,
                    logs,
                    currentConnection,
                    currentLoggingConnection);
            });
            // Runs as a background thread, so the response does not wait for the log write.
            thread.IsBackground = true;
            thread.Start();
        }


    }
}
