/*
 * Lets authorized users view and edit archive system configuration parameters through
 * ConfigParameterRepository. Index lists the visible parameters of category 9. Save writes a
 * key-to-value dictionary, then hands the values read before and after the save to an audit log
 * written on a background thread. Both actions need the matching ArchivePrivileges value and an
 * IsSST user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web.Mvc;
using BLL.Common;
using ERPWeb.Controllers;
using Models.Base;

namespace ERPWeb.Areas.Archive.Controllers
{
    using Models = global::Models;
    public class ArcSystemConfigController : BaseController
    {

        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)ArchivePrivileges.ArchiveSystemConfig) || !CurrentUser.IsSST)
            {
                return View(UnAuthorized);
            }

            var bll = new ConfigParameterRepository(ConnectionString, CurrentLanguage);
            // Only parameters marked IsVisible are shown; if the repository returns null, the view
            // receives null.
            var consts = bll.GetByCategory(9)?.Where(p => p.IsVisible).ToList();

            return Request.IsAjaxRequest() ? PartialView(consts) : View(consts);
        }

        [HttpPost]
        public ActionResult Save(Dictionary<string, string> model)
        {
            if (!CheckAuthorization((int)ArchivePrivileges.EditArchiveSystemConfig) || !CurrentUser.IsSST)
            {
                return View(UnAuthorized);
            }

            using (var bll = new ConfigParameterRepository(ConnectionString, CurrentLanguage))
            {
                bool saveSucceeded;
                string msg;
                // The posted dictionary's keys are the parameter ids. The old entities are read
                // with the same ids before saving so the audit can show the prior values.
                var idzList = model.Keys.ToList();
                var oldEntityList = bll.GetByIdz(idzList);
                var currentUserCode = CurrentUser.UserCode;
                var currentTime = GetClientDateTime(DateTime.UtcNow);
                bll.Save(model, currentUserCode, currentTime);

                // OperationResult above zero counts as success; the same ids are then read again
                // to capture the saved values.
                if (bll.OperationResult > 0)
                {
                    saveSucceeded = true;
                    msg = Models.Base.Resources.ValidationMessageRes.SaveSuccess;
                    var updated = bll.GetByIdz(idzList);

                    LogDataSave(updated, oldEntityList);
                }
                else
                {
                    saveSucceeded = false;
                    msg = Models.Base.Resources.ValidationMessageRes.SaveFailed;
                }
                return Json(new { success = saveSucceeded, msg = msg });
            }
        }


        /// <summary>
        /// Builds one Modified audit entry per updated parameter and pairs it with its old version
        /// by ConfigKey. A parameter with no old match gets a null OldEntity.
        /// </summary>
        private void LogDataSave(List<Models.Common.ConfigParameterModel> newEntityLst,
            List<Models.Common.ConfigParameterModel> oldEntityLst)
        {
            // The request, user code and connection strings are read here on the request thread,
            // so the worker thread only uses these captured values.
            var currentRequest = HttpContext.Request;
            var currentUserCode = CurrentUser.UserCode;
            var currentConnection = ConnectionString;
            var currentLoggingConnection = LoggingConnectionString;

            var logs = new List<Models.Base.LoggingModel>();
            var thread = new Thread(t =>
            {
                foreach (var newEntity in newEntityLst)
                {
                    var oldEntity = oldEntityLst.FirstOrDefault(p => p.ConfigKey == newEntity.ConfigKey);
                    logs.Add(new Models.Base.LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = "Updating Work Settings",
                        RemarksAr = "تعديل إعدادات العمل",
                        AuditType = Models.Base.AuditTypes.Modified
                    });
                }

                LogAsync(currentRequest,
                    currentUserCode,
                    Models.Base.SystemMenus.ArchiveSystemConfig,
                    logs,
                    currentConnection,
                    currentLoggingConnection);
            });
            // As a background thread it does not keep the process alive, and the response is
            // returned without waiting for the log to be written.
            thread.IsBackground = true;
            thread.Start();
        }

    }
}
