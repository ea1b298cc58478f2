/*
 * MVC controller for workflow configuration parameters. It lists request types that have settings,
 * shows the visible settings of one type, and saves posted key/value pairs. Every action needs the
 * relevant configuration privilege and an SST user. When data auditing is on, Save reads the
 * affected rows before and after writing and passes both lists to a background thread for the
 * audit log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

using BLL.Common;
using BLL.WorkFlow;

using ERPWeb.Controllers;
using ERPWeb.Helper;

using global::Models.Base;
using global::Models.Base.Resources;
using global::Models.Common;
using global::Models.WorkFlow;


namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class SystemConfigController : BaseController
    {
        #region Actions

        [Audit]
        public ActionResult Index()
        {
            // Both conditions must hold, so a user with the Display privilege who is not SST is
            // still refused.
            if (!CheckAuthorization((int)ConfigurationPrivileges.Display) || !CurrentUser.IsSST)
            {
                return View(UnAuthorized);
            }

            ConfigParameterRepository rep = new ConfigParameterRepository(ConnectionString, CurrentLanguage);
            // Only request types whose ids come back from the configuration repository are listed.
            var reqTypeIdz = rep.GetRequestTypeIdz();
            RequestTypeRepository requestTypeRepo = new RequestTypeRepository(ConnectionString, CurrentLanguage);

            List<RequestTypeModel> result = requestTypeRepo.GetAllRequestsForConfig(reqTypeIdz);
            // Ajax calls get the bare partial so it can be injected into an existing page; direct
            // navigation gets the full view.
            if (Request.IsAjaxRequest())
            {
                return PartialView(result);
            }

            return View(result);
        }

        public ActionResult Settings(int id)
        {
            if (!CheckAuthorization((int)ConfigurationPrivileges.Display) || !CurrentUser.IsSST)
            {
                return View(UnAuthorized);
            }

            ConfigParameterRepository rep = new ConfigParameterRepository(ConnectionString, CurrentLanguage);
            // Hidden parameters are filtered out. If GetByRequestType returns null, the ?. leaves
            // list null and the view receives null.
            var list = rep.GetByRequestType(id)?.Where(p => p.IsVisible).ToList();
            if (Request.IsAjaxRequest())
            {
                return PartialView(list);
            }

            return View(list);
        }

        [HttpPost]
        public ActionResult Save(Dictionary<string, string> model)
        {
            if (!CheckAuthorization((int)ConfigurationPrivileges.Manage) || !CurrentUser.IsSST)
            {
                return View(UnAuthorized);
            }

            using ConfigParameterRepository employeeRepo = new ConfigParameterRepository(ConnectionString,
                CurrentLanguage);
            var idz = model.Keys.ToList();
            List<ConfigParameterModel> oldEntity = new List<ConfigParameterModel>();
            // The before snapshot has to be taken ahead of Save so the audit can compare old and
            // new values.
            if (AppSettings.AuditingDataEnabled)
            {
                oldEntity = employeeRepo.GetByIdz(idz);
            }

            int userCode = CurrentUser.UserCode;
            var clientDate = GetClientDateTime(DateTime.UtcNow);
            employeeRepo.Save(model, userCode, clientDate);
            bool isSuccess;
            string message;

            // Only a positive OperationResult counts as success; zero reports SaveFailed.
            if (employeeRepo.OperationResult > 0)
            {
                isSuccess = true;
                message = ValidationMessageRes.SaveSuccess;
                if (AppSettings.AuditingDataEnabled)
                {
                    var newEntity = employeeRepo.GetByIdz(idz);
                    LogDataSave(newEntity, oldEntity);
                }
            }
            else
            {
                isSuccess = false;
                message = ValidationMessageRes.SaveFailed;
            }
            
            return Json(new { Result = isSuccess, Message = message });
        }

        #region LOG
        /// <summary>
        /// Request, user code and connection strings are copied into locals before the thread
        /// starts, so the thread works from values captured at call time.
        /// </summary>
        private void LogDataSave(List<ConfigParameterModel> newEntityLst, List<ConfigParameterModel> oldEntityLst)
        {
            var request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            var configParameterModelList = new List<LoggingModel>();
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;
            var thread = new System.Threading.Thread(t =>
            {
                foreach (var newEntity in newEntityLst)
                {
                    // Old rows are matched by ConfigKey; a key with no before snapshot is logged
                    // with a null OldEntity.
                    var oldEntity = oldEntityLst.FirstOrDefault(p => p.ConfigKey == newEntity.ConfigKey);
                    configParameterModelList.Add(new LoggingModel
                    {
                        NewEntity = newEntity,
                        OldEntity = oldEntity,
                        Remarks = $"Updating Work Settings",
                        RemarksAr = $"تعديل إعدادات العمل",
                        AuditType = AuditTypes.Update
                    });
                }

                LogAsync(request, userCode, SystemMenus.WorkSettings, configParameterModelList, connectionString, loggingConnectionString);
            });
            // Marked as a background thread so it does not keep the process alive; the JSON
            // response does not wait for logging.
            thread.IsBackground = true;
            thread.Start();
        }
        #endregion

        #endregion
    }
}
