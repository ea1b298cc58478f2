/*
 * Refers an employee transaction on to the administrative-communication workflow by creating a new
 * transaction from it. The GET action prefills a TransactionModel from the employee transaction,
 * and the Kendo read actions feed its old attachments and comments to grids. The POST action
 * re-checks the status, then inside one TransactionScope it saves the transaction with its
 * histories and files, hides the chosen employee history rows, closes the employee transaction and
 * stores a notification. Only after the scope commits does it queue e-mail and, when auditing is
 * on, write audit entries on a background thread.
 */
using BLL.AdminComm;
using ERPWeb.Controllers;
using BLL.Base;
using BLL.Common;
using ERPWeb.Helper;
using ERPWeb.Models;
using global::Models.AdminComm;
using global::Models.Base;
using global::Models.Base.Resources;
using global::Models.Common;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Transactions;
using System.Web;
using System.Web.Mvc;
using ACMode = global::Models.AdminComm.ACModes;
using AuthorityTypes = global::Models.AdminComm.Constants.AuthorityKinds;
using AuthorizationCodes = global::Models.Base.AdminCommPrivileges;
using TransactionStatuses = global::Models.Base.TransactionStatus;
using EmpTransactionStatuses = global::Models.AdminComm.EmpTransactionStatus;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    public class EmpTransactionFeatureController : BaseController
    {
        /// <summary>
        /// Builds the referral form for employee transaction id; nothing is saved here, and the
        /// POST overload repeats the status decision made below.
        /// </summary>
        [Audit]
        public ActionResult EmpTransactionReferral(int id)
        {
            if (!CheckAuthorization((int)AuthorizationCodes.EmployeeTransactionReferral))
            {
                return View(UnAuthorized);
            }
            // A user with no authorities gets a message window instead of the form, because the
            // model needs the user's first authority code.
            if (CurrentUser.UserAuthorities == null)
            {
                return View("_ShowMessage", new WindowMessage
                {
                    Message = ValidationMessageRes.MsgUserAuthorityUndefined
                });
            }
            // One client-local timestamp is reused for every date on the model, so the Gregorian
            // and Hijri values always describe the same moment.
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);

            var empTransactionRepo = new EmpTransactionRepository(ConnectionString, CurrentLanguage);
            var empTransaction = empTransactionRepo.GetById(id);

            var model = new TransactionModel();
            // The user's first listed authority becomes the releasing authority of the new
            // transaction.
            model.AuthorityCode = CurrentUser.UserAuthorities.First().AuthorityCode;
            model.LocationCode = CurrentUser.LocationCode;
            model.TransactionDate = clientDateTime;
            model.TransactionDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
            model.CreatedBy = CurrentUser.UserCode;
            model.CreationDate = clientDateTime;
            model.CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);

            // Subject, body and priority are copied from the employee transaction so the referral
            // starts with the same content.
            model.Body = empTransaction.Body;
            model.Subject = empTransaction.Subject;
            model.PriorityDegreeCode = empTransaction.PriorityDegreeCode;
            model.EmpTransactionCode = empTransaction.EmpTransactionCode;
            model.IsExternal = false;

            // In location-wise referral mode, or for a user holding an Administration-kind
            // authority, the transaction goes straight to ClosedAndPublished and gets its year and
            // serial now; otherwise it waits in CheckingForClosure.
            if (AppSettings.ACMode == (int)ACMode.TransactionsReferralToAdministrationLocationWise ||
                (CurrentUser.UserAuthorities?.Any(p => p.AuthorityKind == (byte)AuthorityTypes.Administration) ?? false))
            {
                var transactionRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
                // Only the last two digits of the year are kept, so a year ending in 07 is stored
                // as 7.
                var year = (byte)(clientDateTime.Year % 100);
                model.TransactionStatusCode = (int)TransactionStatuses.ClosedAndPublished;
                model.AuthoritySerial = CurrentUser.UserAuthorities.First().AuthoritySerial;
                model.TransactionYear = year;
                // The serial is the next free number for this location and two-digit year, taken
                // from the transaction repository.
                model.TransactionSerial = transactionRepo.GetNextTransactionSerial(model.LocationCode, year);
            }
            else
            {
                model.TransactionStatusCode = (int)TransactionStatuses.CheckingForClosure;
            }

            // The view only needs the count here; the attachment rows themselves are loaded by
            // EmpTransactionOldAttachments_Read.
            ViewBag.OldAttachmentCount = empTransactionRepo.GetEmpTransactionAttachments(id).Count;

            var authorityRepo = new AuthorityRepository(ConnectionString, CurrentLanguage);

            ViewBag.UserAuthorities = authorityRepo.GetUserAuthorities(CurrentUser.UserCode, CurrentUser.LocationCode);
            ViewBag.Authorities = authorityRepo.GetAuthoritiesByLocation(CurrentUser.LocationCode);

            var lookupRepo = new LookupRepository(ConnectionString, CurrentLanguage);

            ViewBag.ActionTypes = lookupRepo.GetActionTypes();

            // Ajax callers get the partial view for a window, other callers get the full page.
            if (IsAjaxRequest(Request))
            {
                return PartialView(model);
            }
            return View(model);
        }

        /// <summary>
        /// Kendo grid read for the employee transaction's attachments; ToDataSourceResult applies
        /// the grid's paging, sorting and filtering to the list.
        /// </summary>
        public ActionResult EmpTransactionOldAttachments_Read([DataSourceRequest] DataSourceRequest request, int empTransactionCode)
        {
            if (!CheckAuthorization((int)AuthorizationCodes.EmployeeTransactionReferral))
            {
                return View(UnAuthorized);
            }
            var empTransactionRepo = new EmpTransactionRepository(ConnectionString, CurrentLanguage);

            var lstAttachments = empTransactionRepo.GetEmpTransactionAttachments(empTransactionCode);

            return Json(lstAttachments.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Kendo grid read for the employee transaction's comments, shaped the same way as the
        /// attachments grid.
        /// </summary>
        public ActionResult EmpTransactionOldComments_Read([DataSourceRequest] DataSourceRequest request, int empTransactionCode)
        {
            if (!CheckAuthorization((int)AuthorizationCodes.EmployeeTransactionReferral))
            {
                return View(UnAuthorized);
            }
            var empTransactionRepo = new EmpTransactionRepository(ConnectionString, CurrentLanguage);

            var lstComments = empTransactionRepo.GetEmpTransactionComments(empTransactionCode);

            return Json(lstComments.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Saves the referral posted from the form and answers with JSON carrying success, message,
        /// final status and whether mail was queued.
        /// </summary>
        [HttpPost]
        public ActionResult EmpTransactionReferral(TransactionModel model)
        {
            if (!CheckAuthorization((int)AuthorizationCodes.EmployeeTransactionReferral))
            {
                return View(UnAuthorized);
            }
            if (CurrentUser.UserAuthorities == null)
            {
                return View("_ShowMessage", new WindowMessage
                {
                    Message = ValidationMessageRes.MsgUserAuthorityUndefined
                });
            }
            // In department referral mode the new transaction is announced to the user's AC
            // authority, so a zero code stops the save before anything is written.
            if (CurrentUser.ACAuthorityCode == 0 && AppSettings.ACMode == (int)ACMode.TransactionsReferralToDepartment)
            {
                return View("_ShowMessage", new WindowMessage
                {
                    Message = ValidationMessageRes.MsgACAuthorityUndefinedForLocation
                });
            }
            if (!ModelState.IsValid)
            {
                return Json(new { IsSuccess = false, Msg = GetModelError() });
            }

            // The posted status is not taken on trust: ClosedAndPublished is kept only under the
            // same mode or Administration-authority rule the GET action used, otherwise it becomes
            // CheckingForClosure.
            if (model.TransactionStatusCode == (int)TransactionStatuses.ClosedAndPublished &&
                AppSettings.ACMode != (int)ACMode.TransactionsReferralToAdministrationLocationWise &&
                !(CurrentUser.UserAuthorities?.Any(p => p.AuthorityKind == (byte)AuthorityTypes.Administration) ?? false))
            {
                model.TransactionStatusCode = (int)TransactionStatuses.CheckingForClosure;
            }

            try
            {
                //in IncomingTransactionAuthority should be Delegated Authority
                if (model.TransactionStatusCode == (int)TransactionStatuses.ClosedAndPublished)
                {
                    var authorityDelegationRepo = new AuthorityDelegationRepository(ConnectionString, CurrentLanguage);

                    foreach (var item in model.TransactionAuthorities)
                    {
                        // The delegation is looked up for the transaction date; a null result
                        // keeps the original authority. This runs before the histories and
                        // recipient lists are built, because both read item.AuthorityCode.
                        var delegatedAuthorityCode = authorityDelegationRepo.GetDelegatedAuthority(item.AuthorityCode, model.TransactionDate);

                        if (delegatedAuthorityCode != null)
                        {
                            item.AuthorityCode = delegatedAuthorityCode.GetValueOrDefault();
                        }
                    }
                }

                var result = false;
                var emailTemplateModel = new EmailTemplateModel();
                var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                var lstUsers = new List<SecurityUserModel>();
                var changesSubject = "";
                var empTransactionRepo = new EmpTransactionRepository(ConnectionString, CurrentLanguage);

                // The employee transaction is read before any change so the audit log can compare
                // old and new states.
                EmpTransactionModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntity = empTransactionRepo.GetEmpTransactionForLog(model.EmpTransactionCode.GetValueOrDefault());
                }

                // All repository writes below share this ambient transaction; Complete is reached
                // only when every step reported success, and leaving the block without it rolls
                // them back.
                using (var scope = new TransactionScope(TransactionScopeOption.Required))
                {
                    // Histories are attached before Add so they are saved together with the
                    // transaction row.
                    model.TransactionHistories.AddRange(CreateTransactionHistories(clientDateTime, model));

                    var transactionRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
                    // Add returns the new transaction code, and OperationResult above zero is the
                    // success signal every step below relies on.
                    model.TransactionCode = transactionRepo.Add(model);
                    if (transactionRepo.OperationResult > 0)
                    {
                        // Files are moved after Add because their target folder is named after the
                        // new TransactionCode.
                        SaveTransactionFiles(model);

                        result = true;
                    }

                    // LstEmpTransHistoryCode is optional; when it is null this step is skipped and
                    // result stays true.
                    if (result && model.LstEmpTransHistoryCode != null)
                    {
                        empTransactionRepo.UpdateVisibleTransactionHistory(model.LstEmpTransHistoryCode);
                        result = empTransactionRepo.OperationResult > 0;
                    }

                    if (result)
                    {
                        // The employee transaction is always marked ClosedAndPublished, whichever
                        // status the new transaction got.
                        var empTransHistory = new EmpTransactionHistoryModel();
                        empTransHistory.EmpTransactionCode = model.EmpTransactionCode.GetValueOrDefault();
                        empTransHistory.EmpTransactionStatusCode = (int)EmpTransactionStatuses.ClosedAndPublished;
                        empTransHistory.FromUserCode = CurrentUser.UserCode;
                        empTransHistory.ChangeDate = clientDateTime;
                        empTransHistory.ChangeDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                        empTransHistory.Comment = model.Comment;

                        empTransactionRepo.UpdateEmpTransactionStatus(model.EmpTransactionCode.GetValueOrDefault(), empTransHistory);

                        result = empTransactionRepo.OperationResult > 0;
                    }

                    if (result)
                    {
                        var emailTemplateCode = EmailTemplateCodes.None;
                        // The status picks both the template and the recipients: the user's AC
                        // authority for CheckingForClosure, the target authorities for
                        // ClosedAndPublished. Any other status keeps None and an empty user list.
                        switch (model.TransactionStatusCode)
                        {
                            case (int)TransactionStatuses.CheckingForClosure:
                                emailTemplateCode = EmailTemplateCodes.AdminCommNewTransactionDepartment;
                                lstUsers = GetUserCodeList(new List<int> { CurrentUser.ACAuthorityCode });
                                changesSubject = "NewTransaction";
                                break;
                            case (int)TransactionStatuses.ClosedAndPublished:
                                emailTemplateCode = EmailTemplateCodes.AdminCommIncomingTransactionDepartment;
                                var incomingAuthorityCode = model.TransactionAuthorities.Select(p => p.AuthorityCode).ToList();
                                lstUsers = GetUserCodeList(incomingAuthorityCode);
                                changesSubject = "IncomingTransaction";
                                break;
                        }

                        emailTemplateModel = GetEmailTemplate(model.TransactionCode.GetValueOrDefault(), emailTemplateCode);

                        // The in-app notification is written inside the scope, so a failed insert
                        // rolls back the whole referral.
                        result = SendNotificationToUsers(clientDateTime, model, emailTemplateModel, lstUsers, emailTemplateCode);
                    }

                    if (result)
                    {
                        scope.Complete();
                    }
                }
                var message = result ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;

                var mailSent = false;
                if (result)
                {
                    // Mail is sent only after the scope has committed; the recipients are narrowed
                    // by the template's type code.
                    var toMailingList = GetToMailingList(lstUsers, emailTemplateModel.EmailTemplateTypeCode);

                    if (toMailingList != null && toMailingList.Any())
                    {
                        // The send is queued and not awaited, so mailSent means the mail was
                        // handed off, not that it was delivered.
                        SendMailWithEmbeddedImagesAsync(ConnectionString, toMailingList, null, null, emailTemplateModel.Subject, emailTemplateModel.Body,
                            Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""), changesSubject, model.EmpTransactionCode.GetValueOrDefault(), 2, null, false, true);

                        mailSent = true;
                    }
                }

                if (result && AppSettings.AuditingDataEnabled)
                {
                    // Auditing runs only after a successful commit, so no log entry describes a
                    // rolled-back referral.
                    LogDataTransactionReferral(model.EmpTransactionCode.GetValueOrDefault(), oldEntity, model.TransactionCode.GetValueOrDefault());
                }

                return Json(new { IsSuccess = result, Msg = message, model.TransactionStatusCode, Infoby = mailSent });
            }
            catch (Exception ex)
            {
                // Any exception is logged and answered with the general error; if it was thrown
                // inside the using block, the scope is disposed without Complete and the writes
                // are rolled back.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Transaction Error");
            }
            return Json(new { IsSuccess = false, Msg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Writes two audit entries, one for the employee transaction and one for the new
        /// transaction, on a background thread so the response does not wait for them.
        /// </summary>
        private void LogDataTransactionReferral(int empTransactionCode, EmpTransactionModel oldEntity, int transactionCode)
        {
            // Request, user code and connection strings are read on the request thread into
            // locals, and the thread works only from these copies.
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var dbLoggingConnection = LoggingConnectionString;

            Thread loggingThread = new Thread(t =>
            {
                var repo = new EmpTransactionRepository(connectionString, CurrentLanguage);
                // Reading the entity again after the commit gives the new state to compare with
                // oldEntity.
                var newEntity = repo.GetEmpTransactionForLog(empTransactionCode);
                var remarks = $"Referral Transaction for Employee {newEntity.EmployeeCode} to Department";
                var remarksAr = $"إحالة معاملة الموظف {newEntity.EmployeeCode} للإدارة";

                var logModels = new List<global::Models.Base.LoggingModel>();
                logModels.Add(new global::Models.Base.LoggingModel
                {
                    NewEntity = newEntity,
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.EmployeeTransactionReferral
                });

                var transactionRepo = new TransactionRepository(connectionString, CurrentLanguage);
                var newTransaction = transactionRepo.GetTransactionForLog(transactionCode);
                // The transaction entry has no OldEntity because the transaction did not exist
                // before this referral.
                logModels.Add(new global::Models.Base.LoggingModel
                {
                    NewEntity = newTransaction,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.AdminCommReferral
                });

                LogAsync(request, userCode, SystemMenus.EmployeeTransaction, logModels, connectionString, dbLoggingConnection);
            });

            // A background thread does not keep the process alive, so pending audit work can be
            // lost when the application shuts down.
            loggingThread.IsBackground = true;
            loggingThread.Start();
        }

        /// <summary>
        /// Builds the history rows for the new transaction. CheckingForClosure gets one row
        /// exported to the user's AC authority; ClosedAndPublished gets one row per target
        /// authority; any other status gives an empty list.
        /// </summary>
        private List<TransactionHistoryModel> CreateTransactionHistories(DateTime clientDateTime, TransactionModel model)
        {
            var transHistories = new List<TransactionHistoryModel>();
            if (model.TransactionStatusCode == (int)TransactionStatuses.CheckingForClosure)
            {
                var transHistory = new TransactionHistoryModel();
                transHistory.TransactionStatusCode = model.TransactionStatusCode;
                transHistory.ChangedBy = CurrentUser.UserCode;
                transHistory.ChangeDate = clientDateTime;
                transHistory.ChangeDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                transHistory.Comment = model.Comment;
                transHistory.AuthorityReleaseCode = model.AuthorityCode;
                transHistory.AuthorityExportCode = CurrentUser.ACAuthorityCode;
                transHistories.Add(transHistory);
            }
            else if (model.TransactionStatusCode == (int)TransactionStatuses.ClosedAndPublished)
            {
                foreach (var item in model.TransactionAuthorities)
                {
                    var transHistory = new TransactionHistoryModel();
                    transHistory.TransactionStatusCode = model.TransactionStatusCode;
                    transHistory.ChangedBy = CurrentUser.UserCode;
                    transHistory.ChangeDate = clientDateTime;
                    transHistory.ChangeDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                    transHistory.Comment = model.Comment;
                    transHistory.AuthorityReleaseCode = model.AuthorityCode;
                    transHistory.AuthorityExportCode = item.AuthorityCode;
                    transHistories.Add(transHistory);
                }
            }

            return transHistories;
        }

        /// <summary>
        /// Stores one notification for the transaction, with a link to TransactionFlow that carries
        /// the encrypted transaction code, and one unread NotificationUser row per recipient;
        /// success is OperationResult above zero.
        /// </summary>
        private bool SendNotificationToUsers(DateTime clientDateTime, TransactionModel model, EmailTemplateModel emailTemplate,
            List<SecurityUserModel> lstUsers, EmailTemplateCodes emailTemplateCode)
        {
            var notificationRepo = new NotificationRepository(ConnectionString, CurrentLanguage);

            var notification = new NotificationModel
            {
                NotificationTypeCode = (int)emailTemplateCode,
                EntityCode = model.TransactionCode.GetValueOrDefault(),
                Subject = emailTemplate.Subject,
                Body = emailTemplate.Body,
                CreatedBy = CurrentUser.UserCode,
                CreationDate = clientDateTime,
                NotificationUrl = Url.Action("Index", "TransactionFlow", new { area = "AdminComm" }) +
                                  "?SrchTransactionCode=" + model.TransactionCode.GetValueOrDefault().ToString().EncryptUrl()
            };

            //Add NotificationUser List
            foreach (var item in lstUsers)
            {
                notification.NotificationUsers.Add(new NotificationUserModel
                {
                    UserCode = item.SecurityUserCode.GetValueOrDefault(),
                    IsReaded = false
                });
            }

            notificationRepo.Add(notification);

            return notificationRepo.OperationResult > 0;
        }

        /// <summary>
        /// Resolves the users attached to the given authority codes through the security-user
        /// authority repository.
        /// </summary>
        private List<SecurityUserModel> GetUserCodeList(List<int> authoritiesIds)
        {
            var securityUserAuthorityRepo = new SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);

            return securityUserAuthorityRepo.GetAuthoritiesUsers(authoritiesIds);
        }

        /// <summary>
        /// Loads a short summary of the saved transaction and its template, then renders only the
        /// template body with Razor over the transaction fields; the subject is returned as stored.
        /// </summary>
        private EmailTemplateModel GetEmailTemplate(int transactionCode, EmailTemplateCodes emailTemplateCode)
        {
            var transRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
            var transaction = transRepo.GetTransactionMinDetail(transactionCode);

            var emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate = emailTemplateRepo.GetEmailTemplate((int)emailTemplateCode);

            var fields = new TransactionFields();
            fields.TransactionEncode = transaction.TransactionEncode;
            fields.ReleaseAuthority = transaction.AuthorityName;
            // A fixed yyyy-MM-dd format keeps the date in the mail the same whatever the current
            // culture is.
            fields.TransactionDate = transaction.TransactionDate.ToString("yyyy-MM-dd");
            fields.PriorityDegree = transaction.PriorityDegreeName;
            fields.TransactionKind = transaction.IsExternal ? CommonRes.MsgExternal : CommonRes.MsgInternal;
            fields.Subject = transaction.Subject;
            fields.Body = transaction.Body;

            emailTemplate.Body = emailTemplate.Body.RazorParse(fields);
            return emailTemplate;
        }

        /// <summary>
        /// Moves the listed files into the folder of the new transaction, then removes any file
        /// there that is not listed.
        /// </summary>
        private void SaveTransactionFiles(TransactionModel model)
        {
            //move attachments to its transaction folder
            var updateFolder = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.AdminCommTransactionFolder ?? ""), model.TransactionCode.GetValueOrDefault().ToString("0000000"));

            foreach (var transactionfile in model.TransactionFiles)
            {
                // Files marked FromEmpTrans come from the employee transaction's own folder, named
                // with the same seven-digit padding; all others come from the current user's
                // temporary archive folder.
                var sourceFolder = transactionfile.FromEmpTrans
                    ? Server.MapPath(CommonHelper.SelectedBranch.AdminCommEmpTransactionFolder +
                                     model.EmpTransactionCode.GetValueOrDefault().ToString("0000000"))
                    : Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);
                var sourceFile = Path.Combine(sourceFolder, transactionfile.FilePath);

                // Both the source path and the target path must stay inside their folders; a
                // FilePath such as "..\x" resolves outside them and aborts the save with an
                // exception.
                if (!IsInsideFolder(sourceFolder, sourceFile) ||
                    !IsInsideFolder(updateFolder, Path.Combine(updateFolder, transactionfile.FilePath)))
                {
                    throw new InvalidOperationException("Invalid transaction file path: " + transactionfile.FilePath);
                }

                AttachmentHelper.SaveRequestFile(updateFolder, sourceFile, transactionfile.FilePath);
            }

            //Delete any file that is not in the transaction file list
            if (Directory.Exists(updateFolder))
            {
                var updateFolderDirInfo = new DirectoryInfo(updateFolder);
                var files = updateFolderDirInfo.GetFiles();
                // Names are compared with != on strings, which is ordinal and case-sensitive, so
                // "A.pdf" on disk does not match a listed "a.pdf" and is deleted.
                foreach (var file in files.Where(file => model.TransactionFiles.All(p => p.FilePath != file.Name)))
                {
                    file.Delete();
                }
            }
        }

        /// <summary>
        /// Tests whether path resolves under folder. The base gets exactly one trailing separator,
        /// so with folder C:\a\b the path C:\a\bc\f fails the prefix test while C:\a\b\f passes;
        /// the comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            var baseFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) +
                           Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }
    }
}
