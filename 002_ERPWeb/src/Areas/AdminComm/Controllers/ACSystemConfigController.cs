/*
 * Lets a user who passes the permission check and is flagged IsSST view and change the visible
 * configuration parameters of one category. Save writes the submitted key/value pairs in one
 * repository call. When auditing is enabled, it reads the same keys before and after the write so
 * LogDataSave can log each parameter's change on a background thread.
 */
using BLL.Common;
using BLL.Logging;
using ERPWeb.Controllers;
using Models.Base;
using Models.Common;
using SSTWebClients;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    using Models = global::Models;
    public class ACSystemConfigController : BaseController
    {
        #region Index

        /// <summary>
        /// Both the permission check for code 1120 and CurrentUser.IsSST must pass. Only parameters
        /// with IsVisible are shown, and if the repository returns null the view receives a null
        /// model.
        /// </summary>
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization(1120) || !CurrentUser.IsSST)
            {
                return View(UnAuthorized);
            }

            ConfigParameterRepository repository = new ConfigParameterRepository(ConnectionString, CurrentLanguage);
            var items = repository.GetByCategory(6);
            var configParameters = items?.Where(p => p.IsVisible).ToList();

            if (Request.IsAjaxRequest())
            {
                return PartialView(configParameters);
            }
            else
            {
                return View(configParameters);
            }
        }

        #endregion

        #region Save

        /// <summary>
        /// The dictionary keys are used as the parameter ids. Old rows are read before saving so
        /// audit entries can show prior values. The save time is the client-local time that
        /// GetClientDateTime derives from the current UTC time.
        /// </summary>
        [HttpPost]
        public ActionResult Save(Dictionary<string, string> model)
        {
            if (!CheckAuthorization(1121) || !CurrentUser.IsSST)
            {
                return View(UnAuthorized);
            }
            using (ConfigParameterRepository repository = new ConfigParameterRepository(ConnectionString, CurrentLanguage))
            {
                List<string> ids = model.Keys.ToList();
                List<ConfigParameterModel> oldEntityLst = repository.GetByIdz(ids);

                int userCode = CurrentUser.UserCode;
                DateTime currentServerDate = GetClientDateTime(DateTime.UtcNow);

                repository.Save(model, userCode, currentServerDate);

                bool success;
                string message;
                if (repository.OperationResult > 0)
                {
                    success = true;
                    message = Models.Base.Resources.ValidationMessageRes.SaveSuccess;

                    if (AppSettings.AuditingDataEnabled)
                    {
                        // Rows are read back after the write only when the save succeeded and
                        // auditing is on.
                        List<ConfigParameterModel> newEntityLst = repository.GetByIdz(ids);
                        LogDataSave(newEntityLst, oldEntityLst);
                    }
                }
                else
                {
                    success = false;
                    message = Models.Base.Resources.ValidationMessageRes.SaveFailed;
                }

                return Json(new Tuple<bool, string>(success, message));
            }
        }


        #endregion

        #region LogData

        /// <summary>
        /// Pairs each new row with the old row of the same ConfigKey; a key with no old row is
        /// logged with a null OldEntity. Every entry is an Update, and all of them go to the log in
        /// a single LogAsync call from a background thread.
        /// </summary>
        private void LogDataSave(List<ConfigParameterModel> newEntityLst, List<ConfigParameterModel> oldEntityLst)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string conString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            var logs = new List<LoggingModel>();

            var thread = new System.Threading.Thread(t =>
            {
                foreach (var newEntity in newEntityLst)
                {
                    var oldEntity = oldEntityLst.FirstOrDefault(p => p.ConfigKey == newEntity.ConfigKey);


                    logs.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = $"Updating Work Settings",
                        RemarksAr = $"تعديل إعدادات العمل",
                        AuditType = AuditTypes.Update
                    });

                }
                LogAsync(request, userCode, SystemMenus.SystemConfiguration, logs, conString, loggingConnectionString);
            });

            thread.IsBackground = true;
            thread.Start();

        }

        #endregion
    }
}
