/*
 * Lists, adds, edits and deletes report filter parameter settings. Index loads the lookup tables
 * and category types the editor needs; the grid reads every parameter; the Save and Delete posts
 * change one parameter and report the outcome as a success flag with a message. When data auditing
 * is enabled, the entity's state before and after the change is captured and written to the audit
 * log on a background thread, so the response is not held up by logging.
 */
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using BLL.Common;
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using Models.Common;
using Models.Common.Resources;
using Models.Base;
using Models.Base.Resources;
using BLL.Base;
using System.Threading;
using ERPWeb.Helper;
using BLL.WorkFlow;
using Models.Recruitment;
using Models.AdminComm;
using SSTWebClients;
using Models.SSTWebClients;
using ERPWeb.Helper;


namespace ERPWeb.Controllers
{
    public class ReportSettingFilterController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization(SystemScreens.ReportSettingFilter))
                return View(UnAuthorized);


            var reportsRepository = new ReportsRepository(ConnectionString, CurrentLanguage);
            // Lookup tables and category types are passed through ViewBag for the editor's
            // dropdowns.
            ViewBag.LookupTables = reportsRepository.GetAllLookupTable();

            ViewBag.CategoryTypes = CommonHelper.GetCategoryType();

            return View();
        }

        public ActionResult ReportSettingFilter_Read([DataSourceRequest] DataSourceRequest request)
        {
            var work = new ReportSettingFilterRepository(ConnectionString, CurrentLanguage);
            return Json(work.GetAll().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult Save(int? id)
        {
            ParameterModel model;
            var work = new ReportSettingFilterRepository(ConnectionString, CurrentLanguage);

            // With no id a blank model is returned, so the same form serves both add and edit.
            if (id.HasValue)
                model = work.GetById(id.Value);
            else
                model = new ParameterModel();

            // Ajax requests receive only the partial view, for example when the form opens inside
            // a popup.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }


        [HttpPost]
        public ActionResult Save(ParameterModel model)
        {
            if (!ModelState.IsValid)
                return Json(new Tuple<bool, string>(false, GetModelError()));
            var work = new ReportSettingFilterRepository(ConnectionString, CurrentLanguage);
            // A missing ParameterCode marks an insert; a present one marks an update.
            var isNew = !model.ParameterCode.HasValue;
            ParameterModel oldEntity = null;
            // The old state is read before the edit so the audit log can compare it with the saved
            // state; inserts have no old state.
            if (!isNew && AppSettings.AuditingDataEnabled)
                oldEntity = work.GetById(model.ParameterCode.Value);

            try
            {
                bool isSuccess;
                string message;
                if (!isNew)
                    work.Edit(model);
                else
                    model.ParameterCode = work.Add(model);

                // Success is judged by the repository's OperationResult set by Edit or Add, not by
                // a return value.
                if (work.OperationResult > 0)
                {
                    isSuccess = true;
                    message = ValidationMessageRes.SaveSuccess;

                    if (AppSettings.AuditingDataEnabled)
                    {
                        // The entity is re-read from the database so the audit log records what
                        // was actually stored.
                        var newEntity = work.GetById(model.ParameterCode.GetValueOrDefault());
                        LogDataSave(newEntity, oldEntity);
                    }
                }
                else
                {
                    isSuccess = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                return Json(new Tuple<bool, string>(isSuccess, message));
            }
            catch (Exception ex)
            {

                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Add Work Setting Error", false);
            }

            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        private void LogDataSave(ParameterModel newEntity, ParameterModel oldEntity)
        {
            // Request data, user code and connection strings are read into locals while the
            // request is being handled, and the thread works only with those values.
            var request = HttpContext.Request;
            var currentUserCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var thread = new Thread(t =>
            {
                var log = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? "Inserting Report Setting Filter " : "Updating Report Setting Filter",
                    RemarksAr = oldEntity == null ? "إضافة اعداد فلاتر التقرير " : "تعديل اعداد فلاتر التقرير",
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                };

                LogAsync(request, currentUserCode, SystemMenus.ReportSettingFilter, new List<LoggingModel> { log }, connectionString, loggingConnectionString);
            });

            // A background thread does not keep the process running if it is shutting down.
            thread.IsBackground = true;
            thread.Start();
        }


        [HttpPost]
        public ActionResult Delete(int id)
        {
            var work = new ReportSettingFilterRepository(ConnectionString, CurrentLanguage);

            ParameterModel oldEntity = null;
            // The entity is read before deletion because afterwards it no longer exists to log.
            if (AppSettings.AuditingDataEnabled)
            {
                oldEntity = work.GetById(id);
            }

            try
            {
                work.Delete(id);
                bool isSuccess;
                string message;
                if (work.OperationResult > 0)
                {
                    isSuccess = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else if(work.OperationResult == -1)
                {
                    isSuccess = false;
                    message = ReportSettingFilterRes.ThisParameterIsrelatedtoAnotherData;
                }
                else
                {
                    isSuccess = false;
                    message = ValidationMessageRes.DeleteFailed;
                }

                // Only successful deletes are audited.
                if (isSuccess && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }
                return Json(new Tuple<bool, string>(isSuccess, message));
            }
            catch (Exception ex)
            {

                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Report Setting Filter", false);
            }

            return Json(new Tuple<bool, string>(false, ValidationMessageRes.GeneralError));
        }

        private void LogDataDelete(ParameterModel oldEntity)
        {
            var request = HttpContext.Request;
            var currentUserCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            // Records the deleted entity as the old state with no new state, on a background
            // thread like the save log.
            var thread = new Thread(t =>
            {
                string remark = "Removing  Report Setting Filter";
                string remarkAr = "حذف  اعداد فلاتر التقرير ";

                var actions = new List<LoggingModel>
                {
                    new LoggingModel
                    {
                        OldEntity = oldEntity,
                        Remarks = remark,
                        RemarksAr = remarkAr,

                        AuditType = AuditTypes.Delete
                    }
                };
                LogAsync(request, currentUserCode, SystemMenus.ReportSettingFilter, actions, connectionString, loggingConnectionString);
            });

            thread.IsBackground = true;
            thread.Start();
        }

    }
}
