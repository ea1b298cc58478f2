/*
 * Serves the web screens for employee transactions: a paged grid, create and edit with file
 * attachments, delete, close, and a routed workflow. In that workflow a transaction is sent to a
 * user, accepted onward, returned for changes and resubmitted. Each write checks a privilege, then
 * runs its database steps and a notification row inside one TransactionScope that completes only
 * when every step reports an OperationResult above zero. The email to the single recipient is
 * queued after that scope. When AppSettings.AuditingDataEnabled is set, the state is read before
 * and after the write, and a background thread passes both to LogAsync. Attachments live in a
 * per-transaction folder named by the code padded to seven digits, and file paths are checked with
 * IsPathInsideFolder before they are read or copied.
 */
namespace ERPWeb.Areas.AdminComm.Controllers
{
    #region Using

    using System;
    using ERPWeb.Controllers;
    using BLL.AdminComm;
    using global::Models.AdminComm;
    using System.Web;
    using System.Web.Mvc;
    using global::Models.Base;
    using System.Transactions;
    using Kendo.Mvc.UI;
    using System.IO;
    using Kendo.Mvc.Extensions;
    using System.Collections.Generic;
    using global::Models.Common;
    using BLL.Common;
    using System.Linq;
    using ERPWeb.Helper;
    using BLL.Personal;
    using BLL.Base;
    using System.Threading;
    using ERPWeb.Helper;
    using TrackRepository = BLL.AdminComm.Tracks.TrackRepository;
    using TrackDetailModel = global::Models.WorkFlow.TrackDetailModel;

    #endregion


    /// <summary>
    /// Controller for the AdminComm employee transaction screens. Each action builds its own
    /// EmpTransactionRepository from ConnectionString and CurrentLanguage, so the OperationResult
    /// it reads is always the status of that instance's most recent call and never one left by
    /// another action.
    /// </summary>
    public class EmpTransactionController : BaseController
    {
        #region Actions

        [Audit]
        public ActionResult Index()
        {
            #region Check User Privileges for Action

            // A failed privilege check returns the UnAuthorized view. The same pattern is used in
            // the POST actions below, whose success paths return JSON, so a denied caller receives
            // a view there rather than the usual result and message object.
            if (!CheckAuthorization((int)AdminCommPrivileges.ViewEmpTransaction))
            {
                return View(UnAuthorized);
            }

            #endregion

            return View();
        }

        /// <summary>
        /// Grid read for the transaction list. A null search object is replaced with an empty one
        /// so the user and location filters below can still be set on it.
        /// </summary>
        public ActionResult EmpTransaction_Read([DataSourceRequest] DataSourceRequest request, EmpTransactionSearch search)
        {
            if (search == null)
            {
                search = new EmpTransactionSearch();
            }

            // The user and location are always overwritten from the signed-in user, so any values
            // the client posts for these two filter fields are ignored and the repository filters
            // by the current user's own code and location.
            search.SrchUserCode = CurrentUser.UserCode;

            search.SrchLocationCode = CurrentUser.LocationCode;

            EmpTransactionRepository repository = new EmpTransactionRepository(ConnectionString, CurrentLanguage);

            // The Kendo request is converted to the repository's paging request, so the repository
            // receives the page, size and sort order the grid asked for.
            var transactionList = repository.GetEmpTransactions(search, ConvertDataSourceRequestToPagingRequest(request));

            // Total is set from the result's Count, which the grid uses as the full row count to
            // draw its pager, while Data holds the items returned for this page.
            var gridResult = new DataSourceResult()
            {
                Data = transactionList.Items,
                Total = transactionList.Count
            };

            // AllowGet is required because the grid reads with GET, and MVC refuses to return JSON
            // to a GET request without it.
            return Json(gridResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns every history row for one transaction; paging, sorting and filtering of the grid
        /// are then applied in memory by ToDataSourceResult over the whole list. No privilege check
        /// is made here.
        /// </summary>
        public ActionResult EmpTransactionHistories_Read([DataSourceRequest] DataSourceRequest request, int transCode)
        {
            EmpTransactionRepository repository = new EmpTransactionRepository(ConnectionString, CurrentLanguage);

            List<EmpTransactionHistoryModel> transactionHistories = repository.GetEmpTransactionHistory(transCode);

            return Json(transactionHistories.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #region Save

        /// <summary>
        /// GET form for both create and edit. A null id means create and requires
        /// AddEmpTransaction; any id means edit and requires EditEmpTransaction.
        /// </summary>
        public ActionResult Save(int? id)
        {
            #region Check User Privileges for Action

            AdminCommPrivileges privilege;

            if (id != null)
            {
                privilege = AdminCommPrivileges.EditEmpTransaction;
            }
            else
            {
                privilege = AdminCommPrivileges.AddEmpTransaction;
            }

            if (!CheckAuthorization((int)privilege))
            {
                return View(UnAuthorized);
            }

            #endregion

            EmpTransactionModel model;

            // One timestamp is taken for the whole form, so the transaction date and the creation
            // or modification stamps all carry the same instant, each in Gregorian and Hijri form.
            DateTime dateNow = GetClientDateTime(DateTime.UtcNow);

            EmpTransactionRepository repository = new EmpTransactionRepository(ConnectionString, CurrentLanguage);


            if (id != null)
            {
                // On edit the stored transaction is loaded and its TransactionDate is replaced
                // with the current time, and the modification stamps are prefilled with the
                // current user and time before the form is shown.
                model = repository.GetById(id.GetValueOrDefault());

                model.TransactionDate = dateNow;
                model.TransactionDateHijri = DateUtilities.ConvertDateToHijri(dateNow);

                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = dateNow;
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(dateNow);

            }
            else
            {
                // A new model starts with the user's location and creation stamps.
                // EmpTransactionCode stays null, which is what the POST Save checks to choose Add
                // over Edit.
                model = new EmpTransactionModel();

                model.LocationCode = CurrentUser.LocationCode;

                model.TransactionDate = dateNow;
                model.TransactionDateHijri = DateUtilities.ConvertDateToHijri(dateNow);

                model.CreatedBy = CurrentUser.UserCode;
                model.CreationDate = dateNow;
                model.CreationDateHijri = DateUtilities.ConvertDateToHijri(dateNow);
            }

            // Ajax requests receive only the partial markup; a direct navigation receives the full
            // view with its layout. The same split is used by every GET form in this controller.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            else
            {
                return View(model);
            }
        }

        /// <summary>
        /// Saves a new or edited transaction. The save itself, the optional history row, the
        /// attachment sync and the notification row share one TransactionScope; the email and the
        /// audit log run only after that scope has finished.
        /// </summary>
        [HttpPost]
        public ActionResult Save(EmpTransactionModel model)
        {
            #region Check User Privileges for Action

            if (!CheckAuthorization((int)AdminCommPrivileges.SaveEmpTransaction))
            {
                return View(UnAuthorized);
            }

            #endregion

            #region Save Model

            // Model errors are returned under the error key with no result field, which lets the
            // client tell validation failures apart from save outcomes that use result and
            // message.
            if (!ModelState.IsValid)
            {
                return Json(new { exception = false, error = GetModelError() });
            }

            try
            {
                #region Init Vars & Objects

                // employee starts as an empty model so it is never null further down. For status 4
                // it is replaced by the recipient found below, whose UserId becomes the target of
                // the history row, the notification and the email.
                var employee = new global::Models.Personal.EmployeeModel();

                // The recipient is resolved before any write, so a missing recipient ends the
                // request with an error and nothing is saved.
                if (model.EmpTransactionStatusCode == 4)//Notify
                {
                    int nextUserTypeCode;
                    int nextEmployeeCode;

                    // With Notification routing the recipient is found from the track's user type
                    // for the transaction's own employee; with any other routing the posted
                    // UserTypeCode is looked up for the current user's employee code, a missing
                    // code becoming 0.
                    if (model.RoutingType == global::Models.WorkFlow.RoutingType.Notification)
                    {
                        TrackRepository repoTrack = new TrackRepository(ConnectionString, CurrentLanguage);
                        // The track detail is requested with 1 in the second argument and null in
                        // the third, whereas UpdateTransaction passes null there and a user type
                        // in the third; the detail's UserTypeCode picks the recipient.
                        var trackDetail = repoTrack.GetTrackDetail(model.TrackCode.GetValueOrDefault(), 1, null);

                        nextUserTypeCode = trackDetail.UserTypeCode;
                        nextEmployeeCode = model.EmployeeCode;
                    }
                    else
                    {
                        nextUserTypeCode = model.UserTypeCode.GetValueOrDefault();
                        nextEmployeeCode = CurrentUser.EmployeeCode.GetValueOrDefault();
                    }

                    EmployeeRepository repoEmployee = new EmployeeRepository(ConnectionString, CurrentLanguage);
                    employee = repoEmployee.GetEmployeeByUserType(nextEmployeeCode, nextUserTypeCode);

                    // A null employee or a UserId of 0 both mean there is no account to receive
                    // the transaction, and the action stops with MsgNotifiedUserNotExist before
                    // opening the scope.
                    if (employee == null || employee.UserId == 0)
                    {
                        return Json(new { exception = false, result = false, message = global::Models.AdminComm.Resources.EmpTransactionRes.MsgNotifiedUserNotExist });
                    }
                }

                // isSuccess turns true only after the repository reports a positive
                // OperationResult, and for status 4 it is then replaced by the notification
                // result; it alone decides scope.Complete, the email, the audit log and the
                // response.
                bool isSuccess = false;

                // Create email body of the mail
                EmailTemplateModel emailTemplate = new EmailTemplateModel();

                // Get time with correct user time zone
                DateTime dateNow = GetClientDateTime(DateTime.UtcNow);

                EmpTransactionRepository repository = new EmpTransactionRepository(ConnectionString, CurrentLanguage);

                // The stored state before an edit is read outside the scope, and only for an
                // existing code with auditing on. A null oldEntity later tells LogDataSave to
                // record an insert.
                EmpTransactionModel oldEntity = null;
                if (model.EmpTransactionCode != null && AppSettings.AuditingDataEnabled)
                {
                    oldEntity = repository.GetEmpTransactionForLog(model.EmpTransactionCode.GetValueOrDefault());
                }

                #endregion

                #region Save Data

                // TransactionScope with Required joins an ambient transaction or starts a new one.
                // If Complete is not called before disposal, the work enlisted in it is rolled
                // back, which is what happens when any step below fails or throws.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
                {
                    if (model.EmpTransactionStatusCode == 4)//Notify
                    {
                        // Add Transaction History
                        EmpTransactionHistoryModel transactionHistory = new EmpTransactionHistoryModel();

                        // The history row records the status, the sender, the change time in both
                        // calendars and the posted comment. It is appended to the model's
                        // TransactionHistories before Add or Edit receives the model.
                        transactionHistory.EmpTransactionStatusCode = model.EmpTransactionStatusCode;
                        transactionHistory.FromUserCode = CurrentUser.UserCode;
                        transactionHistory.ChangeDate = dateNow;
                        transactionHistory.ChangeDateHijri = DateUtilities.ConvertDateToHijri(dateNow);
                        transactionHistory.Comment = model.Comment;

                        transactionHistory.ToUserCode = employee.UserId;
                        // StepNumber is 1 when Notification routing chose the recipient through
                        // the track, and 0 when the posted user type chose the recipient.
                        transactionHistory.StepNumber = model.RoutingType == global::Models.WorkFlow.RoutingType.Notification ? 1 : 0;

                        model.TransactionHistories.Add(transactionHistory);
                    }

                    // Save Transaction
                    if (model.EmpTransactionCode == null)
                    {
                        // Add returns the new code, which is written back onto the model because
                        // the attachment folder name, the email template lookup, the notification
                        // entity and the audit log all need it after this point.
                        model.EmpTransactionCode = repository.Add(model);
                    }
                    else
                    {
                        repository.Edit(model);
                    }


                    // OperationResult is the repository's status for its last call, and only a
                    // value above zero counts as success. Attachments are synced only after that,
                    // so the archive folder can be named from a code that exists.
                    if (repository.OperationResult > 0)
                    {
                        // Create EmpTransaction Attachments
                        SaveTransactionFiles(model);

                        //DataTransaction Edited Successfully
                        isSuccess = true;
                    }

                    #region Send Notification

                    if (isSuccess && model.EmpTransactionStatusCode == 4)//Notify
                    {
                        // The email text is built from the transaction's stored details read
                        // through GetTransactionMinDetail, not from the posted model, using the
                        // NewEmpTransactionRequest template.
                        emailTemplate = GetEmailTemplate(model.EmpTransactionCode.GetValueOrDefault(), EmailTemplateCodes.NewEmpTransactionRequest);

                        // Save Notification Message In CommonDB
                        NotificationRepository notificationRepository = new NotificationRepository(ConnectionString, CurrentLanguage);
                        // The notification row is written inside the same scope, addressed to the
                        // one recipient with IsReaded false, and its link points at this
                        // controller's Index page in the AdminComm area.
                        notificationRepository.Add(new NotificationModel
                        {
                            NotificationTypeCode = (int)EmailTemplateCodes.NewEmpTransactionRequest,
                            EntityCode = model.EmpTransactionCode.GetValueOrDefault(),
                            Subject = emailTemplate.Subject,
                            Body = emailTemplate.Body,
                            CreatedBy = CurrentUser.UserCode,
                            CreationDate = dateNow,
                            NotificationUrl = Url.Action("Index", "EmpTransaction", new { area = "AdminComm" }),
                            NotificationUsers = { new NotificationUserModel { UserCode = employee.UserId, IsReaded = false } }
                        });

                        // A failed notification insert turns isSuccess false, which leaves the
                        // scope incomplete, so the saved transaction and its history row are
                        // rolled back together with it.
                        isSuccess = (notificationRepository.OperationResult) > 0;
                    }

                    #endregion

                    if (isSuccess)
                    {
                        // Transaction Completed Successfully
                        scope.Complete();
                    }
                }

                #endregion

                // The response message follows isSuccess, so a rollback caused by the notification
                // step is reported to the user as SaveFailed.
                string responseMessage = isSuccess ? global::Models.Base.Resources.ValidationMessageRes.SaveSuccess : global::Models.Base.Resources.ValidationMessageRes.SaveFailed;

                //SendMail- Notify Users to Approve Pending Employee Transaction
                bool isNotifyUserSuccess = false;

                // The email goes out only after the scope has been disposed, so no mail is sent
                // for a rolled-back save. It is sent to the recipient's UserId, and only when
                // GetToMailingList yields at least one address for the template's type.
                if (isSuccess && model.EmpTransactionStatusCode == 4)//Notify
                {
                    // Get Mailing List for Users who set in Track to Notify
                    SecurityUserRepository repoUsers = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                    List<SecurityUserModel> usersToNotify = repoUsers.GetUsersByIds(new List<int>() { employee.UserId.GetValueOrDefault() });
                    List<System.Net.Mail.MailAddress> toMailingList = GetToMailingList(usersToNotify, emailTemplate.EmailTemplateTypeCode);
                    if (toMailingList != null && toMailingList.Any())
                    {
                        // SendMailWithEmbeddedImagesAsync is called without awaiting it, so
                        // isNotifyUserSuccess means the mail was handed off, not that it was
                        // delivered. The branch EmailFilesFolder is mapped to a physical path,
                        // with an empty string when the branch has none.
                        SendMailWithEmbeddedImagesAsync(ConnectionString, toMailingList
                            , null, null, emailTemplate.Subject, emailTemplate.Body
                            , Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? "")
                            , "EmpTransaction", model.EmpTransactionCode.GetValueOrDefault(), (int)EmailTemplateTypes.Notification);

                        isNotifyUserSuccess = true;
                    }
                }

                // Audit logging runs only for a committed save; it reads the new state now and
                // sends it on a background thread.
                if (isSuccess && AppSettings.AuditingDataEnabled)
                {
                    LogDataSave(model.EmpTransactionCode.GetValueOrDefault(), oldEntity);
                }

                // exception is false in every JSON answer of this action; result carries success,
                // and empTransactionStatusCode is echoed so the client can react to the notify
                // status.
                return Json(new
                {
                    exception = false,
                    result = isSuccess,
                    message = responseMessage,
                    empTransactionStatusCode = model.EmpTransactionStatusCode,
                    isNotifyUserSuccess = isNotifyUserSuccess
                });
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown inside the scope, ends here. The scope has
                // already been disposed without Complete, so its work was rolled back, and the
                // general error below is returned.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Save Employee Transaction Error");
            }

            return Json(new { exception = false, result = false, message = global::Models.Base.Resources.ValidationMessageRes.GeneralError });
            #endregion
        }

        /// <summary>
        /// Records an insert or update audit entry for one transaction. The new state is read on
        /// the request thread after the save; building the entry and calling LogAsync happen on a
        /// background thread, so the response does not wait for logging.
        /// </summary>
        private void LogDataSave(int empTransactionCode, EmpTransactionModel oldEntity)
        {
            // The request, user code and both connection strings are read into locals before the
            // thread starts, so the lambda uses these captured values rather than reaching back
            // into the controller's properties later.
            HttpRequestBase request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;

            string connectionString = this.ConnectionString;
            string loggingConnectionString = this.LoggingConnectionString;

            EmpTransactionRepository repo = new EmpTransactionRepository(ConnectionString, CurrentLanguage);
            EmpTransactionModel newEntity = repo.GetEmpTransactionForLog(empTransactionCode);

            var thread = new Thread(new ParameterizedThreadStart((object t) =>
            {
                // A null oldEntity, which Save passes for a new transaction, selects the insert
                // wording and AuditTypes.Insert; otherwise the update wording and
                // AuditTypes.Update are used. The remark names the employee code of the saved row.
                string logRemarks = oldEntity == null ? string.Format("Inserting new Transaction for Employee {0}", newEntity.EmployeeCode) : string.Format("Updating Transaction for Employee {0}", newEntity.EmployeeCode);
                // The same remark is built for RemarksAr, with the employee code placed into it
                // the same way.
                string logRemarksAr = oldEntity == null ? string.Format("إضافة معاملة جديدة للموظف {0}", newEntity.EmployeeCode) : string.Format("تعديل معاملة للموظف {0}", newEntity.EmployeeCode);

                LoggingModel log = new LoggingModel()
                {
                    NewEntity = newEntity,
                    OldEntity = oldEntity,
                    Remarks = logRemarks,
                    RemarksAr = logRemarksAr,
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                };

                LogAsync(request, userCode, SystemMenus.EmpTransaction
                    , new List<LoggingModel> { log }
                    , connectionString, loggingConnectionString);
            }));

            // IsBackground lets the process shut down without waiting for this thread, and the
            // action never joins it, so the response is returned as soon as the thread has
            // started.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Builds a ready-to-send template for one transaction: it loads the transaction summary
        /// and the template for the given code, then fills the body by passing an
        /// EmpTransactionFields object to RazorParse. Only the body is filled; the subject is
        /// returned as stored.
        /// </summary>
        private EmailTemplateModel GetEmailTemplate(int empTransactionCode, EmailTemplateCodes emailTemplateCode)
        {
            EmpTransactionRepository repoTransaction = new EmpTransactionRepository(ConnectionString, CurrentLanguage);
            EmpTransactionModel transaction = repoTransaction.GetTransactionMinDetail(empTransactionCode);

            // Get Email Template
            BLL.Common.EmailTemplateRepository repoEmailTemplate = new BLL.Common.EmailTemplateRepository(ConnectionString, CurrentLanguage);
            EmailTemplateModel emailTemplate = repoEmailTemplate.GetEmailTemplate((int)emailTemplateCode);

            // Fill email body with real values
            var tranFields = new global::Models.AdminComm.EmpTransactionFields();
            // The fields carry display names from the summary, such as the transaction type and
            // priority degree names, rather than their codes.
            tranFields.TransactionType = transaction.TransactionTypeName;
            tranFields.EmployeeName = transaction.EmployeeName;
            // The transaction date is written with the fixed yyyy-MM-dd pattern so every template
            // shows the date the same way.
            tranFields.TransactionDate = transaction.TransactionDate.ToString("yyyy-MM-dd");
            tranFields.PriorityDegree = transaction.PriorityDegreeName;
            tranFields.Subject = transaction.Subject;

            emailTemplate.Body = emailTemplate.Body.RazorParse(tranFields);

            return emailTemplate;
        }

        /// <summary>
        /// Makes the archive folder match model.TransactionFiles. Each listed file is handed from
        /// the user's temp folder to AttachmentHelper.SaveRequestFile, then any file in the archive
        /// whose name is not listed is deleted, so an empty list clears the folder.
        /// </summary>
        private void SaveTransactionFiles(EmpTransactionModel model)
        {
            // The archive folder is the branch's AdminCommEmpTransactionFolder plus the code
            // padded to seven digits; for example code 42 gives a subfolder named 0000042, and the
            // same rule is used by DeleteTransactionFiles and ShowTransactionFile.
            string transactionArchivePath = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.AdminCommEmpTransactionFolder ?? ""), model.EmpTransactionCode.GetValueOrDefault().ToString("0000000"));

            // Save Request Attachments
            string tempFolderPath = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);
            // The temp folder is built by plain concatenation of TempArchiveFolder and
            // CurrentUserFolderName, so each listed file is looked up under the current user's own
            // upload area.
            foreach (var file in model.TransactionFiles)
            {
                string currentFilePath = Path.Combine(tempFolderPath, file.FilePath);
                // Both the source in the temp folder and the target name in the archive must
                // resolve inside their folders. A FilePath such as ..\other.pdf fails the check,
                // and that file is skipped without any error being reported.
                if (!IsPathInsideFolder(tempFolderPath, currentFilePath)
                    || !IsPathInsideFolder(transactionArchivePath, Path.Combine(transactionArchivePath, file.FilePath)))
                {
                    continue;
                }
                // The archive path, the temp source path and the bare FilePath are all passed,
                // leaving the copy or move itself to AttachmentHelper.
                AttachmentHelper.SaveRequestFile(transactionArchivePath, currentFilePath, file.FilePath);
            }

            // Delete unneeded files in Request Attachments
            if (System.IO.Directory.Exists(transactionArchivePath))
            {
                // GetFiles lists only the top level of the archive folder; the folder is created
                // by the save step when at least one file was stored.
                FileInfo[] currentFileList = new DirectoryInfo(transactionArchivePath).GetFiles();
                // A file survives only if some entry's FilePath equals its name exactly, compared
                // ordinally and case-sensitively. For example, with a.pdf and b.pdf on disk and
                // only a.pdf listed, b.pdf is deleted.
                var deletedFiles = currentFileList.Where(file => model.TransactionFiles.All(p => p.FilePath != file.Name));
                foreach (var file in deletedFiles)
                {
                    file.Delete();
                }
            }
        }
        #endregion

        #region Delete

        /// <summary>
        /// Deletes a transaction row and its attachment folder. When the repository refuses, it
        /// reports a negative OperationResult, and each known value is mapped to its own message
        /// after the scope.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            #region Check User Privileges for Action

            if (!CheckAuthorization((int)AdminCommPrivileges.DeleteEmpTransaction))
            {
                return View(UnAuthorized);
            }

            #endregion

            #region Delete Record

            bool isSuccess = false;
            string responseMessage;
            try
            {
                EmpTransactionRepository repository = new EmpTransactionRepository(ConnectionString, CurrentLanguage);

                EmpTransactionModel deletedTransaction = null;
                // The row is read before the delete, and only with auditing on, so the log can
                // record the removed state.
                if (AppSettings.AuditingDataEnabled)
                {
                    deletedTransaction = repository.GetEmpTransactionForLog(id);
                }

                // The row delete and the folder removal share one scope; the scope completes only
                // when the repository reports success.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
                {

                    repository.Delete(id);

                    // The folder is removed only after the repository reports success. This
                    // happens inside the scope, so an IO exception while deleting leaves the scope
                    // incomplete and the row delete is rolled back.
                    if (repository.OperationResult > 0)
                    {
                        // Delete EmpTransaction Attachments
                        DeleteTransactionFiles(id);

                        isSuccess = true;
                    }

                    if (isSuccess)
                    {
                        // Transaction Completed Successfully
                        scope.Complete();
                    }
                }

                // The outcome is decided again from OperationResult after the scope: a positive
                // value means deleted, and a zero or negative value picks a failure message.
                if (repository.OperationResult > 0)
                {
                    isSuccess = true;
                    responseMessage = global::Models.Base.Resources.ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    isSuccess = false;
                    // The repository signals why it refused with distinct negative results; zero
                    // or any value not listed falls to the generic DeleteFailed message.
                    switch (repository.OperationResult)
                    {
                        case -1:
                            responseMessage = global::Models.AdminComm.Resources.EmpTransactionRes.MsgTransactionAlreadyHasReferral;
                            break;

                        case -2:
                            responseMessage = global::Models.AdminComm.Resources.EmpTransactionRes.MsgTransactionAlreadyRunning;
                            break;

                        case -3:
                            responseMessage = global::Models.AdminComm.Resources.EmpTransactionRes.MsgTransactionAlreadyClosed;
                            break;
                        default:
                            responseMessage = global::Models.Base.Resources.ValidationMessageRes.DeleteFailed;
                            break;
                    }
                }

                // The removed state captured before the delete is logged only when the delete
                // succeeded.
                if (isSuccess && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(deletedTransaction);

                }
            }
            catch (Exception ex)
            {
                // A thrown exception reports the general error; any scope that was open was
                // disposed without Complete, so the delete was rolled back.
                isSuccess = false;
                responseMessage = global::Models.Base.Resources.ValidationMessageRes.GeneralError;

                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Delete Employee Transaction Error");
            }

            return Json(new { exception = false, result = isSuccess, message = responseMessage });

            #endregion
        }
        /// <summary>
        /// Logs a delete. Only OldEntity is set and NewEntity stays empty, so nothing has to be
        /// read before the thread starts beyond the request values captured below.
        /// </summary>
        private void LogDataDelete(EmpTransactionModel oldEntity)
        {
            HttpRequestBase request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;

            string connectionString = this.ConnectionString;
            string loggingConnectionString = this.LoggingConnectionString;

            // The remark names the employee code from the removed state that Delete captured
            // before deleting.
            var thread = new Thread(new ParameterizedThreadStart((object t) =>
            {
                string logRemarks = string.Format("Removing Transaction for Employee {0}", oldEntity.EmployeeCode);
                string logRemarksAr = string.Format("حذف معاملة للموظف {0}", oldEntity.EmployeeCode);

                LoggingModel log = new LoggingModel()
                {
                    OldEntity = oldEntity,
                    Remarks = logRemarks,
                    RemarksAr = logRemarksAr,
                    AuditType = AuditTypes.Delete
                };

                LogAsync(request, userCode, SystemMenus.EmpTransaction
                    , new List<LoggingModel> { log }
                    , connectionString, loggingConnectionString);
            }));

            thread.IsBackground = true;
            thread.Start();
        }

        private void DeleteTransactionFiles(int transactionCode)
        {
            // Delete transaction attachment folder
            string transactionArchivePath = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.AdminCommEmpTransactionFolder ?? ""), transactionCode.ToString("0000000"));
            // Directory.Delete with true removes the folder with all its files and subfolders; a
            // folder that does not exist is left alone, so a transaction without attachments
            // deletes cleanly.
            if (System.IO.Directory.Exists(transactionArchivePath))
            {
                System.IO.Directory.Delete(transactionArchivePath, true);
            }
        }

        #endregion

        #region Transaction File

        /// <summary>
        /// Streams one stored attachment for display. A path that resolves outside the
        /// transaction's folder, a missing file or any read error all yield an empty content result
        /// instead of an error page.
        /// </summary>
        public ActionResult ShowTransactionFile(int code, string filePath)
        {
            try
            {
                var transactionFolderPath = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.AdminCommEmpTransactionFolder ?? ""), code.ToString("0000000"));
                // filePath comes from the request and is combined as given with the transaction
                // folder, which is why the containment check below runs before the file is
                // touched.
                var currentFilePath = Path.Combine(transactionFolderPath, filePath);

                if (!IsPathInsideFolder(transactionFolderPath, currentFilePath))
                {
                    return Content(string.Empty);
                }

                // inline asks the browser to show the file instead of saving it, and the suggested
                // name is filePath exactly as passed in.
                Response.AppendHeader("content-disposition", "inline; filename=" + filePath);
                // The whole file is read into memory, and its MIME type is chosen from the
                // extension of filePath; for example a name ending in .pdf gives application/pdf.
                return new FileContentResult(System.IO.File.ReadAllBytes(currentFilePath), System.Web.MimeMapping.GetMimeMapping(filePath));
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Show Employee Transaction File Error");
            }

            return Content(string.Empty);
        }

        /// <summary>
        /// Resolves both paths to absolute form, which collapses segments such as .., then tests a
        /// prefix match. A separator is forced onto the folder, so for folder D:\Arch\0000042 the
        /// prefix is D:\Arch\0000042\, which D:\Arch\00000421\a.pdf does not start with. The folder
        /// path itself also returns false.
        /// </summary>
        private static bool IsPathInsideFolder(string folderPath, string path)
        {
            string fullFolder = Path.GetFullPath(folderPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            // The comparison ignores case, so a path that differs from the folder only in letter
            // case still counts as inside it.
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region CloseTransaction

        /// <summary>
        /// Closes a transaction with a single repository call and no TransactionScope, recording
        /// the closing user, the time in both calendars and the comment. With auditing on, the
        /// state is read before the call and again after it.
        /// </summary>
        [HttpPost]
        public ActionResult CloseTransaction(int id, string comment)
        {
            #region Check User Privileges for Action

            if (!CheckAuthorization((int)AdminCommPrivileges.CloseEmpTransaction))
            {
                return View(UnAuthorized);
            }

            #endregion

            #region Close Transaction

            bool isSuccess;
            string responseMessage;
            try
            {
                // Get time with correct user time zone
                DateTime dateNow = GetClientDateTime(DateTime.UtcNow);

                EmpTransactionRepository repository = new EmpTransactionRepository(ConnectionString, CurrentLanguage);

                EmpTransactionModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntity = repository.GetEmpTransactionForLog(id);
                }

                repository.CloseTransaction(id, CurrentUser.UserCode, dateNow, DateUtilities.ConvertDateToHijri(dateNow), comment);

                // Only a positive OperationResult is a successful close; zero or any negative
                // value gives the close-failed message, with no reason mapped.
                if (repository.OperationResult > 0)
                {
                    isSuccess = true;
                    responseMessage = global::Models.AdminComm.Resources.EmpTransactionRes.MsgTransactionCloseSuccess;
                }
                else
                {
                    isSuccess = false;
                    responseMessage = global::Models.AdminComm.Resources.EmpTransactionRes.MsgTransactionCloseFailed;
                }

                if (isSuccess && AppSettings.AuditingDataEnabled)
                {
                    // The close is logged only when it succeeded, comparing the state read before
                    // the call with the state read inside LogDataCloseTransaction.
                    LogDataCloseTransaction(id, oldEntity);
                }
            }
            catch (Exception ex)
            {
                isSuccess = false;
                responseMessage = global::Models.Base.Resources.ValidationMessageRes.GeneralError;

                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Close Employee Transaction Error");
            }

            return Json(new { exception = false, result = isSuccess, message = responseMessage });

            #endregion
        }

        /// <summary>
        /// Logs a close as an update. The closed state is read on the request thread, and both
        /// states are sent to LogAsync from a background thread.
        /// </summary>
        private void LogDataCloseTransaction(int empTransactionCode, EmpTransactionModel oldEntity)
        {
            HttpRequestBase request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;

            string connectionString = this.ConnectionString;
            string loggingConnectionString = this.LoggingConnectionString;

            EmpTransactionRepository repo = new EmpTransactionRepository(ConnectionString, CurrentLanguage);
            EmpTransactionModel newEntity = repo.GetEmpTransactionForLog(empTransactionCode);

            var thread = new Thread(new ParameterizedThreadStart((object t) =>
            {
                string logRemarks = string.Format("Closing Transaction for Employee {0}", newEntity.EmployeeCode);
                string logRemarksAr = string.Format("إنهاء معاملة للموظف {0}", newEntity.EmployeeCode);

                LoggingModel log = new LoggingModel()
                {
                    NewEntity = newEntity,
                    OldEntity = oldEntity,
                    Remarks = logRemarks,
                    RemarksAr = logRemarksAr,
                    AuditType = AuditTypes.Update
                };

                LogAsync(request, userCode, SystemMenus.EmpTransaction
                    , new List<LoggingModel> { log }
                    , connectionString, loggingConnectionString);
            }));

            thread.IsBackground = true;
            thread.Start();
        }

        #endregion

        #region AcceptTransaction

        /// <summary>
        /// Shows a transaction's full detail with no privilege check. The current user's history
        /// row is marked received first, so the detail loaded afterwards already reflects the
        /// receipt.
        /// </summary>
        public ActionResult Details(int id, bool isReferral)
        {
            UpdateTransactionHistoryReceiving(id);

            EmpTransactionRepository repository = new EmpTransactionRepository(ConnectionString, CurrentLanguage);
            var model = repository.GetTransactionDetail(id);

            ViewBag.IsReferral = isReferral;

            // IsLastStepInTrack is computed only for referrals; for other calls it is never set,
            // so the view reads null from ViewBag.
            if (isReferral)
            {
                ViewBag.IsLastStepInTrack = repository.IsLastStepInTransaction(model, CurrentUser.UserCode);
            }


            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            else
            {
                return View(model);
            }
        }
        /// <summary>
        /// GET form for forwarding a transaction, loaded from the same summary that
        /// GetEmailTemplate uses.
        /// </summary>
        public ActionResult AcceptTransaction(int id)
        {
            #region Check User Privileges for Action

            if (!CheckAuthorization((int)AdminCommPrivileges.ApproveEmpTransaction))
            {
                return View(UnAuthorized);
            }

            #endregion

            EmpTransactionRepository repository = new EmpTransactionRepository(ConnectionString, CurrentLanguage);
            var model = repository.GetTransactionMinDetail(id);

            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            else
            {
                return View(model);
            }
        }

        /// <summary>
        /// Forwards a transaction to the next step. The repository names the next user level in the
        /// track for the current user, an account is found for that level, and a Notified history
        /// row plus a notification are written in one scope before that account is mailed.
        /// </summary>
        [HttpPost]
        public ActionResult AcceptTransaction(EmpTransactionModel model)
        {
            #region Check User Privileges for Action

            if (!CheckAuthorization((int)AdminCommPrivileges.ApproveEmpTransaction))
            {
                return View(UnAuthorized);
            }

            #endregion

            #region Get Next User Type for Transaction
            EmpTransactionRepository repository = new EmpTransactionRepository(ConnectionString, CurrentLanguage);
            TrackDetailModel nextUserLevel = repository.GetNextUserTypeForTransaction(model, CurrentUser.UserCode);

            // With Notification routing the next account is looked up for the transaction's own
            // employee; otherwise it is looked up for the current user's employee code, with a
            // missing code becoming 0.
            int nextEmployeeCode = model.RoutingType == global::Models.WorkFlow.RoutingType.Notification ? model.EmployeeCode : (CurrentUser.EmployeeCode.GetValueOrDefault());
            int nextUserTypeCode = nextUserLevel.UserTypeCode;

            EmployeeRepository repoEmployee = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var employee = repoEmployee.GetEmployeeByUserType(nextEmployeeCode, nextUserTypeCode);

            // The lookups above run before the try block, and a missing account returns
            // MsgNotifiedUserNotExist before anything is written.
            if (employee == null || employee.UserId == 0)
            {
                return Json(new { exception = false, result = false, message = global::Models.AdminComm.Resources.EmpTransactionRes.MsgNotifiedUserNotExist });
            }
            #endregion

            #region Accept Employee Transaction
            try
            {
                #region Init Vars & Objects

                // emailResult turns true only when both the history row and the notification row
                // succeeded. It controls scope.Complete, the email, the audit log and the
                // response.
                bool emailResult = false;

                // Create email body of the mail
                EmailTemplateModel emailTemplate = new EmailTemplateModel();

                // Get time with correct user time zone
                DateTime dateNow = GetClientDateTime(DateTime.UtcNow);

                List<EmpTransactionHistoryModel> oldHistoryEntities = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    // Only the history list is captured for the audit, because this action changes
                    // nothing but the history.
                    oldHistoryEntities = repository.GetEmpTransactionHistoryForLog(model.EmpTransactionCode.GetValueOrDefault());
                }
                #endregion

                #region Save Data

                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
                {
                    // Add Transaction History
                    EmpTransactionHistoryModel transactionHistory = new EmpTransactionHistoryModel();

                    transactionHistory.EmpTransactionCode = model.EmpTransactionCode.GetValueOrDefault();
                    // The new row is marked Notified and carries the next level's step number,
                    // addressed to the resolved account's UserId.
                    transactionHistory.EmpTransactionStatusCode = (int)EmpTransactionStatus.Notified;
                    transactionHistory.FromUserCode = CurrentUser.UserCode;
                    transactionHistory.ChangeDate = dateNow;
                    transactionHistory.ChangeDateHijri = DateUtilities.ConvertDateToHijri(dateNow);
                    transactionHistory.Comment = model.Comment;

                    transactionHistory.ToUserCode = employee.UserId;
                    transactionHistory.StepNumber = nextUserLevel.StepNumber;

                    // ReferralTransaction saves the history row; its OperationResult decides
                    // whether the notification is attempted at all.
                    repository.ReferralTransaction(transactionHistory);


                    if (repository.OperationResult > 0)
                    {
                        #region Send Notification

                        //To Employee
                        emailTemplate = GetEmailTemplate(model.EmpTransactionCode.GetValueOrDefault(), EmailTemplateCodes.NewEmpTransactionRequest);

                        // Save Notification Message In CommonDB
                        NotificationRepository notificationRepository = new NotificationRepository(ConnectionString, CurrentLanguage);
                        // The notification uses the NewEmpTransactionRequest template, the same
                        // one Save uses for a first notify.
                        notificationRepository.Add(new NotificationModel
                        {
                            NotificationTypeCode = (int)EmailTemplateCodes.NewEmpTransactionRequest,
                            EntityCode = model.EmpTransactionCode.GetValueOrDefault(),
                            Subject = emailTemplate.Subject,
                            Body = emailTemplate.Body,
                            CreatedBy = CurrentUser.UserCode,
                            CreationDate = dateNow,
                            NotificationUrl = Url.Action("Index", "EmpTransaction", new { area = "AdminComm" }),
                            NotificationUsers = { new NotificationUserModel { UserCode = employee.UserId, IsReaded = false } }
                        });

                        emailResult = notificationRepository.OperationResult > 0;

                        #endregion
                    }

                    // Without a successful notification the scope is not completed, so the history
                    // row written above is rolled back as well.
                    if (emailResult)
                    {
                        // Transaction Completed Successfully
                        scope.Complete();
                    }

                }

                #endregion

                #region Send Mail

                var responseMessage = emailResult ? global::Models.Base.Resources.ValidationMessageRes.SaveSuccess : global::Models.Base.Resources.ValidationMessageRes.SaveFailed;

                //SendMail -To Next user based on Emp Transaction TRACK
                bool isNotifyUserSuccess = false;

                // The email goes to the same account as the notification, and only when the scope
                // committed and GetToMailingList found an address.
                if (emailResult)
                {
                    // Get Mailing List for Users who set in Track to Notify
                    SecurityUserRepository repoUsers = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                    List<SecurityUserModel> usersToNotify = repoUsers.GetUsersByIds(new List<int>() { employee.UserId.GetValueOrDefault() });
                    List<System.Net.Mail.MailAddress> toMailingList = GetToMailingList(usersToNotify, emailTemplate.EmailTemplateTypeCode);
                    if (toMailingList != null && toMailingList.Any())
                    {
                        // The mail is tagged EmpTransaction with the transaction code, the same
                        // tag Save uses.
                        SendMailWithEmbeddedImagesAsync(ConnectionString, toMailingList
                            , null, null, emailTemplate.Subject, emailTemplate.Body
                            , Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? "")
                            , "EmpTransaction", model.EmpTransactionCode.GetValueOrDefault(), (int)EmailTemplateTypes.Notification);

                        isNotifyUserSuccess = true;
                    }

                }

                #endregion

                #region Save Log

                if (emailResult && AppSettings.AuditingDataEnabled)
                {
                    // The history lists before and after are logged with the Accept remark.
                    LogDataTransactionHistory(model.EmpTransactionCode.GetValueOrDefault(), oldHistoryEntities
                        , (int)DataTransactionOperation.Accept);
                }


                #endregion

                return Json(new { exception = false, result = emailResult, message = responseMessage, isNotifyUserSuccess = isNotifyUserSuccess });
            }
            catch (Exception ex)
            {

                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Accept Employee Transaction Error");
            }

            return Json(new { exception = false, result = false, message = global::Models.Base.Resources.ValidationMessageRes.GeneralError });

            #endregion
        }

        #endregion

        #region Request Update

        /// <summary>
        /// Form for sending a transaction back for changes. For Notification routing it lists the
        /// earlier levels of the track, each labelled with the user type name and the account
        /// holder's name, followed by an entry for the transaction's creator; any other routing
        /// gets no list.
        /// </summary>
        public ActionResult UpdateTransaction(int id)
        {
            #region Check User Privileges for Action

            if (!CheckAuthorization((int)AdminCommPrivileges.ApproveEmpTransaction))
            {
                return View(UnAuthorized);
            }

            #endregion

            EmpTransactionRepository repository = new EmpTransactionRepository(ConnectionString, CurrentLanguage);
            var model = repository.GetTransactionMinDetail(id);

            if (model.RoutingType == global::Models.WorkFlow.RoutingType.Notification)
            {
                bool isNotificationUserInvalid = false;
                List<TrackDetailModel> allUserLevels = new List<TrackDetailModel>();

                EmployeeRepository repoEmployee = new EmployeeRepository(ConnectionString, CurrentLanguage);

                // The levels come from GetPreviousUserTypesInTrack for the current user, and each
                // one must resolve to an account for the transaction's employee.
                List<TrackDetailModel> nextUserTypesTrack = repository.GetPreviousUserTypesInTrack(model, CurrentUser.UserCode);

                foreach (TrackDetailModel track in nextUserTypesTrack)
                {
                    global::Models.Personal.EmployeeModel employee = repoEmployee.GetEmployeeByUserType(model.EmployeeCode, track.UserTypeCode);

                    // The first level without an account stops the loop, and the form is replaced
                    // by a popup message in UpdateTransactionWindow.
                    if (employee == null || employee.UserId == 0)
                    {
                        isNotificationUserInvalid = true;
                        break;
                    }

                    // Only UserTypeCode and the combined label are kept; the view reads them from
                    // ViewBag.UserLevels.
                    TrackDetailModel userLevel = new TrackDetailModel
                    {
                        UserTypeCode = track.UserTypeCode,
                        UserTypeName = track.UserTypeName + " (" + employee.Name + ")"
                    };

                    allUserLevels.Add(userLevel);
                }


                if (isNotificationUserInvalid)
                {
                    return PartialView("_ShowMessage", new Models.WindowMessage()
                    {
                        Message = global::Models.AdminComm.Resources.EmpTransactionRes.MsgNotifiedUserNotExist,
                        WindowName = "UpdateTransactionWindow",
                        IsPopup = true
                    });
                }

                // The creator is taken to be the sender of the first history row, and their name
                // is looked up by that user code.
                var firstHistory = repository.GetFirstHistoryOfTransaction(model.EmpTransactionCode.GetValueOrDefault());

                var employeeLevel = repoEmployee.GetEmployeeByUserType(0, 15, firstHistory.FromUserCode);

                // UserTypeCode 0 marks the creator's entry; the POST UpdateTransaction treats 0 by
                // keeping step number 0 and skipping the track lookup.
                allUserLevels.Add(new TrackDetailModel
                {
                    UserTypeCode = 0,
                    UserTypeName = global::Models.AdminComm.Resources.EmpTransactionRes.EmployeeLabel + " (" + employeeLevel.Name + ")"
                });

                ViewBag.UserLevels = allUserLevels;
            }


            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            else
            {
                return View(model);
            }
        }

        /// <summary>
        /// Sends a transaction back with an UpdateRequest history row. For Notification routing the
        /// target is the account for the chosen level; for other routing it is the sender of the
        /// last history row addressed to the current user.
        /// </summary>
        [HttpPost]
        public ActionResult UpdateTransaction(EmpTransactionModel model)
        {
            #region Check User Privileges for Action

            if (!CheckAuthorization((int)AdminCommPrivileges.ApproveEmpTransaction))
            {
                return View(UnAuthorized);
            }

            #endregion

            int userTypeCode;
            int employeeCode;
            EmpTransactionRepository repository;

            #region Get Next User for Update Transaction

            // A comment is required here, and the check runs before any lookup or write.
            if (string.IsNullOrEmpty(model.Comment))
            {
                return Json(new { exception = false, result = false, message = global::Models.AdminComm.Resources.EmpTransactionRes.CommentRequired });
            }

            int stepNumber = 0;
            repository = new EmpTransactionRepository(ConnectionString, CurrentLanguage);
            if (model.RoutingType == global::Models.WorkFlow.RoutingType.Notification)
            {
                userTypeCode = model.UserTypeCode.GetValueOrDefault();

                // A level above 0 takes its step number from the track entry for that user type;
                // the creator entry 0 leaves stepNumber at 0.
                if (userTypeCode > 0)
                {
                    TrackRepository repoTrack = new TrackRepository(ConnectionString, CurrentLanguage);
                    var trackDetail = repoTrack.GetTrackDetail(model.TrackCode.GetValueOrDefault(), null, userTypeCode);

                    stepNumber = trackDetail.StepNumber;
                }

                EmployeeRepository repoEmployee = new EmployeeRepository(ConnectionString, CurrentLanguage);

                // The account is looked up for the transaction's employee and the chosen user
                // type, including the creator entry 0.
                var employee = repoEmployee.GetEmployeeByUserType(model.EmployeeCode, userTypeCode);

                if (employee == null || employee.UserId == 0)
                {
                    return Json(new { exception = false, result = false, message = global::Models.AdminComm.Resources.EmpTransactionRes.MsgNotifiedUserNotExist });
                }

                // employeeCode holds an account UserId from here on: it becomes the history row's
                // ToUserCode, the notification user and the id passed to GetUsersByIds.
                employeeCode = employee.UserId.GetValueOrDefault();
            }
            else
            {
                // For other routing the target is whoever last sent this transaction to the
                // current user, read from the history, and stepNumber stays 0.
                employeeCode = repository.GetLastHistoryOfTransaction(model.EmpTransactionCode.GetValueOrDefault(), CurrentUser.UserCode).FromUserCode;
            }
            #endregion

            #region Save Employee Transaction
            try
            {
                #region Init Vars & Objects

                bool emailResult = false;

                // Create email body of the mail
                EmailTemplateModel emailTemplate = new EmailTemplateModel();

                // Get time with correct user time zone
                DateTime dateNow = GetClientDateTime(DateTime.UtcNow);

                List<EmpTransactionHistoryModel> oldHistoryEntities = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    oldHistoryEntities = repository.GetEmpTransactionHistoryForLog(model.EmpTransactionCode.GetValueOrDefault());
                }

                #endregion

                #region Save Data

                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
                {
                    // Add Transaction History
                    EmpTransactionHistoryModel transactionHistory = new EmpTransactionHistoryModel();

                    transactionHistory.EmpTransactionCode = model.EmpTransactionCode.GetValueOrDefault();
                    // The row is marked UpdateRequest and is sent from the current user to the
                    // target with the chosen step number and the required comment.
                    transactionHistory.EmpTransactionStatusCode = (int)EmpTransactionStatus.UpdateRequest;
                    transactionHistory.FromUserCode = CurrentUser.UserCode;
                    transactionHistory.ChangeDate = dateNow;
                    transactionHistory.ChangeDateHijri = DateUtilities.ConvertDateToHijri(dateNow);
                    transactionHistory.Comment = model.Comment;

                    transactionHistory.ToUserCode = employeeCode;
                    transactionHistory.StepNumber = stepNumber;

                    // Save Transaction
                    repository.RequestUpdateTransaction(model.EmpTransactionCode.GetValueOrDefault(), transactionHistory);


                    // The notification and email are attempted only when RequestUpdateTransaction
                    // succeeded, using the EmpTransactionRequestUpdate template.
                    if (repository.OperationResult > 0)
                    {
                        #region Send Notification

                        //To Employee
                        emailTemplate = GetEmailTemplate(model.EmpTransactionCode.GetValueOrDefault(), EmailTemplateCodes.EmpTransactionRequestUpdate);

                        // Save Notification Message In CommonDB
                        NotificationRepository notificationRepository = new NotificationRepository(ConnectionString, CurrentLanguage);
                        notificationRepository.Add(new NotificationModel
                        {
                            NotificationTypeCode = (int)EmailTemplateCodes.EmpTransactionRequestUpdate,
                            EntityCode = model.EmpTransactionCode.GetValueOrDefault(),
                            Subject = emailTemplate.Subject,
                            Body = emailTemplate.Body,
                            CreatedBy = CurrentUser.UserCode,
                            CreationDate = dateNow,
                            NotificationUrl = Url.Action("Index", "EmpTransaction", new { area = "AdminComm" }),
                            NotificationUsers = { new NotificationUserModel { UserCode = employeeCode, IsReaded = false } }
                        });

                        // A failed notification leaves the scope incomplete, so the update request
                        // itself is rolled back too.
                        emailResult = notificationRepository.OperationResult > 0;

                        #endregion
                    }

                    if (emailResult)
                    {
                        // Transaction Completed Successfully
                        scope.Complete();
                    }
                }

                #endregion

                #region Send Mail

                string responseMessage = emailResult ? global::Models.Base.Resources.ValidationMessageRes.SaveSuccess : global::Models.Base.Resources.ValidationMessageRes.SaveFailed;

                //SendMail -To Next user based on Emp Transaction TRACK
                bool isNotifyUserSuccess = false;

                if (emailResult)
                {
                    // Get Mailing List for Users who set in Track to Notify
                    SecurityUserRepository repoUsers = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                    List<SecurityUserModel> usersToNotify = repoUsers.GetUsersByIds(new List<int>() { employeeCode });
                    List<System.Net.Mail.MailAddress> toMailingList = GetToMailingList(usersToNotify, emailTemplate.EmailTemplateTypeCode);
                    if (toMailingList != null && toMailingList.Any())
                    {
                        // The mail is tagged EmpTransactionRequestUpdate, unlike the
                        // EmpTransaction tag used by Save and AcceptTransaction.
                        SendMailWithEmbeddedImagesAsync(ConnectionString, toMailingList
                           , null, null, emailTemplate.Subject, emailTemplate.Body
                            , Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? "")
                            , "EmpTransactionRequestUpdate", model.EmpTransactionCode.GetValueOrDefault(), (int)EmailTemplateTypes.Notification);

                        isNotifyUserSuccess = true;
                    }

                }

                #endregion

                #region Save Log

                if (emailResult && AppSettings.AuditingDataEnabled)
                {
                    // For RequestUpdate, LogDataTransactionHistory also stamps both logged shells
                    // with the code and a status moving from Notified to UpdateRequest.
                    LogDataTransactionHistory(model.EmpTransactionCode.GetValueOrDefault(), oldHistoryEntities
                        , (int)DataTransactionOperation.RequestUpdate);
                }


                #endregion

                return Json(new
                {
                    exception = false,
                    result = emailResult,
                    message = responseMessage,
                    isNotifyUserSuccess = isNotifyUserSuccess
                });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Request Update Employee Transaction Error");
            }

            return Json(new { exception = false, result = false, message = global::Models.Base.Resources.ValidationMessageRes.GeneralError });

            #endregion
        }

        #endregion

        #region User Update 

        /// <summary>
        /// Shows the transaction being returned for changes, with no privilege check; like Details,
        /// it marks the current user's history row received before loading.
        /// </summary>
        public ActionResult RequestUpdate(int id)
        {
            UpdateTransactionHistoryReceiving(id);

            EmpTransactionRepository repository = new EmpTransactionRepository(ConnectionString, CurrentLanguage);

            var model = repository.GetTransactionDetail(id);

            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            else
            {
                return View(model);
            }
        }

        /// <summary>
        /// Resubmits a transaction after a requested change. The body, the attachment list and a
        /// new history row go to UpdateTransaction, the archive folder is synced, and the user who
        /// asked for the change is notified and mailed.
        /// </summary>
        [HttpPost]
        public ActionResult RequestUpdate(EmpTransactionModel model)
        {
            #region Check User Privileges for Action

            if (!CheckAuthorization((int)AdminCommPrivileges.SaveEmpTransaction))
            {
                return View(UnAuthorized);
            }

            #endregion

            #region Save Model

            // Either a body or at least one attachment is required. Both checks answer under the
            // error key, like the model errors in Save.
            if (string.IsNullOrEmpty(model.Body) && !model.TransactionFiles.Any())
            {
                return Json(new { exception = false, error = global::Models.AdminComm.Resources.EmpTransactionRes.MsgSelectAtLeastAttachementOrTransactionContent });
            }

            if (string.IsNullOrEmpty(model.Comment))
            {
                return Json(new { exception = false, error = global::Models.AdminComm.Resources.EmpTransactionRes.CommentRequired });
            }

            try
            {
                #region Init Vars & Objects

                bool isSuccess = false;

                int nextUserCode;

                // Create email body of the mail
                EmailTemplateModel emailTemplate = new EmailTemplateModel();

                // Get time with correct user time zone
                DateTime dateNow = GetClientDateTime(DateTime.UtcNow);

                EmpTransactionRepository repository = new EmpTransactionRepository(ConnectionString, CurrentLanguage);

                EmpTransactionModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntity = repository.GetEmpTransactionForLog(model.EmpTransactionCode.GetValueOrDefault());
                }

                #endregion

                #region Save Data

                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
                {
                    #region Get Previous User Code from Current Transaction List

                    // The user to answer is whoever last sent this transaction to the current
                    // user, read inside the scope.
                    nextUserCode = repository.GetLastHistoryOfTransaction(model.EmpTransactionCode.GetValueOrDefault(), CurrentUser.UserCode)
                        .FromUserCode;

                    #endregion

                    #region Add Transaction History
                    // The last history row addressed to that user supplies the step number, so the
                    // resubmitted row stays on that step. For example, if user 7's last incoming
                    // row is at step 2, the new row to user 7 also gets step 2.
                    EmpTransactionHistoryModel lastTransactionHistory = repository.GetLastHistoryOfTransaction(model.EmpTransactionCode.GetValueOrDefault(), nextUserCode);

                    EmpTransactionHistoryModel transactionHistory = new EmpTransactionHistoryModel();
                    // The status comes from the posted model rather than being fixed here, and it
                    // is echoed back in the response.
                    transactionHistory.EmpTransactionStatusCode = model.EmpTransactionStatusCode;
                    transactionHistory.FromUserCode = CurrentUser.UserCode;
                    transactionHistory.ChangeDate = dateNow;
                    transactionHistory.ChangeDateHijri = DateUtilities.ConvertDateToHijri(dateNow);
                    transactionHistory.Comment = model.Comment;
                    transactionHistory.ToUserCode = nextUserCode;
                    transactionHistory.StepNumber = lastTransactionHistory.StepNumber;

                    // The attachment list goes to the repository with the body, and the files on
                    // disk are synced afterwards by SaveTransactionFiles.
                    repository.UpdateTransaction(model.EmpTransactionCode.GetValueOrDefault(), model.Body, transactionHistory, model.TransactionFiles);
                    #endregion

                    // Files are synced only after the repository reports success, so a refused
                    // update leaves the archive folder untouched.
                    if (repository.OperationResult > 0)
                    {
                        // Create EmpTransaction Attachments
                        SaveTransactionFiles(model);
                        isSuccess = true;
                    }


                    if (isSuccess)
                    {
                        #region Send Notification

                        emailTemplate = GetEmailTemplate(model.EmpTransactionCode.GetValueOrDefault(), EmailTemplateCodes.EmpTransactionEdit);

                        // Save Notification Message In CommonDB
                        NotificationRepository notificationRepository = new NotificationRepository(ConnectionString, CurrentLanguage);
                        // The notification uses the EmpTransactionEdit template and goes to the
                        // same user the history row is addressed to.
                        notificationRepository.Add(new NotificationModel
                        {
                            NotificationTypeCode = (int)EmailTemplateCodes.EmpTransactionEdit,
                            EntityCode = model.EmpTransactionCode.GetValueOrDefault(),
                            Subject = emailTemplate.Subject,
                            Body = emailTemplate.Body,
                            CreatedBy = CurrentUser.UserCode,
                            CreationDate = dateNow,
                            NotificationUrl = Url.Action("Index", "EmpTransaction", new { area = "AdminComm" }),
                            NotificationUsers = { new NotificationUserModel { UserCode = nextUserCode, IsReaded = false } }
                        });

                        // A failed notification turns isSuccess false, leaving the scope
                        // incomplete so the body, file list and history changes are rolled back.
                        isSuccess = (notificationRepository.OperationResult) > 0;

                        #endregion

                    }

                    if (isSuccess)
                    {
                        // Transaction Completed Successfully
                        scope.Complete();
                    }
                }

                #endregion

                #region Send Mail

                string responseMessage = isSuccess ? global::Models.Base.Resources.ValidationMessageRes.SaveSuccess : global::Models.Base.Resources.ValidationMessageRes.SaveFailed;

                //SendMail- Send To Previous user who requested update
                bool isNotifyUserSuccess = false;

                if (isSuccess)
                {
                    // Get Mailing List for Users who set in Track to Notify
                    SecurityUserRepository usersRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                    List<SecurityUserModel> usersToNotify = usersRepository.GetUsersByIds(new List<int>() { nextUserCode });
                    List<System.Net.Mail.MailAddress> toMailingList = GetToMailingList(usersToNotify, emailTemplate.EmailTemplateTypeCode);
                    if (toMailingList != null && toMailingList.Any())
                    {
                        // The mail is tagged EmpTransactionUpdate with the transaction code.
                        string tempEmailFile = "EmpTransactionUpdate";

                        SendMailWithEmbeddedImagesAsync(ConnectionString, toMailingList
                            , null, null, emailTemplate.Subject, emailTemplate.Body
                            , Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""),
                            tempEmailFile, model.EmpTransactionCode.GetValueOrDefault(), (int)EmailTemplateTypes.Notification);

                        isNotifyUserSuccess = true;
                    }
                }

                #endregion

                #region Save Log

                if (isSuccess && AppSettings.AuditingDataEnabled)
                {
                    // The change is logged through LogDataSave with the state read before the
                    // scope, so it appears as an update of the transaction.
                    LogDataSave(model.EmpTransactionCode.GetValueOrDefault(), oldEntity);
                }

                #endregion

                return Json(new
                {
                    exception = false,
                    result = isSuccess,
                    message = responseMessage,
                    empTransactionStatusCode = model.EmpTransactionStatusCode,
                    isNotifyUserSuccess = isNotifyUserSuccess
                });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Web, "Save Employee Transaction Error");
            }

            return Json(new { exception = false, result = false, message = global::Models.Base.Resources.ValidationMessageRes.GeneralError });
            #endregion
        }

        #endregion

        /// <summary>
        /// Marks the history row addressed to the current user for this transaction as received,
        /// with the time in both calendars. It runs without a TransactionScope on each GET of
        /// Details and RequestUpdate, and nothing is logged when the repository reports no change.
        /// </summary>
        private void UpdateTransactionHistoryReceiving(int id)
        {
            EmpTransactionRepository repository = new EmpTransactionRepository(ConnectionString, CurrentLanguage);

            List<EmpTransactionHistoryModel> oldHistoryEntities = null;
            if (AppSettings.AuditingDataEnabled)
            {
                oldHistoryEntities = repository.GetEmpTransactionHistoryForLog(id);
            }

            // Get time with correct user time zone
            DateTime dateNow = GetClientDateTime(DateTime.UtcNow);

            // Only the transaction code and the receiving user identify the row; the repository is
            // given nothing else to choose which history entry to update.
            EmpTransactionHistoryModel transactionHistory = new EmpTransactionHistoryModel()
            {
                EmpTransactionCode = id,
                ToUserCode = CurrentUser.UserCode,
                IsRecieved = true,
                ReceivingDate = dateNow,
                ReceivingDateHijri = DateUtilities.ConvertDateToHijri(dateNow)
            };

            repository.UpdateTransactionHistoryReceiving(transactionHistory);

            if (repository.OperationResult > 0 && AppSettings.AuditingDataEnabled)
            {
                LogDataTransactionHistory(id, oldHistoryEntities
                    , (int)DataTransactionOperation.Receive);
            }
        }

        /// <summary>
        /// Logs history changes by wrapping the before and after lists in otherwise empty
        /// EmpTransactionModel shells, so the audit compares only TransactionHistories. type picks
        /// the remark, and any value outside the three handled operations leaves both remarks
        /// empty. AuditType is always Update.
        /// </summary>
        private void LogDataTransactionHistory(int empTransactionCode, List<EmpTransactionHistoryModel> oldEntities, int type)
        {
            HttpRequestBase request = HttpContext.Request;
            int userCode = CurrentUser.UserCode;

            string connectionString = this.ConnectionString;
            string loggingConnectionString = this.LoggingConnectionString;

            EmpTransactionRepository repo = new EmpTransactionRepository(connectionString, CurrentLanguage);
            // The after list is read on the request thread, after the caller's write, and before
            // the logging thread starts.
            List<EmpTransactionHistoryModel> newEntities = repo.GetEmpTransactionHistoryForLog(empTransactionCode);

            var thread = new Thread(new ParameterizedThreadStart((object t) =>
            {
                var oldEntity = new EmpTransactionModel()
                {
                    TransactionHistories = oldEntities
                };

                var newEntity = new EmpTransactionModel()
                {
                    TransactionHistories = newEntities
                };

                string logRemarks = string.Empty;
                string logRemarksAr = string.Empty;

                if (type == (int)DataTransactionOperation.Receive)
                {
                    logRemarks = "Receiving Employee Transaction";
                    logRemarksAr = "إستلام معاملة موظف";
                }
                else if (type == (int)DataTransactionOperation.Accept)
                {
                    logRemarks = "Accepting Employee Transaction";
                    logRemarksAr = "الموافقة على معاملة موظف";
                }
                else if (type == (int)DataTransactionOperation.RequestUpdate)
                {
                    // Only for RequestUpdate are the shells given the transaction code and a
                    // status change; for receive and accept the code stays unset and only the
                    // history lists differ.
                    oldEntity.EmpTransactionCode = empTransactionCode;
                    oldEntity.EmpTransactionStatusCode = (int)EmpTransactionStatus.Notified;

                    newEntity.EmpTransactionCode = empTransactionCode;
                    newEntity.EmpTransactionStatusCode = (int)EmpTransactionStatus.UpdateRequest;

                    logRemarks = "Updating Employee Transaction";
                    logRemarksAr = "تعديل معاملة موظف";
                }

                LoggingModel log = new LoggingModel()
                {
                    Remarks = logRemarks,
                    RemarksAr = logRemarksAr,
                    AuditType = AuditTypes.Update,
                    OldEntity = oldEntity,
                    NewEntity = newEntity
                };

                LogAsync(request, userCode, SystemMenus.EmpTransaction
                    , new List<LoggingModel> { log }
                    , connectionString, loggingConnectionString);
            }));

            thread.IsBackground = true;
            thread.Start();
        }

        #endregion

    }
}
