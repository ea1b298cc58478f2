/*
 * Shows and saves the visible service-setting configuration parameters as key/value pairs. Index
 * filters the ServiceSetting category to parameters flagged visible. Save reads the current rows
 * for the posted keys, saves all values with the user code and client-side time, rereads the same
 * keys, and logs one update audit entry per key on a background thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using BLL.Base;
using BLL.Common;
using Models.Common;
using Models.Base;
using Models.Base.Resources;
using System.Threading;

namespace ERPWeb.Controllers
{
    public class SyncServiceConfigParameterController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization(SystemScreens.SyncServiceConfigParameter))
                return View(UnAuthorized);

            var work = new ConfigParameterRepository(ConnectionString, CurrentLanguage);

            // If GetByCategory returns null, the null-conditional leaves the model null instead of
            // throwing.
            var model = work.GetByCategory(TalentConfigCategory.ServiceSetting)?.Where(p => p.IsVisible).ToList();
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }


        [HttpPost]
        public ActionResult Save(Dictionary<string, string> model)
        {
            if (!CheckAuthorization(SystemScreens.SyncServiceConfigParameterSave))
                return View(UnAuthorized);

            using (var work = new ConfigParameterRepository(ConnectionString, CurrentLanguage))
            {
                bool isSuccess;
                string message;
                // The keys are read both before and after saving, so the old and new snapshots
                // cover the same parameters.
                var keysList = model.Keys.ToList();
                var oldEntityLst = work.GetByIdz(keysList);

                var userCode = CurrentUser.UserCode;
                // The stored save time is the client's local time derived from the current UTC
                // time.
                var date = GetClientDateTime(DateTime.UtcNow);
                work.Save(model, userCode, date);


                if (work.OperationResult > 0)
                {
                    isSuccess = true;
                    message = ValidationMessageRes.SaveSuccess;
                    var newEntityLst = work.GetByIdz(keysList);
                    // Unlike the report filter screen, auditing here does not check
                    // AuditingDataEnabled; every successful save is logged.
                    LogDataSave(newEntityLst, oldEntityLst);
                }
                else
                {
                    isSuccess = false;
                    message = ValidationMessageRes.SaveFailed;
                }
                return Json(new Tuple<bool, string>(isSuccess, message));
            }
        }

        private void LogDataSave(List<ConfigParameterModel> newEntityLst, List<ConfigParameterModel> oldEntityLst)
        {
            var request = HttpContext.Request;
            var currentUserCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var logs = new List<LoggingModel>();


            var thread = new Thread(t =>
            {
                foreach (var newEntity in newEntityLst)
                {
                    // Old and new rows are paired by ConfigKey. A key with no earlier row is
                    // logged with a null old entity.
                    var oldEntityDB = oldEntityLst.FirstOrDefault(p => p.ConfigKey == newEntity.ConfigKey);

                    logs.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntityDB,
                        Remarks = "Updating Work Settings For Client",
                        RemarksAr = " تعديل إعدادات العمل للعميل",

                        AuditType = AuditTypes.Update
                    });
                }
                LogAsync(request, currentUserCode, SystemMenus.SyncServiceConfigParameter, logs, connectionString, loggingConnectionString);
            });

            thread.IsBackground = true;
            thread.Start();
        }
    }
}
