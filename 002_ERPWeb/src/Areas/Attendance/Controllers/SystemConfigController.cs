/*
 * Shows and saves the visible work-setting configuration parameters, restricted to users who pass
 * a privilege check and carry the IsSST flag. Save writes the posted key/value pairs through the
 * config repository. When data auditing is enabled, it reads the same keys before and after the
 * write and hands both snapshots to a background thread. That thread pairs them by key into update
 * log entries.
 */
using BLL.Common;
using Models.Common;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web.Mvc;
using ERPWeb.Controllers;

namespace ERPWeb.Areas.Attendance.Controllers
{
    using Models = global::Models;
    public class SystemConfigController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            // Both the privilege check and the IsSST flag must pass. Either one failing
            // returns the unauthorized view.
            if (!CheckAuthorization(1264) || !CurrentUser.IsSST) return View(UnAuthorized);
            // Only parameters of category 12 are loaded. Hidden ones are filtered out, and a null
            // repository result passes null to the view.
            var srv = new ConfigParameterRepository(ConnectionString, CurrentLanguage);
            var configPrms = srv.GetByCategory(12);
            var workSettings = configPrms?.Where(p => p.IsVisible).ToList();

            return Request.IsAjaxRequest() ? PartialView(workSettings) : View(workSettings);
        }

        [HttpPost]
        public ActionResult Save(Dictionary<string, string> model)
        {
            // Saving checks privilege 1130, which is a different ID from the one Index checks.
            if (!CheckAuthorization(1130) || !CurrentUser.IsSST) return View(UnAuthorized);
            using (var srv = new ConfigParameterRepository(ConnectionString, CurrentLanguage))
            {
                // The posted dictionary keys are config keys, and the same list is used for both
                // audit reads.
                var configParamsKeys = model.Keys.ToList();
                List<ConfigParameterModel> oldModel = new List<ConfigParameterModel>();
                if (AppSettings.AuditingDataEnabled)
                {
                    // The old values must be read before Save runs, or the audit log would have
                    // nothing to compare against.
                    oldModel = srv.GetByIdz(configParamsKeys);
                }
                var userCode = CurrentUser.UserCode;
                var entryDateTime = GetClientDateTime(System.DateTime.UtcNow);
                srv.Save(model, userCode, entryDateTime);

                bool status = false;
                string message;
                // Only a positive OperationResult counts as success, and only then are the new
                // values re-read and logged.
                if (srv.OperationResult > 0)
                {
                    status = true;
                    message = Models.Base.Resources.ValidationMessageRes.SaveSuccess;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        var newModel = srv.GetByIdz(configParamsKeys);
                        LogDataSave(newModel, oldModel);
                    }
                }
                else
                {
                    status = false;
                    message = Models.Base.Resources.ValidationMessageRes.SaveFailed;
                }
                return Json(new { status, message });
            }
        }

        /// <summary>
        /// Request, user and connection strings are copied into locals before the thread starts, so
        /// the thread works from those values and not from controller properties.
        /// </summary>
        private void LogDataSave(List<ConfigParameterModel> newEntityLst, List<ConfigParameterModel> oldEntityLst)
        {
            var httpRequestBase = HttpContext.Request;
            var logs = new List<Models.Base.LoggingModel>();
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new Thread(t =>
            {
                foreach (var newEntity in newEntityLst)
                {
                    // Entries are matched by ConfigKey. A key with no earlier value gets a null
                    // OldEntity.
                    var oldEntity = oldEntityLst.FirstOrDefault(p => p.ConfigKey == newEntity.ConfigKey);
                    logs.Add(new Models.Base.LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = "Updating Work Settings",
                        RemarksAr = "تعديل إعدادات العمل",
                        AuditType = Models.Base.AuditTypes.Update
                    });
                }
                LogAsync(httpRequestBase, userCode, Models.Base.SystemMenus.SYST_FW_Administration_Po, logs, connectionString, loggingConnectionString);
            })
            {
                // As a background thread it does not keep the process alive, and the JSON response
                // is returned without waiting for logging.
                IsBackground = true
            };
            thread.Start();
        }

    }
}
