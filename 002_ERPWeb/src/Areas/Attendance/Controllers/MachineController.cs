/*
 * Serves the machine configuration screens of the attendance area: a Kendo grid read, an edit form
 * that arrives with audit fields already stamped, and JSON actions that save or delete a machine
 * through BLL.Personal.MachineRepository. Each action builds its own repository from the
 * controller's connection string and current language. When AppSettings.AuditingDataEnabled is on,
 * Save and Delete read the stored record before changing it. Only after a successful change do
 * they pass that record to LogDataSave or LogDataDelete, which write the audit entry on a
 * background thread so the JSON response does not wait for it.
 */
using BLL.Base;
using ERPWeb.Controllers;
using ERPWeb.Models;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Attendance;
using Models.Base;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Attendance.Controllers
{
    using Models = global::Models;
    public class MachineController : BaseController
    {


        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }



        [SSTAuthorizationActionFilterBefore]
        public ActionResult Machine_Read([DataSourceRequest]DataSourceRequest request)
        {
            BLL.Personal.MachineRepository repository = new BLL.Personal.MachineRepository(ConnectionString, CurrentLanguage);
            // Loads every machine, then Kendo's ToDataSourceResult applies the grid's paging,
            // sorting and filtering to that list in memory.
            return Json(repository.GetAll().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }


        [SSTAuthorizationActionFilterBefore]
        public ActionResult Save(int? id)
        {
            MachineModel model;            
            BLL.Personal.MachineRepository repository = new BLL.Personal.MachineRepository(ConnectionString, CurrentLanguage);

            // Audit stamps use the value GetClientDateTime derives from the current UTC time, not
            // the server's local clock.
            DateTime dtNow = GetClientDateTime(DateTime.UtcNow);
            // A given id means editing: the stored machine is loaded and marked as modified by the
            // current user. Without an id, a blank model is marked as created.
            if (id != null)
            {
                model = repository.GetById(id.Value);

                model.Audit_ModifiedBy = CurrentUser.UserCode;
                model.Audit_ModificationDate = dtNow;
            }
            else
            {
                model = new MachineModel();
                model.Audit_CreatedBy = CurrentUser.UserCode;
                model.Audit_CreationDate = dtNow;
            }

            // Ajax calls get the form as a partial view without the layout, while a normal request
            // gets the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }        

        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public ActionResult Save(MachineModel model)
        {            
            // Invalid input returns before any database work, with the model errors as the
            // response text.
            if (!ModelState.IsValid)
                return Json(new { success = false, responseText = GetModelError() });

            MachineModel oldEntity = null;

            // The stored state is read before the edit, and only when editing with auditing on, so
            // the log can hold the record as it was. For a new machine oldEntity stays null, which
            // later marks the log entry as an insert.
            if (model.MachineCode != null && AppSettings.AuditingDataEnabled)
            {
                BLL.Personal.MachineRepository repo = new BLL.Personal.MachineRepository(ConnectionString, CurrentLanguage);
                oldEntity = repo.GetById(model.MachineCode.Value);
            }

            try
            {
                using (BLL.Personal.MachineRepository repository = new BLL.Personal.MachineRepository(ConnectionString, CurrentLanguage))
                {
                    if (model.MachineCode != null)
                    {
                        repository.Edit(model);
                    }
                    else
                    {
                        // Add returns the new key, and writing it back into the model gives
                        // LogDataSave a code to reload the inserted row.
                        model.MachineCode = repository.Add(model);
                    }

                    bool success;
                    string message;

                    // Zero counts as success here; only a negative OperationResult reports
                    // SaveFailed.
                    if (repository.OperationResult >= 0)
                    {
                        success = true;
                        message = Models.Base.Resources.ValidationMessageRes.SaveSuccess;
                    }
                    else
                    {
                        success = false;
                        message = Models.Base.Resources.ValidationMessageRes.SaveFailed;
                    }

                    // Auditing runs only after a successful save, so a failed save leaves no log
                    // entry.
                    if (success && AppSettings.AuditingDataEnabled)
                    {
                        LogDataSave(model.MachineCode.Value, oldEntity);
                    }

                    return Json(new { success = success, responseText = message });
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and falls through to the GeneralError response below
                // instead of reaching the client.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Machine Error");
            }

            return Json(new { success = false, responseText = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }
        private void LogDataSave(int machineCode, MachineModel oldEntity)
        {
            // The request, user code and connection strings are read here on the request thread
            // and captured by the delegate, because the background thread may run after the action
            // has returned.
            HttpRequestBase requestBase = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string conString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            Thread myThread = new Thread(delegate (object t)
            {
                BLL.Personal.MachineRepository repository = new BLL.Personal.MachineRepository(conString, CurrentLanguage);
                // The machine is read back from the database, so the log's new entity is the
                // stored state after the save.
                MachineModel obj = repository.GetById(machineCode);

                LoggingModel log = new LoggingModel();
                log.NewEntity = obj;
                log.OldEntity = oldEntity;
                // A null oldEntity means an insert, so the remarks in both languages and the
                // AuditType take the add variants; otherwise they take the edit variants.
                log.Remarks = oldEntity == null ? "Inserting new Machine " : "Updating Machine ";
                log.RemarksAr = oldEntity == null ? "إضافة ماكينة" : "تعديل ماكينة";
                log.AuditType = oldEntity == null ? AuditTypes.Add : AuditTypes.Edit;

                this.LogAsync(requestBase, userCode, SystemMenus.MachineConfiguration, new List<LoggingModel>() { log }, conString, loggingConnectionString);
            });
            // Marked as a background thread so a pending log write does not keep the process from
            // shutting down.
            myThread.IsBackground = true;
            myThread.Start();
        }


        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Delete(Int32 id)
        {

            try
            {
                BLL.Personal.MachineRepository repository = new BLL.Personal.MachineRepository(ConnectionString, CurrentLanguage);

                MachineModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    // The record must be read before Delete, since afterwards it no longer exists
                    // to be logged.
                    oldEntity = repository.GetById(id);
                }

                repository.Delete(id);

                bool success;
                string message;

                // Unlike Save, only a positive OperationResult counts as a successful delete; zero
                // reports DeleteFailed.
                if (repository.OperationResult > 0)
                {
                    success = true;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    success = false;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteFailed;
                }

                if (success && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }

                return Json(new { success = success, responseText = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Machine Error");
            }

            return Json(new { success = false, responseText = Models.Base.Resources.ValidationMessageRes.GeneralError });

        }

        /// <summary>
        /// Builds a delete audit entry that holds only the old entity, with no new one, and writes
        /// it on a background thread after capturing request data on the request thread, as
        /// LogDataSave does.
        /// </summary>
        private void LogDataDelete(MachineModel oldEntity)
        {
            HttpRequestBase requestBase = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string conString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;

            Thread myThread = new Thread((object t) =>
            {
                LoggingModel log = new LoggingModel();
                log.OldEntity = oldEntity;
                log.Remarks = "Removing Machine";
                log.RemarksAr = "حذف ماكينة";
                log.AuditType = AuditTypes.Delete;

                this.LogAsync(requestBase, userCode, SystemMenus.MachineConfiguration, new List<LoggingModel>() { log }, conString, loggingConnectionString);
            });
            myThread.IsBackground = true;
            myThread.Start();
        }

        public JsonResult GetMachines()
        {
            BLL.Personal.MachineRepository Obj = new BLL.Personal.MachineRepository(ConnectionString, CurrentLanguage);
            // Returns every machine as plain JSON, without Kendo's paging envelope.
            List<MachineModel> result = Obj.GetAll();
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
