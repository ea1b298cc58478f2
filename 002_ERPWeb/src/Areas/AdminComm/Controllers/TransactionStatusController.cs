/*
 * Manages transaction status records: a grid read, a Save form and optional audit logging. The
 * Save GET loads an existing record by id, or creates a new one that is visible by default. The
 * Save POST validates the model, calls the repository's Edit and reports success through
 * OperationResult as JSON. With data auditing enabled, the POST reads the old record before the
 * edit. After a successful edit it hands that record to LogDataSave, which reloads the saved
 * record on a background thread and writes an insert or update log entry.
 */
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using ERPWeb.Helper;
using ERPWeb.Models;
using System.Collections.Generic;
using System.Web.Mvc;
using AutoMapper;
using System;
using System.Web;
using System.Threading;
using static BLL.Base.LogInterface;

using Models.Attendance;
using Models.AdminComm;
using BLL.AdminComm;
using ERPWeb.Controllers;
using Models.Common;
using Models.SSTWebClients;
using Models.Logging;
using Models.WorkFlow;
using Models.Base;
using Models.Base.Resources;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    public class TransactionStatusController : BaseController
    {
        #region Index
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.TransactionStatus))
            {
                return View(UnAuthorized);
            }
            
            return View();
        }
        #endregion
        #region TransactionStatus Read
        public ActionResult TransactionStatus_Read([DataSourceRequest] DataSourceRequest request)
        {
            var repo = new TransactionStatusRepository(ConnectionString, CurrentLanguage);

            // All statuses are returned, paged according to the grid's request.
            var response = repo.GetAll(ConvertDataSourceRequestToPagingRequest(request));
            var ds = new DataSourceResult
            {
                Data = response.Items,
                Total = response.Count
            };
            return Json(ds, JsonRequestBehavior.AllowGet);
        }
        #endregion
        #region Save
        public ActionResult Save(int? id)
        {
            var authority = AdminCommPrivileges.TransactionStatus_Save;
            if (!CheckAuthorization((int)authority))
            {
                return View(UnAuthorized);
            }

            TransactionStatusModel TransactionStatus;
            var repo = new TransactionStatusRepository(ConnectionString, CurrentLanguage);
            // With an id the form edits that record. Without one it gets a blank model that starts
            // visible, so a new status is visible unless the user clears the flag.
            if (id.HasValue)
            {
                TransactionStatus = repo.GetById(id.Value);
            }
            else
            {
                TransactionStatus = new TransactionStatusModel();
                TransactionStatus.IsVisible = true;
            }
            // Ajax calls get only the partial form, for use inside a popup. Direct navigation gets
            // the full page.
            if (Request.IsAjaxRequest()) return PartialView(TransactionStatus);
            return View(TransactionStatus);
        }
        [HttpPost]
        public ActionResult Save(TransactionStatusModel model)
        {
            if (!CheckAuthorization(2072))
            {
                return View(UnAuthorized);
            }

            // An invalid model saves nothing and returns the model errors as the message.
            if (!ModelState.IsValid)
            {
                return Json(new { success = false, msg = GetModelError() });
            }
            try
            {
                var repo = new TransactionStatusRepository(ConnectionString, CurrentLanguage);


                // The old copy is read only for an existing code with auditing on. It stays null
                // for an insert, and LogDataSave uses that null to pick insert or update.
                TransactionStatusModel oldObj = null;
                if (model.TransactionStatusCode.HasValue && AppSettings.AuditingDataEnabled)
                {
                    oldObj = repo.GetById(model.TransactionStatusCode.Value);
                }

                
                // The same Edit call is made whether or not the model has a code.
                repo.Edit(model);

                bool isSuccess;
                string saveMsg;
                // Any OperationResult of zero or below is reported as SaveFailed.
                if (repo.OperationResult > 0)
                {
                    isSuccess = true;
                    saveMsg = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    isSuccess = false;
                    saveMsg = ValidationMessageRes.SaveFailed;
                }

                if (isSuccess && AppSettings.AuditingDataEnabled)
                {
                    // If the model's code is still null after Edit, GetValueOrDefault passes 0 as
                    // the code to reload.
                    LogDataSave(model.TransactionStatusCode.GetValueOrDefault(), oldObj);
                }

                return Json(new { success = isSuccess, msg = saveMsg });
            }
            catch (Exception ex)
            {
                // The exception is only logged. Control then falls through to the GeneralError
                // response.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Transaction Status Error");
            }
            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }
        #endregion

        #region logging
        private void LogDataSave(int transactionStatusCode, TransactionStatusModel oldEntity)
        {
            // These request-bound values are read here on the request thread, before the logging
            // thread starts, because that thread may run after the action has returned.
            // CurrentLanguage is the exception and is read inside the thread.
            var baseContext = HttpContext;
            var request = baseContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var thread = new Thread((t) =>
            {
                var repo = new TransactionStatusRepository(connectionString, CurrentLanguage);
                // The record is read again after the save, so the log holds its stored state next
                // to the copy taken before the edit.
                var newEntity = repo.GetById(transactionStatusCode);

                var log = new LoggingModel();
                log.NewEntity = newEntity;
                log.OldEntity = oldEntity;
                // A null old entity produces insert remarks in English and Arabic plus InsertNew.
                // Otherwise the remarks and type describe an update.
                log.Remarks = oldEntity == null ? "Inserting new Status for Transaction" : "Updating Transaction Status";
                log.RemarksAr = oldEntity == null ? "إضافة حالة جديدة للمعاملة" : "تعديل حالة المعاملة";
                log.AuditType = oldEntity == null ? AuditTypes.InsertNew : AuditTypes.Update;

                LogAsync(request, userCode, SystemMenus.ManageTransactionStatus, new List<LoggingModel> { log }, connectionString, loggingConnectionString);
            });

            // A background thread does not keep the process alive, and the JSON response does not
            // wait for logging to finish.
            thread.IsBackground = true;
            thread.Start();
        }
        #endregion
    }
}
