/*
 * Serves the configuration-parameter screens. The GET actions check a numeric permission and the
 * IsSST flag, then load data through ConfigParameterRepository. Settings sends the workflow and
 * academic-request categories to a request-type tab strip, and any other category to a list of
 * visible parameters. The POST Index saves a key/value dictionary. When
 * AppSettings.AuditingDataEnabled is on, it reads the affected rows before and after the save, so
 * LogDataSave can log old/new pairs on a background thread. RestartApp only touches Web.config's
 * write time.
 */
using BLL.Base;
using BLL.Common;
using BLL.WorkFlow;
using ERPWeb.Helper;
using Models.Base;
using Models.Base.Enums;
using Models.Base.Resources;
using Models.Common;
using Models.WorkFlow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    /// <summary>
    /// Screens for viewing and saving configuration parameters. Every action except
    /// GetConfigLookups requires CurrentUser.IsSST, and most also require a permission check.
    /// </summary>
    public class ConfigParameterController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            // Permission 1021 gates viewing and is also used by Settings; saving uses 1022 and
            // request-type settings use 1117.
            if (!CheckAuthorization(1021) || !CurrentUser.IsSST)
            {
                return View(UnAuthorized);
            }
            var ConfigParameterRepository = new ConfigParameterRepository(ConnectionString, CurrentLanguage);
            List<ConfigCategoryModel> configList = ConfigParameterRepository.GetAllConfigCategoriesByIdz();
            // AJAX callers get only the partial markup, while direct navigation gets the full
            // layout.
            return Request.IsAjaxRequest() ? (ActionResult)PartialView(configList) : View(configList);
        }
        public ActionResult SettingsReqest(int id)
        {
            if (!CheckAuthorization(1117) || !CurrentUser.IsSST)
                return View(UnAuthorized);

            var ConfigParameterRepository = new ConfigParameterRepository(ConnectionString, CurrentLanguage);
            // The ?. lets a null repository result become a null model instead of throwing.
            // Parameters with IsVisible false are dropped before rendering, and request-type lists
            // share the "Settings" view with category lists.
            var configParametersList = ConfigParameterRepository.GetByRequestType(id)?.Where(p => p.IsVisible).ToList();
            return Request.IsAjaxRequest() ? PartialView("Settings", configParametersList) : View("Settings", configParametersList);
        }
        public ActionResult Settings(int id)
        {
            if (!CheckAuthorization(1021) || !CurrentUser.IsSST)
                return View(UnAuthorized);

            var ConfigParameterRepository = new ConfigParameterRepository(ConnectionString, CurrentLanguage);
            List<ConfigParameterModel> configParametersList;
            // These two categories render a tab strip of request types rather than a parameter
            // list.
            if (id == (int)ConfigParameterCategory.WorkFlow)
            {
                // The request-type ids come from the config repository and select which request
                // types the tab strip shows.
                List<int?> WorkFlowRequestTypes = ConfigParameterRepository.GetRequestTypeIdz();
                var ConfigRequestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                var RequestTypes = ConfigRequestTypeRepository.GetAllRequestsForConfig(WorkFlowRequestTypes);
                ViewBag.ConfigParameterRequestType = RequestTypes;
                // This branch returns a partial view even for non-AJAX requests, unlike the
                // default path below.
                return PartialView("_TabstripWorkFlow", RequestTypes);
            }

            if (id == (int)ConfigParameterCategory.AcademicRequests)
            {
                List<int?> WorkFlowRequestTypes = ConfigParameterRepository.GetAcademicRequestTypeIdz();

                var ConfigRequestTypeRepository = new RequestTypeRepository(ConnectionString, CurrentLanguage);
                var RequestTypes = ConfigRequestTypeRepository.GetAcademicRequestsForConfig(WorkFlowRequestTypes);
                ViewBag.ConfigParameterRequestType = RequestTypes;
                return PartialView("_TabstripWorkFlow", RequestTypes);
            }


            // Any id other than the two categories above is treated as a plain parameter category.
            configParametersList = ConfigParameterRepository.GetByCategory(id)?.Where(p => p.IsVisible).ToList();

            return Request.IsAjaxRequest() ? PartialView("Settings", configParametersList) : View("Settings", configParametersList);
        }


        [HttpPost]
        public ActionResult Index(Dictionary<string, string> model)
        {
            if (!CheckAuthorization(1022) || !CurrentUser.IsSST)
            {
                return View(UnAuthorized);
            }
            using (var ConfigParameterRepository = new ConfigParameterRepository(ConnectionString, CurrentLanguage))
            {
                bool resultFlag;
                string msg;
                // The posted keys identify the parameters to update and are reused to reread the
                // same rows for auditing.
                var idList = model.Keys.ToList();
                var oldItemList = new List<ConfigParameterModel>();
                // The snapshot must be taken before Save so the log can show previous values. With
                // auditing off, oldItemList stays empty and nothing is reread.
                if (AppSettings.AuditingDataEnabled)
                    oldItemList = ConfigParameterRepository.GetByIdz(idList);
                int UserCode = CurrentUser.UserCode;
                // The save timestamp is the current UTC time converted by GetClientDateTime.
                System.DateTime ClientTime = GetClientDateTime(System.DateTime.UtcNow);
                ConfigParameterRepository.Save(model, UserCode, ClientTime);
                // Only an OperationResult above zero counts as success. Zero or a negative value
                // returns SaveFailed and skips auditing.
                if (ConfigParameterRepository.OperationResult > 0)
                {
                    resultFlag = true;
                    msg = ValidationMessageRes.SaveSuccess;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        var newItemList = ConfigParameterRepository.GetByIdz(idList);
                        LogDataSave(newItemList, oldItemList);
                    }
                }
                else
                {
                    resultFlag = false;
                    msg = ValidationMessageRes.SaveFailed;
                }

                // The tuple serializes as Item1 (success flag) and Item2 (message).
                return Json(new Tuple<bool, string>(resultFlag, msg));
            }
        }
        public ActionResult RestartApp()
        {
            if (!CurrentUser.IsSST)
                return View(UnAuthorized);

            // Changing Web.config's last-write time makes ASP.NET treat it as a configuration
            // change and restart the application, although the file content is unchanged.
            System.IO.File.SetLastWriteTimeUtc(Server.MapPath("~/Web.config"), System.DateTime.UtcNow);
            return View();
        }


        private void LogDataSave(List<ConfigParameterModel> newEntityLst, List<ConfigParameterModel> oldEntityLst)
        {
            // The delegate reads these locals, which are captured at call time, rather than
            // controller properties.
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var logs = new List<LoggingModel>();
            var thread = new System.Threading.Thread(delegate (object t)
            {
                foreach (var newEntity in newEntityLst)
                {
                    // Old rows are matched by ConfigKey. A new row with no match is logged with a
                    // null OldEntity.
                    var oldEntity = oldEntityLst.FirstOrDefault(p => p.ConfigKey == newEntity.ConfigKey);
                    logs.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = "Updating Work Settings",
                        RemarksAr = "تعديل إعدادات العمل",
                        AuditType = AuditTypes.Updating
                    });
                }
                this.LogAsync(request, userCode, SystemMenus.Settings, logs, connectionString, loggingConnectionString);
            })
            {
                // Because this is a background thread, it does not keep the process alive, and the
                // action returns without waiting for logging.
                IsBackground = true
            };
            thread.Start();
        }
        public JsonResult GetConfigLookups(string configValue)
        {
            // This action has no authorization check, and because GET is allowed it returns
            // lookups for any configValue as JSON.
            var ConfigParameterRepository = new ConfigParameterRepository(ConnectionString, CurrentLanguage);
            var configParametersList = ConfigParameterRepository.GetConfigLookups(configValue);
            return Json(configParametersList, JsonRequestBehavior.AllowGet);
        }

    }
}
