/*
 * Handles notes attached to a transaction: showing the note form, listing notes for a grid, and
 * adding or editing a note with optional audit logging. Index and the GET Save both build a
 * TransactionNotesModel and render the same Index view, as a partial view for AJAX calls.
 * TransactionNotes_Read feeds a Kendo grid from TransactionNotesRepository. The POST Save adds or
 * edits a note through the repository and judges success by its OperationResult. When auditing is
 * on, it hands the before and after states to LogDataSave, which writes the log on a background
 * thread.
 */
namespace ERPWeb.Areas.AdminComm.Controllers
{
    using ERPWeb.Controllers;
    using ERPWeb.Helper;
    using global::Models.AdminComm;
    using global::Models.Base;
    using BLL.AdminComm;
    using BLL.Base;
    using Kendo.Mvc.Extensions;
    using Kendo.Mvc.UI;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Web;
    using System.Web.Mvc;

    public class TransactionNotesController : BaseController
    {
        #region - Index -
        public ActionResult Index(int transactionCode, int sourcePage)
        {
            // Either authority 2112 or 2113 is enough, and the same pair guards both Save actions.
            if (!CheckAuthorization(2112) && !CheckAuthorization(2113))
                return View(UnAuthorized);

            // A new note is stamped with the client's local time and its Hijri equivalent.
            var now = GetClientDateTime(DateTime.UtcNow);
            TransactionNotesModel model = new TransactionNotesModel
            {
                TransactionCode = transactionCode,
                SourcePage = sourcePage,
                CreatedBy = CurrentUser.UserCode,
                CreationDate = now,
                CreationDateHijri = DateUtilities.ConvertDateToHijri(now)
            };

            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }

            return View(model);
        }
        #endregion

        #region - TransactionNotes_Read -
        public ActionResult TransactionNotes_Read([DataSourceRequest] DataSourceRequest request, int transactionCode)
        {
            TransactionNotesRepository transactionNotesRepository = new TransactionNotesRepository(ConnectionString, CurrentLanguage);
            // Notes are fetched for this transaction and the current user; ToDataSourceResult then
            // applies the grid's paging, sorting and filtering to them.
            var transactionNotes = transactionNotesRepository.GetTransactionNotes(transactionCode, CurrentUser.UserCode);
            return Json(transactionNotes.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region - Show -
        public ActionResult Save(int? transactionNoteCode, int? transactionCode, int? sourcePage)
        {
            if (!CheckAuthorization(2112) && !CheckAuthorization(2113))
                return View(UnAuthorized);

            TransactionNotesModel model = new TransactionNotesModel();
            // With a note code, the form is filled from the stored note and keeps its original
            // creation dates. The transaction code and source page still come from the request,
            // and a missing one becomes 0.
            if (transactionNoteCode != null)
            {
                TransactionNotesRepository transactionNotesRepository = new TransactionNotesRepository(ConnectionString, CurrentLanguage);
                TransactionNotesModel transactionNotesModel = transactionNotesRepository.GetById(transactionNoteCode.Value);
                model = new TransactionNotesModel
                {
                    TransactionCode = transactionCode.GetValueOrDefault(),
                    SourcePage = sourcePage.GetValueOrDefault(),
                    CreatedBy = CurrentUser.UserCode,
                    CreationDate = transactionNotesModel.CreationDate,
                    CreationDateHijri = transactionNotesModel.CreationDateHijri,
                    TransactionNoteCode = transactionNotesModel.TransactionNoteCode,
                    Note = transactionNotesModel.Note
                };

            }
            else
            {
                var now = GetClientDateTime(DateTime.UtcNow);
                model = new TransactionNotesModel
                {
                    TransactionCode = transactionCode.GetValueOrDefault(),
                    SourcePage = sourcePage.GetValueOrDefault(),
                    CreatedBy = CurrentUser.UserCode,
                    CreationDate = now,
                    CreationDateHijri = DateUtilities.ConvertDateToHijri(now)
                };
            }

            if (Request.IsAjaxRequest())
            {
                return PartialView("Index", model);
            }

            return View("Index", model);
        }
        #endregion

        #region - Save -
        [HttpPost]
        public ActionResult Save(TransactionNotesModel model)
        {
            if (!CheckAuthorization(2112) && !CheckAuthorization(2113))
                return View(UnAuthorized);

            if (!ModelState.IsValid)
            {
                return Json(new { success = false, message = GetModelError() });
            }

            try
            {
                TransactionNotesRepository transactionNotesRepository = new TransactionNotesRepository(ConnectionString, CurrentLanguage);

                TransactionNotesModel oldEntity = null;
                // The stored version is read before Edit changes it, and only when auditing is
                // enabled, so the log can show old and new values. For a new note, oldEntity stays
                // null.
                if (model.TransactionNoteCode.HasValue && AppSettings.AuditingDataEnabled)
                {
                    oldEntity = transactionNotesRepository.GetById(model.TransactionNoteCode.Value);
                }

                if (model.TransactionNoteCode.HasValue)
                {
                    transactionNotesRepository.Edit(model);
                }
                else
                {
                    // Add returns the new key, which is kept on the model so the audit log can
                    // reload the saved note.
                    model.TransactionNoteCode = transactionNotesRepository.Add(model);
                }


                bool Success;
                String Message;
                // The repository reports through OperationResult: anything above zero counts as
                // saved, and zero or less counts as failed.
                if (transactionNotesRepository.OperationResult > 0)
                {
                    Success = true;
                    Message = global::Models.Base.Resources.ValidationMessageRes.SaveSuccess;

                }
                else
                {
                    Success = false;
                    Message = global::Models.Base.Resources.ValidationMessageRes.SaveFailed;
                }


                // Logging runs only after a successful save. An exception anywhere above is
                // written to the error log and returned as a general error.
                if (Success && AppSettings.AuditingDataEnabled)
                {
                    LogDataSave(model.TransactionNoteCode.GetValueOrDefault(), model.SourcePage, oldEntity);
                }

                return Json(new { success = Success, message = Message });
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Error, "Save Transaction Notes Error");
                return Json(new { success = false, message = global::Models.Base.Resources.ValidationMessageRes.GeneralError });
            }
        }
        #endregion

        #region - LogDataSave -
        /// <summary>
        /// The request, user code and connection strings are copied into locals before the thread
        /// starts, so the worker uses these captured values instead of reading controller
        /// properties while it runs.
        /// </summary>
        private void LogDataSave(int transactionNoteCode, int sourcePage, TransactionNotesModel oldEntity)
        {
            HttpRequestBase request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;
            string connectionString = ConnectionString;
            string loggingConnectionString = LoggingConnectionString;
            Thread thread = new Thread(delegate ()
            {
                TransactionNotesRepository transactionNotesRepository = new TransactionNotesRepository(connectionString, CurrentLanguage);
                // The note is read again on the worker so that NewEntity reflects what was
                // actually stored. AuditType is Add when there was no prior version and Modify
                // otherwise.
                TransactionNotesModel entity = transactionNotesRepository.GetById(transactionNoteCode);
                LoggingModel log = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = entity,
                    Remarks = "Add Transaction Note",
                    RemarksAr = "إضافة ملاحظة للمعاملة",
                    AuditType = (oldEntity is null) ? AuditTypes.Add : AuditTypes.Modify,
                };

                // Only the TransactionsSent source page maps to the sent menu; every other value
                // is logged under TransactionsReceived.
                SystemMenus systemMenus = (sourcePage == (int)UserSourcePages.SourcePage.TransactionsSent) ? SystemMenus.TransactionsSent : SystemMenus.TransactionsReceived;

                LogAsync(request, userCode, systemMenus, new List<LoggingModel>() { log }, connectionString,
                          loggingConnectionString);
            });
            // A background thread does not keep the process alive, and the action returns without
            // waiting for the log to be written.
            thread.IsBackground = true;
            thread.Start();
        }
        #endregion

    }
}
