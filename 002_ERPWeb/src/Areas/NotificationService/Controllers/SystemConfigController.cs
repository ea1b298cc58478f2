/*
 * Shows and saves system configuration parameters. Both actions require a page permission and
 * CurrentUser.IsSST. Index lists the visible parameters of the SystemConfig category. Save writes
 * a key-to-value dictionary with the user code and a client-time date. When data auditing is
 * enabled, Save reads the rows before and after the write, and LogDataSave sends the pairs to the
 * audit log on a background thread.
 */
using ERPWeb.Controllers;
using BLL.Common;
using Models.Base;
using Models.Common;
using Models.Base.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Threading;

namespace ERPWeb.Areas.NotificationService.Controllers
{
    public class SystemConfigController : BaseController
    {

        [Audit]
        public ActionResult Index()
        {
            // Requires both the view permission and a DALTATO user; either failing shows the
            // unauthorized view.
            if (!CheckAuthorization(Enums.SystemPages.SystemConfigView) || !CurrentUser.IsSST)
            {
                // The unauthorized view is returned before any repository is created.
                return View(UnAuthorized);
            }

            ConfigParameterRepository repository = new ConfigParameterRepository(base.ConnectionString, base.CurrentLanguage);
            // The null-conditional covers the whole chain. If GetByCategory returns null, model is
            // null and the view receives null instead of an empty list.
            var model = repository.GetByCategory((int)Enums.ConfigParameterCategory.SystemConfig)
                ?.Where(p => p.IsVisible)
                .ToList();
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        [HttpPost]
        public ActionResult Save(Dictionary<string, string> model)
        {
            // Save checks the edit permission, not the view permission. A refused caller gets a
            // view instead of the JSON result.
            if (!CheckAuthorization(Enums.SystemPages.SystemConfigEdit) || !CurrentUser.IsSST)
            {
                return View(UnAuthorized);
            }

            using (ConfigParameterRepository repository = new ConfigParameterRepository(base.ConnectionString, base.CurrentLanguage))
            {
                bool successfulOperation;
                string operationMessage;

                // The key list is taken once, so the before and after reads query the same set of
                // parameters.
                var keys = model.Keys.ToList();
                List<ConfigParameterModel> oldEntityLst = new List<ConfigParameterModel>();
                if (AppSettings.AuditingDataEnabled)
                {
                    // Old values must be read before Save overwrites them. With auditing off, the
                    // list stays empty.
                    oldEntityLst = repository.GetByIdz(keys);
                }

                var userCode = this.CurrentUser.UserCode;
                // The stored date is the current UTC time converted by GetClientDateTime, not
                // server time.
                var transactionDate = GetClientDateTime(DateTime.UtcNow);
                repository.Save(model, userCode, transactionDate);

                if (repository.OperationResult > 0)
                {
                    successfulOperation = true;
                    operationMessage = ValidationMessageRes.SaveSuccess;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        // New values are read back only after a successful save, so failed saves
                        // are never logged.
                        var newEntityLst = repository.GetByIdz(keys);
                        LogDataSave(newEntityLst, oldEntityLst);
                    }
                }
                else
                {
                    successfulOperation = false;
                    operationMessage = ValidationMessageRes.SaveFailed;
                }

                return Json(new { Success = successfulOperation, ValidationMessage = operationMessage });
            }
        }

        private void LogDataSave(List<ConfigParameterModel> newEntityLst, List<ConfigParameterModel> oldEntityLst)
        {
            // Request, user and connection values are copied into locals here. The thread's
            // closure then uses these copies and never reads controller members from the
            // background thread.
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var logginConnectionString = LoggingConnectionString;

            var logs = new List<LoggingModel>();

            Thread thread = new Thread(t =>
            {
                foreach (var newEntity in newEntityLst)
                {
                    // Each new row is paired with its old row by ConfigKey. If no match exists,
                    // OldEntity is null.
                    var oldEntity = oldEntityLst.FirstOrDefault(p => p.ConfigKey == newEntity.ConfigKey);
                    logs.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = "Updating Work Settings",
                        RemarksAr = "تعديل إعدادات العمل",
                        AuditType = AuditTypes.Edit
                    });
                }

                LogAsync(request, userCode, SystemMenus.SystemConfiguration, logs, connectionString, logginConnectionString);
            });
            // As a background thread it does not keep the process alive. Save returns its JSON
            // without waiting for the log to be written.
            thread.IsBackground = true;
            thread.Start();
        }

    }
}
