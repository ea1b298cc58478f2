/*
 * Shows and saves the Personal system configuration parameters. Index requires both a permission
 * check and an IsSST user, then lists the visible parameters of category 15. Save applies the
 * posted key/value pairs and reports success as JSON. When data auditing is on, it reads the same
 * keys before and after saving and hands both snapshots to LogDataSave, which writes the audit
 * entries on a background thread.
 */
using BLL.Common;
using ERPWeb.Controllers;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Models;

namespace ERPWeb.Areas.Personal.Controllers
{
    public class SystemPersonalConfigController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            #region Authentication and Authorization

            // Both the permission and IsSST must hold; failing either shows the unauthorized view.
            if (!CheckAuthorization(1295) || !CurrentUser.IsSST)
            {
                return View(UnAuthorized);
            }


            #endregion

            ConfigParameterRepository repository = new ConfigParameterRepository(ConnectionString, CurrentLanguage);
            // The ?. operator leaves model null if the repository returns null; otherwise hidden
            // parameters are dropped.
            List<ConfigParameterModel> model = repository.GetByCategory(15)?.Where(p => p.IsVisible).ToList();

            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        [HttpPost]
        public ActionResult Save(Dictionary<string, string> model)
        {
            #region Authentication and Authorization

            // Saving uses its own permission code, again combined with IsSST.
            if (!CheckAuthorization(1296) || !CurrentUser.IsSST)
            {
                return View(UnAuthorized);
            }


            #endregion

            using (ConfigParameterRepository repository = new ConfigParameterRepository(ConnectionString, CurrentLanguage))
            {
                bool success;
                string responsetext;

                // The posted keys are config keys. The old values are read before saving so the
                // audit can compare before and after.
                List<string> keyz = model.Keys.ToList();
                List<ConfigParameterModel> oldResult = repository.GetByIdz(keyz);

                // The save is stamped with the user code and the client's local time converted
                // from UTC.
                repository.Save(model, base.CurrentUser.UserCode, base.GetClientDateTime(DateTime.UtcNow));
                // A positive OperationResult counts as success; zero or less reports SaveFailed
                // and skips auditing.
                if (repository.OperationResult > 0)
                {
                    success = true;
                    responsetext = ValidationMessageRes.SaveSuccess;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        // The values are re-read after saving so the audit records what was
                        // actually stored.
                        List<ConfigParameterModel> newResult = repository.GetByIdz(keyz);
                        LogDataSave(newResult, oldResult);
                    }
                }
                else
                {
                    success = false;
                    responsetext = ValidationMessageRes.SaveFailed;
                }

                return Json(new { success = success, responsetext = responsetext });
            }
        }

        /// <summary>
        /// Builds one update audit entry per saved parameter and logs them off the request thread.
        /// Request, user code and connection strings are copied into locals first, so the thread
        /// works only with these values. Each new entry is paired with the old one of the same
        /// ConfigKey; a key absent before saving gets a null old entity.
        /// </summary>
        private void LogDataSave(List<ConfigParameterModel> newEntityLst, List<ConfigParameterModel> oldEntityLst)
        {
            var httpRequest = this.HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;
            List<LoggingModel> logs = new List<LoggingModel>();
            System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart((t) =>
            {
                foreach (ConfigParameterModel newEntity in newEntityLst)
                {
                    ConfigParameterModel oldEntity = oldEntityLst.FirstOrDefault(p => p.ConfigKey == newEntity.ConfigKey);
                    logs.Add(new LoggingModel()
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = "Updating employee settings",
                        RemarksAr = "تعديل إعدادات الموظفين",
                        AuditType = AuditTypes.Update
                    });
                }

                LogAsync(httpRequest, userCode, SystemMenus.Personal, logs, connectionString, loggingConnectionString);
            }));
            // As a background thread it does not keep the process alive on shutdown.
            thread.IsBackground = true;
            thread.Start();
        }


    }
}
