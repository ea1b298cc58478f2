/*
 * Shows and saves system configuration parameters, only for users who have the matching permission
 * and are also flagged IsSST. Index lists just the visible parameters of the System category. Save
 * writes the posted key/value pairs. When data auditing is enabled, it reads the affected rows
 * before and after the write, and a background thread logs each change as an old/new pair.
 */
using BLL.Base;
using BLL.Common;
using ERPWeb.Helper;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    public class SystemSecurityConfigController : BaseController
    {
        #region Actions
        #region Index
        [Audit]
        public ActionResult Index()
        {
            // Both the permission and CurrentUser.IsSST are required; failing either one returns
            // the UnAuthorized view.
            if (!CheckAuthorization((int)Enums.Permissions.SystemSecurityConfig_View) || !CurrentUser.IsSST)
            {
                return View(UnAuthorized);
            }
            ConfigParameterRepository configParameterRepository = new ConfigParameterRepository(ConnectionString, CurrentLanguage);
            List<ConfigParameterModel> lst = configParameterRepository.GetByCategory((int)Enums.ConfigParameterCategory.System);
            // The null-conditional leaves a null repository result as null instead of throwing.
            lst = lst?.Where(p => p.IsVisible).ToList();

            if (Request.IsAjaxRequest())
                return PartialView(lst);

            return View(lst);
        }
        #endregion

        #region Save
        [HttpPost]
        public ActionResult Save(Dictionary<string, string> model)
        {
            if (!CheckAuthorization((int)Enums.Permissions.SystemSecurityConfig_Edit) || !CurrentUser.IsSST)
            {
                return View(UnAuthorized);

            }
            using (ConfigParameterRepository configParameterRepository = new ConfigParameterRepository(ConnectionString, CurrentLanguage))
            {
                // The posted dictionary's keys are config keys; they select the rows to snapshot
                // before and after the save.
                var ids = model.Keys.ToList();
                #region Activity Logging
                List<ConfigParameterModel> oldEntityLst = null;
                // The old values must be read before Save runs; read afterwards, they would
                // already hold the new values.
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntityLst = configParameterRepository.GetByIdz(ids);
                }
                #endregion
                var userCode = CurrentUser.UserCode;
                var freshDate = GetClientDateTime(DateTime.UtcNow);
                configParameterRepository.Save(model, userCode, freshDate);
                // Success depends only on OperationResult being positive after the save; a failure
                // returns the failure message with no logging.
                if (configParameterRepository.OperationResult > 0)
                {
                    var result = true;
                    var resMessage = ValidationMessageRes.SaveSuccess;
                    #region Activity Logging
                    if (AppSettings.AuditingDataEnabled)
                    {
                        var newEntityLst = configParameterRepository.GetByIdz(ids);
                        LogDataSave(newEntityLst, oldEntityLst);
                    }
                    #endregion
                    return Json(new { success = result, message = resMessage });
                }
                else
                {
                    var result = false;
                    var resMessage = ValidationMessageRes.SaveFailed;
                    return Json(new { success = result, message = resMessage });

                }
            }
        }
        #region Activity Logging
        /// <summary>
        /// The request, the user code and both connection strings are copied into locals, and the
        /// thread uses these instead of controller members. Each new entity is paired with the old
        /// entity that has the same ConfigKey, or with null when none matches, and logged as an
        /// Update.
        /// </summary>
        private void LogDataSave(List<ConfigParameterModel> newEntityLst, List<ConfigParameterModel> oldEntityLst)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var ConnectionString = this.ConnectionString;
            var LoggingConnectionString = this.LoggingConnectionString;

            var logs = new List<LoggingModel>();
            var logThread = new Thread((t) =>
            {
                foreach (var newEntity in newEntityLst)
                {
                    var oldEntity = oldEntityLst.FirstOrDefault(p => p.ConfigKey == newEntity.ConfigKey);
                    logs.Add(new LoggingModel()
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = $"Updating Work Settings",
                        RemarksAr = $"تعديل إعدادات العمل",
                        AuditType = AuditTypes.Update
                    });
                }

                LogAsync(request, userCode, SystemMenus.SystemSecurityConfig, logs, ConnectionString, LoggingConnectionString);

            });
            // As a background thread it does not keep the process alive, and the action returns
            // without waiting for the logging to finish.
            logThread.IsBackground = true;
            logThread.Start();
        }
        #endregion

        #endregion
        #endregion
    }
}
