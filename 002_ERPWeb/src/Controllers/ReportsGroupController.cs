/*
 * Serves report group maintenance: a Kendo grid read, a create/edit form, save and delete
 * endpoints that answer with a JSON result/message pair, and a list returned as plain JSON. Save
 * and Delete go through ReportsGroupRepository and treat the operation as successful when its
 * OperationResult is above zero. When AppSettings.AuditingDataEnabled is on, the stored entity is
 * read before the change. The change is then recorded on a background thread by LogDataSave or
 * LogDataDelete, so the response does not wait for logging.
 */
using BLL.Base;
using BLL.Common;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    using Models = global::Models;
    public class ReportsGroupController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            return View();
        }


        /// <summary>
        /// GetAll loads the full list, and ToDataSourceResult pages, sorts and filters it in memory
        /// for the grid.
        /// </summary>
        public ActionResult ReportGroup_Read([DataSourceRequest] DataSourceRequest request)
        {
            ReportsGroupRepository repo = new ReportsGroupRepository(ConnectionString, CurrentLanguage);
            var result = repo.GetAll();
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// A value loads the existing group for editing, and no value gives an empty model for
        /// creation. Ajax requests get only the partial view, while other requests get the full
        /// page.
        /// </summary>
        public ActionResult Save(int? id)
        {
            ReportsGroupModel model;
            ReportsGroupRepository repo = new ReportsGroupRepository(this.ConnectionString, CurrentLanguage);
            if (id.HasValue)
            {
                model = repo.GetById(id.Value);
            }
            else
            {
                model = new ReportsGroupModel();
            }

            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }

            return View(model);
        }
        [HttpPost]
        public ActionResult Save(ReportsGroupModel model)
        {
            // Validation errors stop the save before any repository call.
            if (!ModelState.IsValid)
                return Json(new { result = false, message = GetModelError() });

            // A posted ReportGroupCode marks edit mode. A new group has no code until Add returns
            // one.
            bool isEditMode = model.ReportGroupCode.HasValue;
            ReportsGroupModel oldEntity = null;
            ReportsGroupRepository repo = new ReportsGroupRepository(this.ConnectionString, CurrentLanguage);

            // The previous state is read before Edit overwrites it, and only when auditing needs
            // it, so oldEntity stays null for inserts and whenever auditing is off.
            if (isEditMode && AppSettings.AuditingDataEnabled)
            {
                oldEntity = repo.GetById(model.ReportGroupCode.Value);
            }

            try
            {
                // The code returned by Add is written back into the model so the audit log below
                // can reload the new row by that code.
                if (model.ReportGroupCode.HasValue)
                    repo.Edit(model);
                else
                    model.ReportGroupCode = repo.Add(model);
                bool result;
                string message;

                // Success is judged by OperationResult, not by the absence of an exception, and
                // auditing runs only after a successful save.
                if (repo.OperationResult > 0)
                {
                    result = true;
                    message = Models.Base.Resources.ValidationMessageRes.SaveSuccess;

                    if (AppSettings.AuditingDataEnabled)
                    {
                        LogDataSave(model.ReportGroupCode.Value, oldEntity);
                    }
                }
                else
                {
                    result = false;
                    message = Models.Base.Resources.ValidationMessageRes.SaveFailed;
                }
                return Json(new { result = result, message = message });
            }
            catch (Exception ex)
            {
                // The error is logged and falls through to the GeneralError response below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Reports Group Error", false);
            }

            return Json(new { result = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            try
            {
                ReportsGroupRepository repo = new ReportsGroupRepository(ConnectionString, CurrentLanguage);
                ReportsGroupModel oldEntity = null;
                // The entity is captured before Delete runs, while it can still be read, so the
                // removal log can hold its last state.
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntity =repo.GetById(id);
                }
                repo.Delete(id);
                bool result;
                string message;
                if (repo.OperationResult > 0)
                {
                    result = true;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    result = false;
                    message = Models.Base.Resources.ValidationMessageRes.DeleteFailed;
                }

                // Logging happens only for a delete that reported affected rows.
                if (result && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);

                }
                return Json(new { result = result, message = message });
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Delete Report Group  Error", false);
            }

            return Json(new { result = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }



        /// <summary>
        /// The request, user code and both connection strings are read here on the request thread
        /// and captured by the lambda for use on the background thread. The thread re-reads the
        /// group from the database, so NewEntity holds what was actually stored.
        /// </summary>
        private void LogDataSave(int ReportsGroupCode, ReportsGroupModel oldEntity)
        {
            var tlRequest = HttpContext.Request;
            int userId = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;
            Thread logThread = new Thread(t =>
            {
                ReportsGroupRepository repo = new ReportsGroupRepository(connectionString, CurrentLanguage);
                ReportsGroupModel newEntity = repo.GetById(ReportsGroupCode);
                // A null oldEntity means an insert, which gives the Add audit type and the
                // inserting remarks; otherwise the type is Modify. For example, editing group 7
                // with auditing on records the old and the reloaded entity of group 7 as Modify.
                string remarks =
                    oldEntity == null ? "Inserting Reports Group " : "Updating Reports Group";
                string remarksAr =
                    oldEntity == null ? " اضافة مجموعة التقارير": "تعديل مجموعة التقارير";
                List<LoggingModel> log = new List<LoggingModel>()
                    {new LoggingModel() {OldEntity = oldEntity, NewEntity = newEntity, Remarks = remarks,RemarksAr = remarksAr, AuditType = oldEntity == null ? AuditTypes.Add : AuditTypes.Modify}};
                LogAsync(tlRequest, userId, SystemMenus.ReportsGroup, log, connectionString, loggingConnectionString);
            });
            // A background thread does not keep the process alive, and the action returns without
            // waiting for it.
            logThread.IsBackground = true;
            logThread.Start();
        }
        /// <summary>
        /// This uses the same capture-then-thread pattern as LogDataSave, but there is no new
        /// entity: only the pre-delete state is logged, with the Remove audit type.
        /// </summary>
        private void LogDataDelete(ReportsGroupModel oldEntity)
        {
            var tlRequest = HttpContext.Request;
            int userId = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;
            Thread logThread = new Thread(t =>
            {
                string remarks = "Removing Reports Group" ;
                string remarksAr = "حذف مجموعة التقارير";
                List<LoggingModel> log = new List<LoggingModel>()
                    {new LoggingModel() {OldEntity = oldEntity, Remarks = remarks,RemarksAr =remarksAr, AuditType = AuditTypes.Remove}};
                LogAsync(tlRequest, userId, SystemMenus.ReportsGroup, log, connectionString, loggingConnectionString);
            });
            logThread.IsBackground = true;
            logThread.Start();
        }
        /// <summary>
        /// Returns the repository list serialized as it is, without ToDataSourceResult, so no Kendo
        /// paging or sorting is applied.
        /// </summary>
        public JsonResult GetReportsGroup()
        {
            var repo = new ReportsGroupRepository(ConnectionString, CurrentLanguage);
            var list = repo.GetReportsGroup();
            return Json(list, JsonRequestBehavior.AllowGet);
        }

    }
}
