/*
 * Lets SST users view and save the dashboard configuration parameters. Index loads only the
 * visible parameters of the dashboard category. Save writes a key-to-value map, reading the
 * affected parameters before and after so that a background thread can log one edit entry per
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Contexts;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Logging;
using ERPWeb.Helper;
using BLL.Logging;
using Models.Base.Enums;
using BLL.Common;

namespace ERPWeb.Controllers
{
    public class DashboardConfigController : BaseController
    {
        /// <summary>
        /// load page
        /// </summary>
        /// <returns></returns>
        [Audit]
        public ActionResult Index()
        {
            if (CheckAuthorization((int)CommonPrivileges.ViewDashboard) == false || CurrentUser.IsSST == false)
            {
                return View(UnAuthorized);
            }
            ConfigParameterRepository repo = new ConfigParameterRepository(ConnectionString, CurrentLanguage);
            // If GetByCategory returns null the model is null, because ?. skips both the filter
            // and ToList.
            var model = repo.GetByCategory((int)ConfigParameterCategory.Dashboard)?.Where(p=>p.IsVisible).ToList();
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }




        /// <summary>
        /// Dashboard settings save
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Save(Dictionary<string,string> model)
        {
            if (CheckAuthorization((int)CommonPrivileges.SaveDashboard) == false || CurrentUser.IsSST == false)
            {
                return View(UnAuthorized);
            }
            using (ConfigParameterRepository repo = new ConfigParameterRepository(ConnectionString, CurrentLanguage))
            {

                // The dictionary keys are the config keys. Current values are read before saving
                // so the log can show what changed.
                var parmkeys = model.Keys.ToList();
                var oldconfi = repo.GetByIdz(parmkeys);
                var userCode = CurrentUser.UserCode;
                // The change is stamped with the user and the client-side time.
                var now = GetClientDateTime(DateTime.UtcNow);
                repo.Save(model, userCode, now);
                bool isSuccess;
                string message;
                // OperationResult above zero means success. Only then are values reread and
                // logged, and there is no auditing-flag check here.
                if (repo.OperationResult > 0)
                {
                    isSuccess = true;
                    message = ValidationMessageRes.SaveSuccess;
                    var newconfi = repo.GetByIdz(parmkeys);
                    LogDataSave(newconfi, oldconfi);

                }
                else
                {
                    isSuccess = false;
                    message = ValidationMessageRes.SaveFailed;
                }
                return Json(new { isSuccess, message });
            }
        }



        /// <summary>
        /// Log save operation
        /// </summary>
        /// <param name="newEntityLst"></param>
        private void LogDataSave(List<ConfigParameterModel> newEntityLst, List<ConfigParameterModel> oldEntityLst)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var logs = new List<LoggingModel>();
            // Values are captured on the request thread; the entry list is built and sent inside
            // the background thread.
            var thread = new System.Threading.Thread(t =>
            {
                foreach (var newEntity in newEntityLst)
                {
                    // Old and new values are paired by ConfigKey. A key with no old record logs a
                    // null old entity, but still as an edit.
                    var oldEntity = oldEntityLst.FirstOrDefault(p=>p.ConfigKey == newEntity.ConfigKey);
                    
                    logs.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = "Updating Work Settings",
                        RemarksAr = "تعديل إعدادات العمل" ,
                        AuditType = AuditTypes.EDIT
                    });
                }


                LogAsync(request, userCode, SystemMenus.BasicData, logs, connectionString, loggingConnectionString);
            })
            { IsBackground = true };
            // The JSON reply doesn't wait for logging, and as a background thread it won't hold
            // the process open.
            thread.Start();
        }
    }
}
