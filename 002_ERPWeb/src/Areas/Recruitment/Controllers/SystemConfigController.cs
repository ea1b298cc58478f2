/*
 * Lets a user who passes authorization check 1234 and has IsSST set view configuration categories
 * and their visible parameters, and a user who passes check 1235 save them. It works through
 * ConfigParameterRepository on the controller's connection string rather than through an API
 * service. A post saves a key-to-value dictionary. When data auditing is on, the post reads the
 * affected parameters before and after the save and hands both lists to a background thread that
 * writes audit logs. Ajax requests get partial views; other requests get full views.
 */
using BLL.Common;
using BLL.Recruitment;
using ERPWeb.Controllers;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web.Mvc;
using static BLL.Base.LogInterface;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    using Models = global::Models;
    public class SystemConfigController : BaseController
    {
        #region Actions

        [Audit]
        public ActionResult Index()
        {
            var canRead = CheckAuthorization(1234);
            // Both conditions must hold; otherwise the UnAuthorized view is returned instead of
            // any data.
            if (!canRead || !CurrentUser.IsSST)
                return View(UnAuthorized);

            // Only the SMTP and SMS API configuration categories are offered on this page.
            var cats = new List<int>();
            cats.Add((int)Models.ERP.RecruitmentEnum.ConfigCategory.SMTPConfiguration);
            cats.Add((int)Models.ERP.RecruitmentEnum.ConfigCategory.SmsApiConfigurations);



            var configParameterRepository = new ConfigParameterRepository(ConnectionString, CurrentLanguage);

            var models = configParameterRepository.GetAllConfigCategoriesByIdz(cats);
            if (Request.IsAjaxRequest())
                return PartialView(models);
            return View(models);
        }

        public ActionResult Settings(int id)
        {
            var canRead = CheckAuthorization(1234);
            if (!canRead || !CurrentUser.IsSST)
                return View(UnAuthorized);

            var configParameterRepository = new ConfigParameterRepository(ConnectionString, CurrentLanguage);

            // A null result from GetByCategory stays null through the null-conditional calls, so
            // the view can receive a null model; otherwise parameters whose IsVisible is false are
            // dropped.
            var models = configParameterRepository.GetByCategory(id)?.Where(p => p.IsVisible)?.ToList();
            if (Request.IsAjaxRequest())
                return PartialView(models);
            return View(models);
        }

        [HttpPost]
        public ActionResult Index(Dictionary<string, string> model)
        {
            var updatePermission = CheckAuthorization(1235);
            if (!updatePermission || !CurrentUser.IsSST)
                return View(UnAuthorized);

            using (var configParameterRepository = new ConfigParameterRepository(ConnectionString, CurrentLanguage))
            {

                // The posted keys are captured once so the before and after audit reads cover
                // exactly the same parameters.
                var configKeys = model.Keys.ToList();

                List<ConfigParameterModel> oldEntityLst = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    // Old values are read only when auditing is on, and before Save, since
                    // afterwards they would already hold the new values.
                    oldEntityLst = configParameterRepository.GetByIdz(configKeys);
                }
                var userCode = CurrentUser.UserCode;
                var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                configParameterRepository.Save(model, userCode, clientDateTime);

                string msg;
                bool success;
                // A positive OperationResult counts as success; zero or less reports SaveFailed
                // and writes no audit log.
                if (configParameterRepository.OperationResult > 0)
                {
                    success = true;
                    msg = ValidationMessageRes.SaveSuccess;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        var newEntityLst = configParameterRepository.GetByIdz(configKeys);
                        LogDataSave(newEntityLst, oldEntityLst);
                    }
                }
                else
                {
                    success = false;
                    msg = ValidationMessageRes.SaveFailed;
                }

                return Json(new { success, msg });
            }
        }
        #endregion Actions

        #region Private Methods

        private void LogDataSave(List<ConfigParameterModel> newEntityLst, List<ConfigParameterModel> oldEntityLst)
        {
            // Request, user code and both connection strings are read into locals on the request
            // thread, so the background thread works only with these captured values.
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var logs = new List<Models.Base.LoggingModel>();
            var thread = new Thread(t =>
            {
                foreach (var newEntity in newEntityLst)
                {
                    // Each saved entry is paired with the old entry of the same ConfigKey; when
                    // none matches, OldEntity is null.
                    var oldEntity = oldEntityLst.FirstOrDefault(p => p.ConfigKey == newEntity.ConfigKey);
                    logs.Add(new Models.Base.LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = "Updating Work Settings",
                        RemarksAr = "تعديل إعدادات العمل",
                        AuditType = Models.Base.AuditTypes.WorkSetting
                    });
                }

                LogAsync(request, userCode, Models.Base.SystemMenus.SystemConfiguration, logs, connectionString, loggingConnectionString);
            });

            // As a background thread it does not keep the process alive, and the HTTP response
            // does not wait for the logging to finish.
            thread.IsBackground = true;
            thread.Start();
        }
        #endregion Private Methods

        #region Public Methods
        public JsonResult GetConfigLookups(string configValue)
        {
            var configParameterRepository = new ConfigParameterRepository(ConnectionString, CurrentLanguage);
            // Returns whatever lookups the repository finds for configValue as JSON that can be
            // read by GET.
            var configLookups = configParameterRepository.GetConfigLookups(configValue);
            return Json(configLookups, JsonRequestBehavior.AllowGet);
        }
        #endregion Public Methods
    }
}
