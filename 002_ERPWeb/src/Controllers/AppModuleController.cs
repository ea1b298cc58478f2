/*
 * Serves the app-module admin screens: an index page, a Kendo grid data feed, an add/edit form
 * with its post, and a cached module list as JSON. Each action builds its own AppModuleRepository
 * from the connection string and current language. Index and both Save actions require a privilege
 * and an SST user. When data auditing is on, the POST save reads the old record before writing,
 * rereads the new one afterwards, and hands both to a background logging thread.
 */
using System;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Logging;
using ERPWeb.Helper;
using BLL.Logging;
using BLL.Common;
using BLL.Base;

namespace ERPWeb.Controllers
{
    public class AppModuleController : BaseController
    {
        /// <summary>
        /// GET: App Module index page
        /// </summary>
        /// <returns></returns>
        [Audit]
        public ActionResult Index()
        {
            // Both the privilege and the SST flag are needed; failing either one shows the
            // unauthorized view.
            if (CheckAuthorization((int)CommonPrivileges.ViewModuelsGrid) == false || CurrentUser.IsSST == false)
            {
                return View(UnAuthorized);
            }
            return View();
        }
        /// <summary>
        /// To get all App Module  for kendo grid
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ActionResult AppModule_Read([DataSourceRequest] DataSourceRequest request)
        {
            AppModuleRepository localizationRepository = new AppModuleRepository(ConnectionString, CurrentLanguage);

            // ToDataSourceResult applies the grid's paging, sorting and filtering carried in
            // request to what GetAll returns. AllowGet is needed because MVC otherwise refuses
            // JSON on GET requests.
            return Json(localizationRepository.GetAll().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// GET: Save Partial ,and loads the given ID data to it 
        /// </summary>
        /// <param name="id">Id of the App Module to be updated in edit mode, and ignored in add mode</param>
        /// <returns>The add/Edit modal to be loaded for the requesting user to input the new App Module data</returns>
        public ActionResult Save(int? id)
        {
            CommonPrivileges previlge = CommonPrivileges.ModuelsPopupEdit;
            if (CheckAuthorization((int)previlge) == false || CurrentUser.IsSST == false)
            {
                return View(UnAuthorized);
            }
            AppModuleRepository localizationRepository = new AppModuleRepository(ConnectionString, CurrentLanguage);
            // A null id becomes 0, so the form opens for a new module; a positive id loads that
            // record for editing.
            AppModuleModel localizationModel = localizationRepository.GetById(id ?? 0);
            // Ajax calls get only the partial for the popup, while direct navigation gets the full
            // page.
            if (Request.IsAjaxRequest())
                return PartialView(localizationModel);
            else
                return View(localizationModel);
        }
        /// <summary>
        /// Post: Post the add/edit model single result to the database
        /// </summary>
        /// <param name="model">AppModuleModel that contians all the add/edit model req</param>
        /// <returns>Json result</returns>
        [HttpPost]
        public ActionResult Save(AppModuleModel model)
        {
            if (CheckAuthorization((int)CommonPrivileges.ModuelsPopupAdd) == false || CurrentUser.IsSST == false)
            {
                return View(UnAuthorized);
            }
            if (!ModelState.IsValid)
                return Json(new { isSuccess = false, message = GetModelError() });

            AppModuleRepository appMosuleRepo = new AppModuleRepository(ConnectionString, CurrentLanguage);

            // Get Old Entity
            var mdlEdit = model.AppModuleCode > 0;
            AppModuleModel oldEntity = null;
            // The old record is read only when editing with auditing on; left null, it later marks
            // the log entry as an insert.
            if (mdlEdit && AppSettings.AuditingDataEnabled)
            {
                oldEntity = appMosuleRepo.GetById(model.AppModuleCode);
            }
            try
            {
                if (model.AppModuleCode > 0)
                {
                    appMosuleRepo.Edit(model);
                }
                else
                {
                    appMosuleRepo.Add(model);
                }
                bool isSuccess;
                string message;
                // The repository reports success through OperationResult, not a return value; 0 or
                // below is treated as a failed save.
                if (appMosuleRepo.OperationResult > 0)
                {
                    isSuccess = true;
                    message = ValidationMessageRes.SaveSuccess;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        // The record is reread after saving so the audit log holds what is stored,
                        // not just what was posted.
                        var newEntity = appMosuleRepo.GetById(model.AppModuleCode);
                        LogDataSave(newEntity, oldEntity);
                    }
                }
                else
                {
                    isSuccess = false;
                    message = ValidationMessageRes.SaveFailed;
                }
                return Json(new { isSuccess, message });
            }
            catch (Exception ex)
            {
                // The exception goes to the log and the client gets the general error message
                // below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, "Save  App Module Error");
            }
            return Json(new { isSuccess = false, message = ValidationMessageRes.GeneralError });
        }
        /// <summary>
        /// Log save operation
        /// </summary>
        /// <param name="newEntity"></param>
        private void LogDataSave(AppModuleModel newEntity, AppModuleModel oldEntity)
        {
            // Request, user code and both connection strings are read here on the request thread
            // and captured by the lambda, so the background thread doesn't touch controller state.
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new System.Threading.Thread(t =>
            {
                LoggingModel log = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = (oldEntity == null) ? "Inserting App Module " : "Updating App Module",
                    RemarksAr = (oldEntity == null) ? "إضافة وحدة التطبيق " : "تعديل وحدة التطبيق",
                    AuditType = (oldEntity == null) ? AuditTypes.ADD : AuditTypes.EDIT
                };

                LogAsync(request, userCode, SystemMenus.AppModules, new System.Collections.Generic.List<LoggingModel> { log }, connectionString, loggingConnectionString);
            })
            { IsBackground = true };
            // As a background thread it won't keep the process alive, and the JSON reply returns
            // without waiting for the log write.
            thread.Start();
        }

        /// <summary>
        /// Get all app modules, output cached
        /// </summary>
        /// <returns></returns>
        [OutputCache(Duration = 60)]
        public JsonResult GetAppModules()
        {
            // OutputCache serves the same JSON for 60 seconds, so module changes can take up to a
            // minute to show here.
            AppModuleRepository repo = new AppModuleRepository(ConnectionString, CurrentLanguage);
            var modules = repo.GetAppModules();
            return Json(modules, JsonRequestBehavior.AllowGet);
        }
    }
}
