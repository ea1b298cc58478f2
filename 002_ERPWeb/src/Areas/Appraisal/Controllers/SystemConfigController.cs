/*
 * Lets authorized SST users view and save the visible appraisal configuration parameters. Index
 * lists the visible parameters of the appraisal category, as a partial view for Ajax requests.
 * Save writes the posted key/value pairs. When data auditing is enabled, it reads the affected
 * parameters before and after the save so LogDataSave can record each change on a background
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;
using BLL.Common;
using Models.Base;
using Models.Common;
using Models.Base.Resources;
using ERPWeb.Controllers;
using System.Web.Mvc;

namespace ERPWeb.Areas.Appraisal.Controllers
{
    using Models = global::Models;
    public class SystemConfigController : BaseController
    {
        /// <summary>
        /// Index Action For Displaying All Config Parameters
        /// </summary>
        /// <returns>returns List of All Config Parameters</returns>
        [Audit]
        public ActionResult Index()
        {
            // Both the authorization check and the IsSST flag must pass. If either fails, the
            // UnAuthorized view is shown.
            if (!CheckAuthorization(1129) || !CurrentUser.IsSST)
            {
                return View(UnAuthorized);
            }
            ConfigParameterRepository repo = new(ConnectionString, CurrentLanguage);
            // If GetByCategory returns null, the null-conditional operator keeps configParams
            // null, and that null is passed to the view.
            List<ConfigParameterModel>? configParams = repo.GetByCategory((int)Models.Base.Enums.ConfigParameterCategory.Appraisal)?.Where(p => p.IsVisible).ToList();

            if (Request.IsAjaxRequest())
            {
                return PartialView(configParams);
            }
            return View(configParams);
        }
        /// <summary>
        /// Saves Edited Config Parameters
        /// </summary>
        /// <param name="model">Dictionary&lt;string, string&gt;:null</param>
        /// <returns>Returns Json {result: boolean, message: string}</returns>
        [HttpPost]
        public ActionResult Save(Dictionary<string, string> model)
        {
            // An unauthorized caller gets the UnAuthorized view here, not the JSON result.
            if (!CheckAuthorization(1130) || !CurrentUser.IsSST) return View(UnAuthorized);
            else
            {
                using ConfigParameterRepository repo = new ConfigParameterRepository(ConnectionString, CurrentLanguage);
                // fetch old entities to log them
                List<string> keysList = model.Keys.ToList();
                List<ConfigParameterModel> oldEntityLst = new List<ConfigParameterModel>();
                if (AppSettings.AuditingDataEnabled)
                {
                    // Old values must be read before repo.Save runs, or the log would compare the
                    // saved values with themselves. With auditing off the list stays empty and
                    // neither read is made.
                    oldEntityLst = repo.GetByIdz(keysList);
                }
                int userCode = CurrentUser.UserCode;
                DateTime currentDate = GetClientDateTime(DateTime.UtcNow);
                repo.Save(model, userCode, currentDate);
                bool result;
                string message;
                // A positive OperationResult after Save counts as success. Zero or a negative
                // value returns result false with the failure message.
                if (repo.OperationResult > 0)
                {
                    result = true;
                    message = ValidationMessageRes.SaveSuccess;

                    // log entity save
                    if (AppSettings.AuditingDataEnabled)
                    {
                        var newEntityLst = repo.GetByIdz(keysList);
                        LogDataSave(newEntityLst, oldEntityLst);
                    }
                }
                else
                {
                    result = false;
                    message = ValidationMessageRes.SaveFailed;
                }
                return Json(new { result, message });
            }
        }

        #region Logging Functions

        private void LogDataSave(List<ConfigParameterModel> newEntityLst, List<ConfigParameterModel> oldEntityLst)
        {
            // The request, user code and connection strings are copied into locals on the request
            // thread, so the thread body uses only these captured values.
            HttpRequestBase? request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string? connectionString = ConnectionString;
            string? loggingConnectionString = LoggingConnectionString;

            List<LoggingModel>? logs = new List<LoggingModel>();
            Thread trd = new Thread(t =>
            {
                foreach (var newEntity in newEntityLst)
                {
                    // Old and new entities are paired by ConfigKey. A key with no old entry is
                    // logged with a null OldEntity.
                    var oldEntity = oldEntityLst.FirstOrDefault(p => p.ConfigKey == newEntity.ConfigKey);
                    logs.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = "Updating Work Settings",
                        RemarksAr = "تعديل إعدادات العمل",
                        AuditType = AuditTypes.Update
                    });
                }
                LogAsync(request, userCode, SystemMenus.AttendanceSystemSettingsTab, logs, connectionString, loggingConnectionString);
            });
            // As a background thread it does not keep the process alive, and Save returns its JSON
            // without waiting for the logging to finish.
            trd.IsBackground = true;
            trd.Start();
        }
        #endregion
    }
}
