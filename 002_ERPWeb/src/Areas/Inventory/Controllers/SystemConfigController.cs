/*
 * Lets SST users with the needed privileges view and edit configuration parameters of category 11
 * through ConfigParameterRepository. Index shows only the visible parameters. Save writes the
 * posted key and value pairs in one repository call and judges the result by OperationResult. With
 * data auditing on, the same keys are read before and after the save, and each old and new pair is
 * logged as an update on a background thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web; 
using System.Web.Mvc;
using BLL.Base;
using BLL.Common;
using ERPWeb.Controllers;
using Models.Base;
using Models.Base.Resources;
using Models.Common; 

namespace ERPWeb.Areas.Inventory.Controllers
{
    public class SystemConfigController : BaseController
    {
        #region -- INDEX --

        [Audit]
        public ActionResult Index()
        {
            // Both privilege 1226 and the IsSST flag are required; failing either one returns the
            // unauthorized view.
            if (!CheckAuthorization(1226) || !CurrentUser.IsSST)
            {
                return View(UnAuthorized);
            }
            ConfigParameterRepository repo = new ConfigParameterRepository(ConnectionString, CurrentLanguage);
            var entityLst = repo.GetByCategory(11);
            // The null-conditional operator keeps a null list from throwing; in that case the view
            // gets null rather than an empty list.
            var modelLst = entityLst?.Where(p => p.IsVisible).ToList();

            if (Request.IsAjaxRequest())
            {
                return PartialView(modelLst);
            }
            return View(modelLst);
        }

        #endregion

        #region -- SAVE --

        [HttpPost]
        public ActionResult Save(Dictionary<string, string> model)
        {
            if (!CheckAuthorization(1227) || !CurrentUser.IsSST)
            {
                return View(UnAuthorized);
            }
            using (ConfigParameterRepository repo = new ConfigParameterRepository(ConnectionString, CurrentLanguage))
            {
                bool result;
                string message;
                List<string> keys = model.Keys.ToList();
                List<ConfigParameterModel> oldEntityLst = new List<ConfigParameterModel>();
                if (AppSettings.AuditingDataEnabled)
                {
                    // Old values must be read before Save overwrites them. With auditing off, the
                    // list stays empty and is never used.
                    oldEntityLst = repo.GetByIdz(keys);
                }
                int userCode = CurrentUser.UserCode;
                DateTime userDate = GetClientDateTime(DateTime.UtcNow);
                // Save
                repo.Save(model, userCode, userDate);
                // Success is judged only by the repository's OperationResult after Save; any value
                // of zero or below gives the save-failed message.
                if (repo.OperationResult > 0)
                {
                    result = true;
                    message = ValidationMessageRes.SaveSuccess;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        // The same keys are read again after the save so that each new row can be
                        // matched with its old one.
                        List<ConfigParameterModel> newEntityLst = repo.GetByIdz(keys);
                        LogDataSave(newEntityLst, oldEntityLst);
                    }
                }
                else
                {
                    result = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                return Json(new Tuple<bool, string>(result, message));
            }
        }

        private void LogDataSave(List<ConfigParameterModel> newEntityLst, List<ConfigParameterModel> oldEntityLst)
        {
            // Capturing any web request related values
            var httpRequest = HttpContext.Request;
            // Request, user and connection strings are copied into locals here so the thread below
            // does not touch controller state after the request ends.
            int currentUser = CurrentUser.UserCode;
            var mainConnectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            // Creates a child thread, to detach data logging from request
            new Thread(t =>
            {
                // Creates models list
                List<LoggingModel> logs = new List<LoggingModel>();

                // Iterates entities, to create for each entity related models
                foreach (var newEntity in newEntityLst)
                {
                    // Old and new rows are paired by ConfigKey; a key found only after the save
                    // gets a null old entity.
                    var oldEntity = oldEntityLst.FirstOrDefault(p => p.ConfigKey == newEntity.ConfigKey);
                    // Add Main Entity Log
                    logs.Add(new LoggingModel()
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = "Updating Work Settings",
                        RemarksAr = "تعديل إعدادات العمل",
                        AuditType = AuditTypes.Update
                    });
                }

                // Log All related entities
                LogAsync(httpRequest, currentUser, SystemMenus.AppSettings, logs, mainConnectionString, loggingConnectionString);

            })
            {
                // As a background thread it does not keep the process alive, so logs still pending
                // can be lost at shutdown.
                IsBackground = true
            }.Start();
        }


        #endregion
    }
}
