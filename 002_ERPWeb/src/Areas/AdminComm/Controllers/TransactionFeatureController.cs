/*
 * Routes an administrative-communication transaction between authorities. The actions choose which
 * authorities receive the transaction or an image of it, close it, refer it to the main location,
 * revoke a referral, send reminder e-mails and wipe all transaction data. Write actions share one
 * shape: take an old snapshot, diff it against the posted set, then run repository writes and
 * in-app notifications inside a TransactionScope that is completed only when every step reports
 * success. E-mails and a background audit-log thread are started only after the scope ends. Grid
 * reads return Kendo DataSourceResult JSON, and page actions return a partial view for AJAX
 * requests or a full view otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Transactions;
using System.Web.Mvc;
using BLL.AdminComm;
using BLL.Base;
using BLL.Common;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using ERPWeb.Models;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.AdminComm;
using Models.AdminComm.Constants;
using Models.AdminComm.Resources;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using TransactionStatus = Models.Base.TransactionStatus;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    /// <summary>
    /// Every action builds its own repositories from ConnectionString and CurrentLanguage.
    /// CurrentUser, CheckAuthorization, GetClientDateTime, GetToMailingList,
    /// SendMailWithEmbeddedImagesAsync and LogAsync come from BaseController. Wherever transSource
    /// appears, 1 selects the incoming privilege or menu and any other value selects the outgoing
    /// one.
    /// </summary>
    public class TransactionFeatureController : BaseController
    {
        /// <summary>
        /// Grid read of the authorities attached to a transaction, filtered by the user's location,
        /// the optional serial and name filters, the configured AC mode and the user's own
        /// authorities.
        /// </summary>
        public ActionResult TransactionAuthorities_Read([DataSourceRequest]DataSourceRequest request,
            int transactionCode, string authoritySerial, string authorityName)
        {
            var transAuthoritiesRepo = new TransactionAuthorityRepository(ConnectionString, CurrentLanguage);
            // The config value is parsed with Convert.ToBoolean, so it must be the text "true" or
            // "false" in any letter case. Any other text throws FormatException, which this action
            // does not catch.
            var oneAuthorityPending = Convert.ToBoolean(CommonHelper.GetConfigParameter("ACPendingOnOneAuthority").ConfigValue);
            var result = transAuthoritiesRepo.GetTransactionAuthorities((int)CurrentUser.LocationCode, transactionCode,
                authoritySerial, authorityName, AppSettings.ACMode, CurrentUser.UserAuthorities);

            // With the one-authority-pending setting on, every row is sent back with NeedReply
            // cleared, whatever the repository returned for it.
            if (oneAuthorityPending)
            {
                foreach (var transactionAuthorityModel in result)
                    transactionAuthorityModel.NeedReply = false;
            }

            // Kendo applies the grid's paging, sorting and filtering to the list in memory before
            // it is serialised. AllowGet is needed because the grid reads with GET.
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Grid read of the authorities that can receive an image of the transaction, limited to
        /// the given locations and, when authorityCode is set, to that authority.
        /// </summary>
        public ActionResult SendImageTransactionToAuthorities_Read([DataSourceRequest]DataSourceRequest request, int transactionCode,
            int? authorityCode, List<byte?> locationCode)
        {
            // A null or empty location list falls back to the user's own location. For example, a
            // request with no locations for a user at location 3 queries with the list {3}.
            if (locationCode == null || locationCode.Count == 0)
            {
                locationCode = new List<byte?> { (byte?)CurrentUser.LocationCode };
            }

            var transAuthoritiesRepo = new TransactionAuthorityRepository(ConnectionString, CurrentLanguage);
            var result = transAuthoritiesRepo.GetAuthoritiesForSendTransactionImage(locationCode, transactionCode, authorityCode);
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Opens the form for sending a transaction image. It is gated only by the
        /// incoming-transactions privilege, so images are handled as incoming work here.
        /// </summary>
        public ActionResult SendImageTransactionToAuthorities(int transactionCode)
        {
            var acModuleCode = AdminCommPrivileges.IncomingTransactions;
            if (!CheckAuthorization((int)acModuleCode)) return View(UnAuthorized);

            // A null UserAuthorities means the user holds no authority. The form is replaced by a
            // message, because later actions need an acting authority.
            if (CurrentUser.UserAuthorities == null)
                return View("_ShowMessage",
                    new WindowMessage { Message = ValidationMessageRes.MsgUserAuthorityUndefined });

            ViewBag.TransactionCode = transactionCode;
            ViewBag.LocationCode = CurrentUser.LocationCode;
            var acMenuCode = AdminCommPrivileges.IncomingTransactions;
            // The view flag is computed with the same privilege that was checked above.
            ViewBag.CanShowActionType = CheckAuthorization((int)acMenuCode);

            var lookupRepo = new LookupRepository(ConnectionString, CurrentLanguage);
            // Action types feed a dropdown in the form.
            ViewBag.ActionTypes = lookupRepo.GetActionTypes();

            if (Request.IsAjaxRequest())
                return PartialView();
            return View();
        }

        /// <summary>
        /// Opens the send-to-authorities form for an incoming (transSource 1) or outgoing
        /// transaction.
        /// </summary>
        public ActionResult SendToAuthorities(int transactionCode, int transSource)
        {
            // For example, transSource 1 requires IncomingTransactions, while 2 or any other value
            // requires OutgoingTransactions.
            var acModuleCode = transSource == 1 ? AdminCommPrivileges.IncomingTransactions : AdminCommPrivileges.OutgoingTransactions;
            if (!CheckAuthorization((int)acModuleCode))
                return View(UnAuthorized);

            if (CurrentUser.UserAuthorities == null)
                return View("_ShowMessage",
                    new WindowMessage { Message = ValidationMessageRes.MsgUserAuthorityUndefined });

            ViewBag.TransactionCode = transactionCode;
            ViewBag.TransSource = transSource;
            // Opening the form needs the module privilege above, but CanShowActionType depends on
            // the narrower SendToAuthorities or SendToAuthoritiesOfOutgoing privilege. A user may
            // therefore see the form without the action-type choice.
            var acMenuCode = transSource == 1 ? AdminCommPrivileges.SendToAuthorities : AdminCommPrivileges.SendToAuthoritiesOfOutgoing;
            ViewBag.CanShowActionType = CheckAuthorization((int)acMenuCode);

            var lookupRepo = new LookupRepository(ConnectionString, CurrentLanguage);
            ViewBag.ActionTypes = lookupRepo.GetActionTypes();

            if (Request.IsAjaxRequest())
                return PartialView();
            return View();
        }

        /// <summary>
        /// Receives the complete desired set of image recipients for one transaction, saves it,
        /// notifies added and removed authorities, and e-mails their users after commit. The
        /// JsonFilter attribute deserialises the posted JSON body into the list parameter.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "transactionAuthorities", JsonDataType = typeof(List<TransactionAuthorityImageModel>))]
        public ActionResult SendTransactionImageToAuthorities(List<TransactionAuthorityImageModel> transactionAuthorities)
        {
            var acModuleCode = AdminCommPrivileges.IncomingTransactions;
            if (!CheckAuthorization((int)acModuleCode)) return View(UnAuthorized);

            try
            {
                var result = false;
                var emailInformEmployees = new EmailTemplateModel();
                var emailDropNotification = new EmailTemplateModel();

                // The first element supplies the transaction and location codes for the whole
                // batch, so every posted row is expected to belong to one transaction. A null or
                // empty list throws here, and the catch below returns GeneralError.
                var transactionCode = transactionAuthorities[0].TransactionCode;
                var locationCode = transactionAuthorities[0].locationCode;
                // The client time is taken once, so every row in the batch carries the same
                // SendImageDate.
                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                transactionAuthorities.ForEach(p =>
                {
                    p.SendImageDate = clientDateTime;
                    p.SendImageBy = CurrentUser.UserCode;
                });

                var transactionAuthorityRepo = new TransactionAuthorityRepository(ConnectionString, CurrentLanguage);
                // This snapshot is taken before the save. It is used for the diff below and later
                // becomes OldEntity in the audit log.
                var oldAuthorities = transactionAuthorityRepo.GetImageTransactionAuthoritiesForLog(transactionCode, locationCode);

                var newAuthoritiesIds = transactionAuthorities.Select(p => p.AuthorityCode).ToList();
                // Removed means present before and absent now. For example, old {3,5} and posted
                // {5,7} give removed {3}.
                var removedAuthoritiesIds = oldAuthorities.Select(p => p.AuthorityCode)
                    .Except(newAuthoritiesIds).ToList();

                // Added means the code is missing from the old snapshot; other field changes are
                // ignored. With old {3,5} and posted {5,7}, added is {7}.
                var addedAuthorityIds = new List<int>();
                foreach (var transactionAuthorityModel in transactionAuthorities)
                {
                    var findAuth = oldAuthorities.FirstOrDefault(p => p.AuthorityCode == transactionAuthorityModel.AuthorityCode);
                    if (findAuth is null) addedAuthorityIds.Add(transactionAuthorityModel.AuthorityCode);
                }

                // The save and both notification inserts share this scope. If any step fails,
                // Complete is skipped and disposing the scope rolls back the work enlisted in it.
                using (var scTran = new TransactionScope(TransactionScopeOption.Required))
                {
                    transactionAuthorityRepo.SaveSendTransactionImageAuthorities(transactionAuthorities, CurrentUser.LocationCode);
                    // The repository's OperationResult from its last call is the only success
                    // signal; zero or less counts as failure.
                    result = transactionAuthorityRepo.OperationResult > 0;

                    if (result)
                    {
                        // SendNotificationToUsers runs even when addedAuthorityIds is empty.
                        emailInformEmployees = GetEmailTemplate(transactionCode, EmailTemplateCodes.SendTransactionImage);
                        result = SendNotificationToUsers(transactionCode, emailInformEmployees, addedAuthorityIds,
                            EmailTemplateCodes.SendTransactionImage);
                    }

                    // The revoke notice is sent only when at least one authority was dropped, and
                    // only if everything before it succeeded.
                    if (result && removedAuthoritiesIds.Count > 0)
                    {
                        emailDropNotification = GetEmailTemplate(transactionCode, EmailTemplateCodes.RevokeTransactionImage);
                        result = SendNotificationToUsers(transactionCode, emailDropNotification,
                            removedAuthoritiesIds, EmailTemplateCodes.RevokeTransactionImage);
                    }

                    if (result)
                    {
                        scTran.Complete();
                    }
                }

                var resultMessage = result
                    ? ValidationMessageRes.SaveSuccess
                    : ValidationMessageRes.SaveFailed;

                // In this action isInSideSystem turns true only when revoke mails are queued.
                // Mails for added authorities leave it unchanged.
                var isInSideSystem = false;
                if (result)
                {
                    // E-mails go out only after the scope has ended with success, so no mail
                    // reports a change that was rolled back.
                    var securityUserAuthorityRepo = new SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);
                    var notifiedUsers = securityUserAuthorityRepo.GetAuthoritiesUsers(addedAuthorityIds);

                    // GetToMailingList receives the template's type code. A null or empty result
                    // means no mail is sent for that group.
                    var toMails = GetToMailingList(notifiedUsers, emailInformEmployees.EmailTemplateTypeCode);
                    if (toMails != null && toMails.Any())
                        SendMailWithEmbeddedImagesAsync(ConnectionString, toMails, null, null, emailInformEmployees.Subject, emailInformEmployees.Body,
                            Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""),
                            "SendTransactionImage", transactionCode, (int)NotificationUserType.Users);

                    if (removedAuthoritiesIds.Count > 0)
                    {
                        var notifiedUsers2 = securityUserAuthorityRepo.GetAuthoritiesUsers(removedAuthoritiesIds);
                        var toMails2 = GetToMailingList(notifiedUsers2, emailDropNotification.EmailTemplateTypeCode);
                        if (toMails2 != null && toMails2.Any())
                        {
                            isInSideSystem = true;
                            SendMailWithEmbeddedImagesAsync(ConnectionString, toMails2, null, null, emailDropNotification.Subject, emailDropNotification.Body,
                                Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""),
                                "RevokeTransactionImage", transactionCode, (int)NotificationUserType.Users);
                        }
                    }
                }

                // Log
                if (result && AppSettings.AuditingDataEnabled)
                    LogDataSendTransImageToAuthorities(transactionCode, oldAuthorities, locationCode);

                // The client gets a success flag, the localised save message and whether any
                // in-system mail was queued.
                return Json(new
                {
                    result,
                    message = resultMessage,
                    isInSideSystem
                });
            }
            catch (Exception e)
            {
                // Any exception, including one from the first-element read or a failed repository
                // call, is logged and falls through to the generic failure JSON below.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Application, "Send To Authorities Error");
            }

            return Json(new
            {
                result = false,
                message = ValidationMessageRes.GeneralError
            });
        }

        /// <summary>
        /// Writes an audit entry comparing the image recipients before and after the save. The
        /// entry is written on a background thread so the response is not delayed.
        /// </summary>
        private void LogDataSendTransImageToAuthorities(int transCode, List<TransactionAuthorityImageModel> oldAuthorities, List<byte?> locationCode)
        {
            // Request, user code and both connection strings are copied into locals on the request
            // thread. The background thread then uses these captured values.
            var httpRequestBase = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var threadCheckOut = new Thread(t =>
            {
                var transactionAuthorityRepo = new TransactionAuthorityRepository(connectionString, CurrentLanguage);
                // This re-read happens on the background thread after the scope has committed, so
                // it reflects the saved set used as NewEntity.
                var newAuthorities = transactionAuthorityRepo.GetImageTransactionAuthoritiesForLog(transCode, locationCode);

                var logginModel = new LoggingModel
                {
                    OldEntity = new TransactionModel { TransactionCode = transCode, TransactionImageAuthorities = oldAuthorities },
                    NewEntity = new TransactionModel { TransactionCode = transCode, TransactionImageAuthorities = newAuthorities },
                    Remarks = "Send Transaction Image to Authorities",
                    RemarksAr = "إرسال المعاملة للجهات",
                    AuditType = AuditTypes.Update
                };
                // Image sends are always logged under the incoming-transactions menu.
                var systemMenus = SystemMenus.IncomingTransactions;
                LogAsync(httpRequestBase, userCode, systemMenus, new List<LoggingModel> { logginModel }, connectionString, loggingConnectionString);
            });
            // A background thread does not keep the process alive if it is still logging at
            // shutdown.
            threadCheckOut.IsBackground = true;
            threadCheckOut.Start();
        }

        /// <summary>
        /// Saves the authorities a transaction is sent to, writes history rows for new or changed
        /// recipients, sends notifications, and after commit sends e-mails and an audit entry.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "transactionAuthorities", JsonDataType = typeof(List<TransactionAuthorityModel>))]
        public ActionResult SendToAuthoritiesSave(List<TransactionAuthorityModel> transactionAuthorities, int transSource)
        {
            var acModuleCode = transSource == 1 ? AdminCommPrivileges.IncomingTransactions : AdminCommPrivileges.OutgoingTransactions;
            if (!CheckAuthorization((int)acModuleCode)) return View(UnAuthorized);

            try
            {
                var result = false;
                var emailAddAuthorities = new EmailTemplateModel();
                var emailDropAuthorities = new EmailTemplateModel();

                // As in the image action, the first row supplies the transaction code, and an
                // empty list ends in the catch with GeneralError.
                var transactionCode = transactionAuthorities[0].TransactionCode;
                var lookupTransactionRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
                List<TransactionHistoryModel> oldHistory = null;
                // The history snapshot is read only when auditing is on. Otherwise oldHistory
                // stays null and is never used.
                if (AppSettings.AuditingDataEnabled)
                    oldHistory = lookupTransactionRepo.GetTransactionHistoryForLog(transactionCode);

                var transactionAuthorityRepo = new TransactionAuthorityRepository(ConnectionString, CurrentLanguage);
                var oldAuthorities = transactionAuthorityRepo.GetTransactionAuthoritiesForLog(transactionCode);

                var newAuthoritiesIds = transactionAuthorities.Select(p => p.AuthorityCode).ToList();
                var removedAuthoritiesIds = oldAuthorities.Select(p => p.AuthorityCode)
                    .Except(newAuthoritiesIds).ToList();

                var addedAuthorityIds = new List<int>();
                foreach (var transactionAuthorityModel in transactionAuthorities)
                {
                    var findAuth = oldAuthorities.FirstOrDefault(p => p.AuthorityCode == transactionAuthorityModel.AuthorityCode);
                    // Unlike the image action, an existing authority whose NeedReply flag changed
                    // also counts as added. With old {5 needs reply} and posted {5 no reply, 7},
                    // added is {5,7}.
                    if (findAuth == null || findAuth.NeedReply != transactionAuthorityModel.NeedReply)
                        addedAuthorityIds.Add(transactionAuthorityModel.AuthorityCode);
                }

                using (var scTran = new TransactionScope(TransactionScopeOption.Required))
                {
                    // The location code is cast to int for this save, while the image save takes
                    // it as is.
                    transactionAuthorityRepo.SaveTransactionAuthorities(transactionAuthorities, (int)CurrentUser.LocationCode);
                    result = transactionAuthorityRepo.OperationResult > 0;

                    // History rows are written only when at least one authority was added or
                    // changed, and only after a successful save.
                    if (result && addedAuthorityIds.Any())
                    {
                        // Add Transaction History [Opened]
                        var transactionStatusCode = lookupTransactionRepo.GetTransactionStatus(transactionCode);
                        // One client timestamp is shared by every history row, and its Hijri form
                        // is derived from it.
                        var date = GetClientDateTime(DateTime.UtcNow);
                        var transactionHistories = new List<TransactionHistoryModel>();

                        int actionAuthorityCode;
                        // Choosing the acting authority: a user with exactly one authority acts as
                        // that authority. For incoming transactions the transaction's own
                        // authority is used.
                        if (CurrentUser.UserAuthorities.Count == 1)
                            actionAuthorityCode = CurrentUser.UserAuthorities.First().AuthorityCode;
                        else if (transSource == 1)
                        {
                            actionAuthorityCode = lookupTransactionRepo.GetTransactionMinDetail(transactionCode).AuthorityCode;
                        }
                        else
                        {
                            // For outgoing transactions with several user authorities, the first
                            // of the transaction's authorities that the user also holds is used.
                            // If there is no common code, First throws and the catch returns
                            // GeneralError.
                            var authoritieCodes = transactionAuthorityRepo.GetTransactionAuthoritiesIdz(transactionCode);
                            actionAuthorityCode = authoritieCodes.Intersect(CurrentUser.UserAuthorities.Select(p => p.AuthorityCode)).First();
                        }

                        // One history row per added authority: the recipient becomes
                        // AuthorityExportCode and the acting authority AuthorityReleaseCode. A
                        // null current status is stored as 0.
                        foreach (var addedAuthorityId in addedAuthorityIds)
                        {
                            transactionHistories.Add(new TransactionHistoryModel
                            {
                                TransactionCode = transactionCode,
                                ChangeDate = date,
                                AuthorityExportCode = addedAuthorityId,
                                AuthorityReleaseCode = actionAuthorityCode,
                                ChangeDateHijri = DateUtilities.ConvertDateToHijri(date),
                                ChangedBy = CurrentUser.UserCode,
                                TransactionStatusCode = transactionStatusCode ?? 0
                            });
                        }
                        lookupTransactionRepo.SaveTransactionHistories(transactionHistories);
                        // A failed history save makes result false, which blocks the notifications
                        // and the commit.
                        result = lookupTransactionRepo.OperationResult > 0;
                    }
                    if (result)
                    {
                        // This action uses the same SendTransactionImage and
                        // RevokeTransactionImage templates as the image action.
                        emailAddAuthorities = GetEmailTemplate(transactionCode, EmailTemplateCodes.SendTransactionImage);
                        result = SendNotificationToUsers(transactionCode, emailAddAuthorities, addedAuthorityIds,
                            EmailTemplateCodes.SendTransactionImage);
                    }

                    if (result && removedAuthoritiesIds.Count > 0)
                    {
                        emailDropAuthorities = GetEmailTemplate(transactionCode, EmailTemplateCodes.RevokeTransactionImage);
                        result = SendNotificationToUsers(transactionCode, emailDropAuthorities,
                            removedAuthoritiesIds, EmailTemplateCodes.RevokeTransactionImage);
                    }

                    // The scope commits only when the save, any history rows and both notification
                    // steps all report success.
                    if (result)
                    {
                        scTran.Complete();
                    }
                }

                var resultMessage = result
                    ? ValidationMessageRes.SaveSuccess
                    : ValidationMessageRes.SaveFailed;

                var isInSideSystem = false;
                if (result)
                {
                    // Mails are sent after commit, following the same pattern as the image action.
                    // isInSideSystem again reflects only the revoke mails.
                    var securityUserAuthorityRepo = new SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);
                    var notifiedUsers = securityUserAuthorityRepo.GetAuthoritiesUsers(addedAuthorityIds);

                    var toMails = GetToMailingList(notifiedUsers, emailAddAuthorities.EmailTemplateTypeCode);
                    if (toMails != null && toMails.Any())
                        SendMailWithEmbeddedImagesAsync(ConnectionString, toMails, null, null, emailAddAuthorities.Subject, emailAddAuthorities.Body,
                            Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""),
                            "SendTransactionImage", transactionCode, (int)NotificationUserType.Users);

                    if (removedAuthoritiesIds.Count > 0)
                    {
                        var notifiedUsers2 = securityUserAuthorityRepo.GetAuthoritiesUsers(removedAuthoritiesIds);
                        var toMails2 = GetToMailingList(notifiedUsers2, emailDropAuthorities.EmailTemplateTypeCode);
                        if (toMails2 != null && toMails2.Any())
                        {
                            isInSideSystem = true;
                            SendMailWithEmbeddedImagesAsync(ConnectionString, toMails2, null, null, emailDropAuthorities.Subject, emailDropAuthorities.Body,
                                Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""),
                                "RevokeTransactionImage", transactionCode, (int)NotificationUserType.Users);
                        }
                    }
                }

                // Log
                if (result && AppSettings.AuditingDataEnabled)
                {
                    // oldAuthorities and oldHistory were captured before the scope, so the audit
                    // entry compares the state before and after the commit.
                    LogDataSendToAuthorities(transactionCode, oldAuthorities, oldHistory, transSource);
                }

                return Json(new
                {
                    result,
                    message = resultMessage,
                    isInSideSystem
                });
            }
            catch (Exception e)
            {
                // Logged under the same heading as the image action, then falls through to the
                // generic failure JSON.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Application, "Send To Authorities Error");
            }

            return Json(new
            {
                result = false,
                message = ValidationMessageRes.GeneralError
            });
        }

        /// <summary>
        /// Background audit entry for a send: it logs the authority list and the history rows
        /// before and after. The menu is chosen by transSource.
        /// </summary>
        private void LogDataSendToAuthorities(int transCode, List<TransactionAuthorityModel> oldAuthorities, List<TransactionHistoryModel> oldHistory, int transSource)
        {
            var httpRequestBase = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var threadCheckOut = new Thread(t =>
            {
                var transactionAuthorityRepo = new TransactionAuthorityRepository(connectionString, CurrentLanguage);
                // Both new snapshots are read on the background thread after commit.
                var newAuthorities = transactionAuthorityRepo.GetTransactionAuthoritiesForLog(transCode);

                var lookupTransactionRepo = new TransactionRepository(connectionString, CurrentLanguage);
                var newHistory = lookupTransactionRepo.GetTransactionHistoryForLog(transCode);

                var logginModel = new LoggingModel
                {
                    OldEntity = new TransactionModel { TransactionCode = transCode, TransactionAuthorities = oldAuthorities, TransactionHistories = oldHistory },
                    NewEntity = new TransactionModel { TransactionCode = transCode, TransactionAuthorities = newAuthorities, TransactionHistories = newHistory },
                    Remarks = "Send Transaction to Authorities",
                    RemarksAr = "إرسال المعاملة للجهات",
                    AuditType = AuditTypes.Update
                };
                var systemMenus = transSource == 1 ? SystemMenus.IncomingTransactions : SystemMenus.OutgoingTransactions;
                LogAsync(httpRequestBase, userCode, systemMenus, new List<LoggingModel> { logginModel }, connectionString, loggingConnectionString);
            });
            threadCheckOut.IsBackground = true;
            threadCheckOut.Start();
        }

        /// <summary>
        /// Loads a reply's summary and renders the given e-mail template's Razor body against it.
        /// It returns the template with Subject as stored and Body replaced.
        /// </summary>
        EmailTemplateModel GetReplyEmailTemplate(int transactionReplyCode, EmailTemplateCodes emailTemplateCode)
        {
            var transactionReplyRepository = new TransactionReplyRepository(ConnectionString, CurrentLanguage);
            var reply = transactionReplyRepository.GetReplyMinDetail(transactionReplyCode);
            var model = new TransactionReplyFields
            {
                TransactionEncode = reply.TransactionEncode,
                AuthorityName = reply.AuthorityName,
                CreatedByName = reply.CreatedByName,
                ReplyDate = reply.CreationDate?.ToString("yyyy-MM-dd HH:mm:ss"),
                Comment = reply.ReplyBody
            };

            var emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate = emailTemplateRepo.GetEmailTemplate((int)emailTemplateCode);
            // RazorParse overwrites the Body of the template instance just loaded from the
            // repository.
            emailTemplate.Body = emailTemplate.Body.RazorParse(model);
            return emailTemplate;
        }

        /// <summary>
        /// Renders an e-mail template for a transaction. The transaction's summary fields are
        /// mapped into TransactionFields and fed to the template's Razor body.
        /// </summary>
        EmailTemplateModel GetEmailTemplate(int transactionCode, EmailTemplateCodes emailTemplateCode)
        {
            var transactionRepository = new TransactionRepository(ConnectionString, CurrentLanguage);
            var transaction = transactionRepository.GetTransactionMinDetail(transactionCode);

            var emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate = emailTemplateRepo.GetEmailTemplate((int)emailTemplateCode);

            // The transaction date is formatted without time, for example 2024-01-05, and
            // IsExternal picks the localised external or internal label.
            var model = new TransactionFields
            {
                TransactionEncode = transaction.TransactionEncode,
                ReleaseAuthority = transaction.AuthorityName,
                TransactionDate = transaction.TransactionDate.ToString("yyyy-MM-dd"),
                PriorityDegree = transaction.PriorityDegreeName,
                TransactionKind = transaction.IsExternal ? CommonRes.MsgExternal : CommonRes.MsgInternal,
                Subject = transaction.Subject,
                Body = transaction.Body
            };

            emailTemplate.Body = emailTemplate.Body.RazorParse(model);
            return emailTemplate;
        }

        /// <summary>
        /// Creates one in-app notification for the transaction, with one unread recipient row per
        /// user of the given authorities. It returns whether the repository insert reported
        /// success.
        /// </summary>
        bool SendNotificationToUsers(int transactionCode, EmailTemplateModel emailTemplate, List<int> authoritiesIdz,
            EmailTemplateCodes emailTemplateCode)
        {
            // The creation time is taken from the client clock, as everywhere else in this
            // controller.
            var currentDate = GetClientDateTime(DateTime.UtcNow);
            var notifiedUsers = GetNotifiedUsers(authoritiesIdz); // get users of authorities available
            if (notifiedUsers != null)
            {
                // NotificationUrl points at TransactionFlow/Index with the transaction code passed
                // encrypted in SrchTransactionCode, so the link opens the flow page already
                // searched for this transaction.
                var notification = new NotificationModel
                {
                    NotificationTypeCode = (int)emailTemplateCode,
                    EntityCode = transactionCode,
                    Subject = emailTemplate.Subject,
                    Body = emailTemplate.Body,
                    CreatedBy = CurrentUser.UserCode,
                    CreationDate = currentDate,
                    NotificationUrl = Url.Action("Index", "TransactionFlow", new { area = "AdminComm" }) + "?SrchTransactionCode=" + EncryptionManager.EncryptUrl(transactionCode.ToString()),
                };

                // Duplicate user codes are not removed, so a user belonging to two of the listed
                // authorities gets two recipient rows.
                foreach (var notifiedUser in notifiedUsers)
                {
                    notification.NotificationUsers.Add(new NotificationUserModel
                    {
                        UserCode = notifiedUser,
                        IsReaded = false
                    });
                }

                var notificationRepo = new NotificationRepository(ConnectionString, CurrentLanguage);
                notificationRepo.Add(notification);
                return notificationRepo.OperationResult > 0;
            }
            else
                return true;
        }

        /// <summary>
        /// Maps authority users to their security user codes. A null code becomes 0, and the Select
        /// is evaluated only when the caller enumerates it.
        /// </summary>
        IEnumerable<int> GetNotifiedUsers(List<int> authoritiesIds)
        {
            var securityUserAuthorityRepo = new SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);
            var users = securityUserAuthorityRepo.GetAuthoritiesUsers(authoritiesIds);
            return users.Select(p => p.SecurityUserCode.GetValueOrDefault());
        }

        /// <summary>
        /// Closes a transaction on behalf of the user's authority. The transaction must currently
        /// be pending on that authority.
        /// </summary>
        [HttpPost]
        public ActionResult CloseTransaction(int id, string comment, int transSource)
        {
            var acModuleCode = transSource == 1 ? AdminCommPrivileges.CloseIncomingTransaction : AdminCommPrivileges.CloseOutgoingTransaction;
            if (!CheckAuthorization((int)acModuleCode)) return View(UnAuthorized);

            if (CurrentUser.UserAuthorities == null)
                return View("_ShowMessage",
                    new WindowMessage { Message = ValidationMessageRes.MsgUserAuthorityUndefined });

            var transactionRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
            var oneAuthorityPending = Convert.ToBoolean(CommonHelper.GetConfigParameter("ACPendingOnOneAuthority").ConfigValue);
            // The pending list respects the one-authority-pending setting, the same setting used
            // by the grid read.
            var pendingAuthorities = transactionRepo.GetPendingAuthorities(id, oneAuthorityPending)
                .Select(a => a.AuthorityCode.Value).ToList();

            // Only the user's single UserAuthorityCode is checked. For example, with pending {4,9}
            // a user whose code is 9 may close, while a user with code 5 gets the
            // pending-on-another-authority message.
            if (!pendingAuthorities.Contains(CurrentUser.UserAuthorityCode))
                return Json(new { result = false, message = ValidationMessageRes.MsgTransactionPendingOnAnotherAuthority });

            bool result;
            string resultMessage;
            try
            {
                // Log
                List<TransactionHistoryModel> oldHistory = null;
                // The history snapshot is taken before closing so the audit entry can show the
                // status change.
                if (AppSettings.AuditingDataEnabled)
                    oldHistory = transactionRepo.GetTransactionHistoryForLog(id);

                // The acting authority is chosen by the same three-way rule as in
                // SendToAuthoritiesSave.
                int actionAuthorityCode;
                if (CurrentUser.UserAuthorities.Count == 1)
                    actionAuthorityCode = CurrentUser.UserAuthorities.First().AuthorityCode;
                else if (transSource == 1)
                {
                    actionAuthorityCode = transactionRepo.GetTransactionMinDetail(id).AuthorityCode;
                }
                else
                {
                    // If the user holds none of the transaction's authorities, First below throws
                    // and the catch returns GeneralError.
                    var transactionAuthorityRepo = new TransactionAuthorityRepository(ConnectionString, CurrentLanguage);
                    var authoritieCodes = transactionAuthorityRepo.GetTransactionAuthoritiesIdz(id);
                    // to avoid if user has two authorities and one of it has action on transaction
                    actionAuthorityCode = authoritieCodes.Intersect(CurrentUser.UserAuthorities.Select(p => p.AuthorityCode)).First();
                }

                var date = GetClientDateTime(DateTime.UtcNow);
                // The repository receives the client time and its Hijri form together with the
                // comment and the acting authority.
                transactionRepo.CloseTransaction(id, CurrentUser.UserCode, date, DateUtilities.ConvertDateToHijri(date),
                        comment, actionAuthorityCode);
                if (transactionRepo.OperationResult > 0)
                {
                    result = true;
                    resultMessage = TransactionRes.MsgTransactionCloseSuccess;
                }
                else
                {
                    result = false;
                    resultMessage = TransactionRes.MsgTransactionCloseFailed;
                }

                // update notification to read
                if (result)
                {
                    // After a successful close, notifications tied to the transaction and to all
                    // of its replies are marked as closed. This runs without a TransactionScope.
                    var notificationRepo = new NotificationRepository(ConnectionString, CurrentLanguage);
                    var transactionReplyRepo = new TransactionReplyRepository(ConnectionString, CurrentLanguage);
                    var replyCodes = transactionReplyRepo.GetAllReplyByTransCode(id);
                    notificationRepo.UpdateNotificationClosed(id, replyCodes);
                }

                if (result && AppSettings.AuditingDataEnabled)
                {
                    // The audit entry is only started when the close succeeded and auditing is on,
                    // so oldHistory is present.
                    LogDataCloseTransaction(id, oldHistory, transSource);
                }
            }
            catch (Exception e)
            {
                result = false;
                resultMessage = ValidationMessageRes.GeneralError;
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Application, "Close Transaction Error");
            }

            return Json(new { result, message = resultMessage });
        }

        /// <summary>
        /// Background audit entry for a close. Each side's TransactionStatusCode is taken from the
        /// last row of its history list, so both lists must be non-empty.
        /// </summary>
        private void LogDataCloseTransaction(int transCode, List<TransactionHistoryModel> oldHistory, int transSource)
        {
            var httpRequestBase = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var threadCheckOut = new Thread(t =>
            {
                var lookupTransactionRepo = new TransactionRepository(connectionString, CurrentLanguage);
                // The new history is read on the background thread after the close has been
                // written.
                var newHistory = lookupTransactionRepo.GetTransactionHistoryForLog(transCode);

                var logginModel = new LoggingModel
                {
                    OldEntity = new TransactionModel { TransactionCode = transCode, TransactionStatusCode = oldHistory.Last().TransactionStatusCode, TransactionHistories = oldHistory },
                    NewEntity = new TransactionModel { TransactionCode = transCode, TransactionStatusCode = newHistory.Last().TransactionStatusCode, TransactionHistories = newHistory },
                    Remarks = "Close Transaction",
                    RemarksAr = "إنهاء المعاملة",
                    AuditType = AuditTypes.Update
                };
                var systemMenus = transSource == 1 ? SystemMenus.IncomingTransactions : SystemMenus.OutgoingTransactions;
                LogAsync(httpRequestBase, userCode, systemMenus, new List<LoggingModel> { logginModel }, connectionString, loggingConnectionString);
            });
            threadCheckOut.IsBackground = true;
            threadCheckOut.Start();
        }

        /// <summary>
        /// Shows the clear-all page only to users flagged IsSST; everyone else gets the
        /// unauthorised view.
        /// </summary>
        public ActionResult ClearTransactions()
        {
            if (!CurrentUser.IsSST)
            {
                return View(UnAuthorized);
            }

            return View();
        }

        /// <summary>
        /// Deletes every transaction and then both archive folders. It is limited to IsSST users.
        /// </summary>
        [HttpPost]
        public ActionResult ClearTransactions(int id)
        {
            if (!CurrentUser.IsSST)
            {
                return View(UnAuthorized);
            }

            var result = false;
            try
            {
                // The archive folders are removed only when DeleteAllTransactions reported
                // affected rows, and only in that case is the scope completed.
                using (var scTran = new TransactionScope(TransactionScopeOption.Required))
                {
                    var transactionRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
                    transactionRepo.DeleteAllTransactions();
                    if (transactionRepo.OperationResult > 0)
                    {
                        // TempArchiveFolder is removed first, then ArchiveFolder, each recursively
                        // and only if it exists.
                        var archiveFolder = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder ?? "");
                        if (Directory.Exists(archiveFolder))
                        {
                            Directory.Delete(archiveFolder, true);
                        }
                        archiveFolder = Server.MapPath(CommonHelper.SelectedBranch.ArchiveFolder ?? "");
                        if (Directory.Exists(archiveFolder))
                        {
                            Directory.Delete(archiveFolder, true);
                        }
                        result = true;
                    }
                    if (result)
                    {
                        scTran.Complete();
                    }
                }
            }
            catch (Exception e)
            {
                // On any exception result stays false and the error is logged.
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Application, "Clear Transactions Error");
            }

            return Json(new
            {
                result
            });
        }

        /// <summary>
        /// Opens the reminder e-mail form. It first rejects users without authorities or without a
        /// CEO authority, and, in DALTATOMode, users without an AC authority.
        /// </summary>
        [HttpGet]
        public ActionResult SendEmail(int transactionCode, int transSource)
        {
            var acModuleCode = transSource == 1 ? AdminCommPrivileges.SendEmailOfIncoming : AdminCommPrivileges.SendEmailOfOutgoing;
            if (!CheckAuthorization((int)acModuleCode))
            {
                return View(UnAuthorized);
            }

            if (CurrentUser.UserAuthorities == null)
                return View("_ShowMessage",
                    new WindowMessage { Message = ValidationMessageRes.MsgUserAuthorityUndefined });

            // CEO Authority undefined for the current location
            if (CurrentUser.CEOAuthorityCode == 0)
                return View("_ShowMessage",
                    new WindowMessage { Message = ValidationMessageRes.MsgCEOAuthorityUndefinedForLocation });

            // The AC authority check applies only in DALTATOMode, because only that mode adds the
            // AC authority to the recipient list in GetAuthorities.
            if (CurrentUser.ACAuthorityCode == 0 && AppSettings.ACMode == (int)ACModes.DALTATOMode)
                return View("_ShowMessage",
                    new WindowMessage { Message = ValidationMessageRes.MsgACAuthorityUndefinedForLocation });

            ViewBag.TransactionCode = transactionCode;
            // The recipient choices depend on the transaction's direction, status and locations.
            ViewBag.Authorities = GetAuthorities(transactionCode, transSource);

            var emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            // The stored ReminderTransaction template becomes the form's model, giving the user
            // editable subject and body text.
            var emailTemplateModel = emailTemplateRepo.GetById((int)EmailTemplateCodes.ReminderTransaction);
            if (Request.IsAjaxRequest())
            {
                return PartialView(emailTemplateModel);
            }
            return View(emailTemplateModel);
        }

        /// <summary>
        /// Builds the list of authorities a reminder can be sent to.
        /// </summary>
        List<AuthorityModel> GetAuthorities(int transactionCode, int transSource)
        {
            var transactionRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
            var transaction = transactionRepo.GetTransactionDetail(transactionCode);

            var result = new List<AuthorityModel>();
            // For incoming transactions, recipients exist only once the transaction is closed. An
            // open incoming transaction yields an empty list before the later filters.
            if (transSource == 1)
            {
                if (transaction.TransactionStatusCode == (int)TransactionStatus.Closed)
                {
                    var transactionAuthorityRepo = new TransactionAuthorityRepository(ConnectionString, CurrentLanguage);
                    var lstOtherExportAuthorities = transactionAuthorityRepo.GetTransactionAuthoritiesInfo(transaction.TransactionCode.GetValueOrDefault());
                    result.AddRange(lstOtherExportAuthorities);
                }
            }
            else
            {
                // For outgoing transactions, the issuing authority is always listed first. Its
                // location and kind come from the authority record, so the later filters can test
                // them.
                var authorityRepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
                var authority = authorityRepository.GetById(transaction.AuthorityCode);
                result.Add(new AuthorityModel
                {
                    AuthorityCode = transaction.AuthorityCode,
                    Name = transaction.AuthorityName,
                    LocationCode = authority.LocationCode,
                    AuthorityKind = authority.AuthorityKind
                });

                if (transaction.TransactionStatusCode == (int)TransactionStatus.Closed)
                {
                    var transactionAuthorityRepo = new TransactionAuthorityRepository(ConnectionString, CurrentLanguage);
                    var lstOtherExportAuthorities = transactionAuthorityRepo.GetTransactionAuthoritiesInfo(transaction.TransactionCode.GetValueOrDefault());
                    // Closed outgoing transactions also list the other attached authorities,
                    // except those the user holds. For example, with attached {2,6,8} and user
                    // authorities {6}, the list adds 2 and 8.
                    var otherExportAuthorities = lstOtherExportAuthorities.Where(p =>
                        !CurrentUser.UserAuthorities.Select(s => (int?)s.AuthorityCode).Contains(p.AuthorityCode));
                    result.AddRange(otherExportAuthorities);
                }
            }

            // For multi-location transactions only authorities at the user's location are kept. A
            // user who holds a CEO authority also keeps any CEO-kind entries.
            if (transaction.IsTransactionHasMultiLocation.GetValueOrDefault())
            {
                result = CurrentUser.UserAuthorities.Any(p => p.AuthorityKind == (int)AuthorityKinds.Ceo) ?
                    result.Where(p => p.LocationCode == CurrentUser.LocationCode
                    || p.AuthorityKind == (int)AuthorityKinds.Ceo).ToList() :
                    result.Where(p => p.LocationCode == CurrentUser.LocationCode).ToList();
            }

            // In DALTATOMode, a non-AC user whose list lacks an AC authority at their location
            // gets their location's AC authority appended. Only code and localised name are set on
            // that entry.
            var IsAcCode = CurrentUser.UserAuthorities.Any(p => p.AuthorityKind == (int)AuthorityKinds.Ac);
            if (AppSettings.ACMode == (int)ACModes.DALTATOMode)
                if (!IsAcCode && !IsAcExistInAuthorities(result))
                {
                    var authorityRepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
                    var authority = authorityRepository.GetById(CurrentUser.ACAuthorityCode);
                    result.Add(new AuthorityModel
                    {
                        AuthorityCode = CurrentUser.ACAuthorityCode,
                        Name = CurrentLanguage == Languages.Arabic ? authority.Arabic_Name : authority.Name
                    });
                }
            return result;
        }

        /// <summary>
        /// True when the list already holds an AC-kind authority at the user's current location.
        /// </summary>
        private bool IsAcExistInAuthorities(IEnumerable<AuthorityModel> lstAuthorities)
        {
            return lstAuthorities.Any(a => a.AuthorityKind == (int)AuthorityKinds.Ac && a.LocationCode == CurrentUser.LocationCode);
        }

        /// <summary>
        /// Sends a reminder to one authority as an in-app notification, then as e-mail to its
        /// users. ValidateInput(false) lets the edited body carry HTML past request validation.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SendEmail(int authorityCode, string subject, string body, int transactionCode)
        {
            // Either the incoming or the outgoing send-email privilege is enough, because this
            // action has no transSource.
            if (!(CheckAuthorization((int)AdminCommPrivileges.SendEmailOfIncoming) || CheckAuthorization((int)AdminCommPrivileges.SendEmailOfOutgoing)))
            {
                return View(UnAuthorized);
            }

            // The type code is set so GetToMailingList can filter recipients by the reminder
            // template type.
            var emailTemplate = new EmailTemplateModel
            {
                Subject = subject,
                Body = GetEmailTemplate(transactionCode, body),
                EmailTemplateTypeCode = (int)EmailTemplateCodes.ReminderTransaction
            };

            // There is no TransactionScope here; a failed notification insert only changes the
            // returned message and skips the mail.
            var result = SendNotificationToUsers(transactionCode, emailTemplate, new List<int> { authorityCode },
                EmailTemplateCodes.ReminderTransaction);

            var resultMessage = result
                ? TransactionRes.MsgSentEmailSuccessfully
                : TransactionRes.MsgFailedToSentEmail;

            var isInSideSystem = false;
            if (result)
            {
                var securityUserAuthorityRepo = new SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);
                // Users are read for the single chosen authority.
                var notifiedUsers = securityUserAuthorityRepo.GetAuthorityUsers(authorityCode);
                var toMails = GetToMailingList(notifiedUsers, emailTemplate.EmailTemplateTypeCode);
                if (toMails != null && toMails.Any())
                {
                    SendMailWithEmbeddedImagesAsync(ConnectionString, toMails, null, null, emailTemplate.Subject, emailTemplate.Body, Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""),
                        "ReminderTransaction", transactionCode, (int)NotificationUserType.Users);
                    isInSideSystem = true;
                }
            }

            // Unlike the other actions, the flag is returned under the key insideSystem.
            return Json(new
            {
                result,
                message = resultMessage,
                insideSystem = isInSideSystem
            });
        }

        string GetEmailTemplate(int transactionCode, string body)
        {
            var transactionRepository = new TransactionRepository(ConnectionString, CurrentLanguage);
            var transaction = transactionRepository.GetTransactionMinDetail(transactionCode);

            var model = new TransactionFields
            {
                TransactionEncode = transaction.TransactionEncode,
                ReleaseAuthority = transaction.AuthorityName,
                TransactionDate = transaction.TransactionDate.ToString("yyyy-MM-dd"),
                PriorityDegree = transaction.PriorityDegreeName,
                TransactionKind = transaction.IsExternal ? CommonRes.MsgExternal : CommonRes.MsgInternal,
                Subject = transaction.Subject,
                Body = transaction.Body
            };

            // The posted text is the user's own: its @Model.X fields are filled in as text, never compiled.
            if (string.IsNullOrEmpty(body))
                return body;
            // Longer property names are replaced first, so when one field name is a prefix of
            // another, the shorter name cannot consume part of the longer placeholder.
            foreach (var field in typeof(TransactionFields).GetProperties().OrderByDescending(p => p.Name.Length))
                body = body.Replace("@Model." + field.Name, System.Web.HttpUtility.HtmlEncode((string)field.GetValue(model)));
            return body;
        }

        /// <summary>
        /// Grid read of the export authorities available to the user at their location, optionally
        /// narrowed by authority, transaction and the delegate flag.
        /// </summary>
        public ActionResult TransactionExportAuthorities_Read([DataSourceRequest]DataSourceRequest request,
            int? authorityCode, int? transactionCode, bool isDelegate)
        {
            var transAuthoritiesRepo = new TransactionAuthorityRepository(ConnectionString, CurrentLanguage);
            var result = transAuthoritiesRepo.GetUserExportAuthorities(CurrentUser.LocationCode, CurrentUser.UserCode,
                authorityCode, transactionCode, isDelegate);

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Opens the referral form. It loads the main location's CEO authority as the default
        /// target, all authorities at the main location, and the user's authorities at the current
        /// location.
        /// </summary>
        public ActionResult ReferralToMainCompany(int id, bool isTransactionFlow = false)
        {
            if (!(CheckAuthorization((int)AdminCommPrivileges.ReferralToMainCompanyOfIncoming) ||
                    CheckAuthorization((int)AdminCommPrivileges.ReferralToMainCompanyOfOutgoing)))
            {
                return View(UnAuthorized);
            }

            ViewBag.TransactionCode = id;
            ViewBag.IsTransactionFlow = isTransactionFlow;
            var authorityRepo = new AuthorityRepository(ConnectionString, CurrentLanguage);
            ViewBag.AuthorityCode = authorityRepo.GetAuthorityByLocationAndKind(AppSettings.MainLocationCode, (int)AuthorityKinds.Ceo);
            ViewBag.Authorities = authorityRepo.GetAuthoritiesByLocation(AppSettings.MainLocationCode);
            ViewBag.MyAuthorities = authorityRepo.GetUserAuthorities(CurrentUser.UserCode, CurrentUser.LocationCode);

            if (Request.IsAjaxRequest())
                return PartialView();
            return View();
        }

        /// <summary>
        /// Refers a transaction to the main location. It adds a reply, records a referral history
        /// row, and notifies the main authority of both the transaction and the reply; e-mails
        /// follow after commit.
        /// </summary>
        [HttpPost]
        public ActionResult ReferralToMainCompany(int transactionCode, int releaseAuthorityCode, int exportAuthorityCode, string comment)
        {
            if (!(CheckAuthorization((int)AdminCommPrivileges.ReferralToMainCompanyOfIncoming) ||
                    CheckAuthorization((int)AdminCommPrivileges.ReferralToMainCompanyOfOutgoing)))
            {
                return View(UnAuthorized);
            }

            if (CurrentUser.UserAuthorities == null)
                return View("_ShowMessage",
                    new WindowMessage { Message = ValidationMessageRes.MsgUserAuthorityUndefined });

            try
            {
                var result = false;
                var currentDate = GetClientDateTime(DateTime.UtcNow);
                var emailTransaction = new EmailTemplateModel();
                var emailReply = new EmailTemplateModel();
                var transactionReply = new TransactionReplyModel();
                var authorityRepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
                // The target is the main location's AC authority in DALTATOMode, and its CEO
                // authority in every other mode.
                var mainAuthorityCode = authorityRepository.GetAuthorityByLocationAndKind(AppSettings.MainLocationCode,
                    AppSettings.ACMode == (int)ACModes.DALTATOMode ? (int)AuthorityKinds.Ac : (int)AuthorityKinds.Ceo);
                using (var scTran = new TransactionScope(TransactionScopeOption.Required))
                {
                    transactionReply.TransactionCode = transactionCode;
                    // The reply status follows the same mode: New in DALTATOMode,
                    // ReferralToMainCompany otherwise. This later decides which reply template and
                    // mail type are used.
                    transactionReply.ReplyStatusCode = AppSettings.ACMode == (int)ACModes.DALTATOMode ? (int)TransactionReplyStatus.New : (int)TransactionReplyStatus.ReferralToMainCompany;
                    transactionReply.AuthorityCode = releaseAuthorityCode;
                    transactionReply.ExportAuthorityCode = exportAuthorityCode;
                    transactionReply.ReplyBody = comment;
                    transactionReply.CreatedBy = CurrentUser.UserCode;
                    transactionReply.CreationDate = currentDate;
                    transactionReply.CreationDateHijri = DateUtilities.ConvertDateToHijri(currentDate);
                    // Both confidentiality degrees are fixed at 1 for referral replies.
                    transactionReply.ConfidentialityDegree = 1;
                    transactionReply.BodyConfidentialityDegree = 1;

                    var transactionReplyRepository = new TransactionReplyRepository(ConnectionString, CurrentLanguage);
                    // Add returns the new reply code, which links the history row to this reply.
                    transactionReply.TransactionReplyCode = transactionReplyRepository.Add(transactionReply);
                    if (transactionReplyRepository.OperationResult > 0)
                    {
                        // The history row moves the transaction to ReferralToMainCompany status,
                        // from the chosen release authority to the main authority.
                        var transactionHistory = new TransactionHistoryModel
                        {
                            TransactionStatusCode = (int)TransactionStatus.ReferralToMainCompany,
                            ChangedBy = CurrentUser.UserCode,
                            ChangeDate = currentDate,
                            ChangeDateHijri = DateUtilities.ConvertDateToHijri(currentDate),
                            AuthorityReleaseCode = releaseAuthorityCode,
                            AuthorityExportCode = mainAuthorityCode,
                            TransactionCode = transactionCode,
                            TransactionReplyCode = transactionReply.TransactionReplyCode
                        };

                        var transactionRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
                        // The export authority and main location code are passed along with the
                        // history for the repository's referral update.
                        transactionRepo.ReferralTransactionToMainCompany(transactionHistory,
                            AppSettings.MainLocationCode, exportAuthorityCode);
                        result = transactionRepo.OperationResult > 0;
                    }

                    if (result)
                    {
                        emailTransaction = GetEmailTemplate(transactionCode, EmailTemplateCodes.IncomingTransaction);
                        // The first notification announces the transaction itself to the main
                        // authority, using the IncomingTransaction template.
                        result = SendNotificationToUsers(transactionCode, emailTransaction, new List<int> { mainAuthorityCode },
                        EmailTemplateCodes.IncomingTransaction);
                    }
                    if (result)
                    {
                        // For example, in DALTATOMode the reply status is New, so the NewReply
                        // template is used; otherwise IncomingReply.
                        var emailTypeCode = transactionReply.ReplyStatusCode == (int)TransactionReplyStatus.New
                        ? EmailTemplateCodes.NewReply
                        : EmailTemplateCodes.IncomingReply;
                        emailReply = GetReplyEmailTemplate(transactionReply.TransactionReplyCode.GetValueOrDefault(), emailTypeCode);
                        result = SendNotificationToUsers(transactionCode, emailReply, new List<int> { mainAuthorityCode },
                            emailTypeCode);
                    }
                    // All four writes must succeed for the scope to commit.
                    if (result)
                    {
                        scTran.Complete();
                    }
                }

                var resultMessage = result
                    ? ValidationMessageRes.SaveSuccess
                    : ValidationMessageRes.SaveFailed;

                var isInSideSystem = false;
                if (result)
                {
                    var securityUserAuthorityRepo = new SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);
                    var notifiedUsers = securityUserAuthorityRepo.GetAuthoritiesUsers(new List<int> { mainAuthorityCode });
                    // The recipient list is filtered by the transaction template's type code. The
                    // same list is reused for the reply mail.
                    var toMails = GetToMailingList(notifiedUsers, emailTransaction.EmailTemplateTypeCode);
                    if (toMails != null && toMails.Any())
                    {
                        SendMailWithEmbeddedImagesAsync(ConnectionString, toMails, null, null, emailTransaction.Subject, emailTransaction.Body,
                            Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""),
                            "IncomingTransaction", transactionCode, (int)NotificationUserType.Users);

                        // The mail type label follows the reply status, mirroring the template
                        // choice made inside the scope.
                        var emailType = transactionReply.ReplyStatusCode == (int) TransactionReplyStatus.New
                            ? "NewReply"
                            : "IncomingReply";
                        SendMailWithEmbeddedImagesAsync(ConnectionString, toMails, null, null, emailReply.Subject, emailReply.Body,
                            Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""),
                            emailType, transactionCode, (int)NotificationUserType.Users);

                        isInSideSystem = true;
                    }
                }

                // replyStatus is returned so the client can tell which mode produced the reply.
                return Json(new
                {
                    result,
                    message = resultMessage,
                    replyStatus = transactionReply.ReplyStatusCode,
                    isInSideSystem
                });
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Application, "Referral Transaction to main Company Error");
            }

            return Json(new
            {
                result = false,
                message = ValidationMessageRes.GeneralError
            });
        }

        /// <summary>
        /// Shows the authorities a transaction is still pending on. Either pending-authorities
        /// privilege is enough.
        /// </summary>
        public ActionResult PendingAuthorities(int id)
        {
            if (!(CheckAuthorization((int) AdminCommPrivileges.PendingAuthoritiesOfIncoming) ||
                  CheckAuthorization((int) AdminCommPrivileges.PendingAuthoritiesOfOutgoing)))
            {
                return View(UnAuthorized);
            }

            var oneAuthorityPending = Convert.ToBoolean(CommonHelper.GetConfigParameter("ACPendingOnOneAuthority").ConfigValue);
            var transactionRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
            // The one-authority-pending setting changes which authorities the repository reports.
            var result = transactionRepo.GetPendingAuthorities(id, oneAuthorityPending);

            if (Request.IsAjaxRequest()) return PartialView(result);
            return View(result);
        }

        /// <summary>
        /// Revokes a transaction's referral and notifies the authorities it was pending on.
        /// </summary>
        [HttpPost]
        public ActionResult RevokeTransactionReferral(int id, int transSource)
        {
            var acModuleCode = transSource == 1 ? AdminCommPrivileges.IncomingTransactions : AdminCommPrivileges.OutgoingTransactions;
            if (!CheckAuthorization((int)acModuleCode)) return View(UnAuthorized);

            var isAcManager = CurrentUser.UserAuthorities.Any(p => p.AuthorityKind == (int)AuthorityKinds.Ac);
            var acCanExportTransaction = Convert.ToBoolean(CommonHelper.GetConfigParameter("AcCanExportTransaction").ConfigValue);

            // Revoking is allowed in DALTATOMode, for a user holding an AC-kind authority, or when
            // AcCanExportTransaction is on; otherwise the unauthorised view is returned.
            if (!(AppSettings.ACMode == (int)ACModes.DALTATOMode || isAcManager || acCanExportTransaction))
            {
                return View(UnAuthorized);
            }

            try
            {
                var result = false;
                var emailTemplate = new EmailTemplateModel();
                List<int> pendingAuthorities;
                TransactionModel prevEntity = null;
                var transactionRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
                // The full transaction is snapshotted before any change, but only when auditing is
                // on.
                if (AppSettings.AuditingDataEnabled)
                {
                    prevEntity = transactionRepo.GetTransactionForLog(id);
                }

                using (var scTran = new TransactionScope(TransactionScopeOption.Required))
                {
                    var oneAuthorityPending = Convert.ToBoolean(CommonHelper.GetConfigParameter("ACPendingOnOneAuthority").ConfigValue);
                    // The pending authorities are read before the revoke, so the notice reaches
                    // the authorities that were pending at that moment.
                    pendingAuthorities = transactionRepo.GetPendingAuthorities(id, oneAuthorityPending)
                        .Select(a => a.AuthorityCode.Value).ToList();

                    var currentDate = GetClientDateTime(DateTime.UtcNow);
                    var hijriDate = DateUtilities.ConvertDateToHijri(currentDate);
                    // With AcCanExportTransaction on, the skipped-transaction revoke is used,
                    // which also receives the user's authority code. Otherwise the plain revoke is
                    // used.
                    if (acCanExportTransaction)
                    {
                        transactionRepo.RevokeSkippedTransaction(id, CurrentUser.ACAuthorityCode, currentDate, hijriDate,
                            CurrentUser.UserCode, CurrentUser.UserAuthorityCode);
                    }
                    else
                    {
                        transactionRepo.RevokeTransaction(id, CurrentUser.ACAuthorityCode, currentDate, hijriDate,
                            CurrentUser.UserCode);
                    }
                    result = transactionRepo.OperationResult > 0;
                    // Notification & E-mail
                    if (result)
                    {
                        emailTemplate = GetEmailTemplate(id, EmailTemplateCodes.RevokeTransactionImage);
                        // All formerly pending authorities receive the RevokeTransactionImage
                        // notice inside the scope, so a failed insert rolls back the revoke.
                        result = SendNotificationToUsers(id, emailTemplate, pendingAuthorities,
                            EmailTemplateCodes.RevokeTransactionImage);
                    }

                    if (result)
                    {
                        scTran.Complete();
                    }
                }

                var resultMessage = result
                    ? ValidationMessageRes.SaveSuccess
                    : ValidationMessageRes.SaveFailed;

                var isInSideSystem = false;
                if (result)
                {
                    var securityUserAuthorityRepo = new SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);
                    // Mail goes to the users of the same pending authorities, after commit.
                    var notifiedUsers = securityUserAuthorityRepo.GetAuthoritiesUsers(pendingAuthorities);

                    var toMails = GetToMailingList(notifiedUsers, emailTemplate.EmailTemplateTypeCode);
                    if (toMails != null && toMails.Any())
                    {
                        isInSideSystem = true;
                        SendMailWithEmbeddedImagesAsync(ConnectionString, toMails, null, null, emailTemplate.Subject, emailTemplate.Body, Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""),
                            "RevokeTransactionImage", id, (int)NotificationUserType.Users);
                    }
                }

                // Log
                if (result && AppSettings.AuditingDataEnabled)
                {
                    // prevEntity is non-null here, because this branch runs only with auditing on.
                    LogDataRevokeTransactionReferral(id, prevEntity, transSource);
                }

                return Json(new
                {
                    result,
                    message = resultMessage,
                    isInSideSystem
                });
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(), LogInterface.LogCategory.Application, "Revoke Transaction Referral Error");
            }

            return Json(new
            {
                result = false,
                message = ValidationMessageRes.GeneralError
            });
        }

        /// <summary>
        /// Background audit entry for a revoke. It logs the whole transaction before and after,
        /// re-read on the thread after commit.
        /// </summary>
        private void LogDataRevokeTransactionReferral(int transCode, TransactionModel oldEntity, int transSource)
        {
            var httpRequestBase = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var threadCheckOut = new Thread(t =>
            {
                var transactionRepo = new TransactionRepository(connectionString, CurrentLanguage);
                var transaction = transactionRepo.GetTransactionForLog(transCode);

                var logginModel = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = transaction,
                    Remarks = "Revoke Transaction Referral",
                    RemarksAr = "سحب إحالة المعاملة",
                    AuditType = AuditTypes.Update
                };
                var systemMenus = transSource == 1 ? SystemMenus.IncomingTransactions : SystemMenus.OutgoingTransactions;
                LogAsync(httpRequestBase, userCode, systemMenus, new List<LoggingModel> { logginModel }, connectionString, loggingConnectionString);
            });
            threadCheckOut.IsBackground = true;
            threadCheckOut.Start();
        }

        /// <summary>
        /// Opens the page listing transactions pending at other locations. It requires the outgoing
        /// pending-authorities privilege.
        /// </summary>
        public ActionResult PendingTransactionLocation()
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.PendingAuthoritiesOfOutgoing)) return View(UnAuthorized);
            if (Request.IsAjaxRequest())
                return PartialView();
            return View();
        }

        /// <summary>
        /// Grid read of those pending transactions, searched across all of the user's locations.
        /// </summary>
        public ActionResult PendingTransactionLocation_Read([DataSourceRequest]DataSourceRequest request)
        {
            // The user's authority codes are passed as nullable ints, together with the user code
            // and the configured AC mode.
            var search = new TransactionSearch
            {
                MyAuthoritiesIdz = CurrentUser.UserAuthorities.Select(p => (int?)p.AuthorityCode),
                SrchSecurityUserCode = CurrentUser.UserCode,
                SrchACMode = AppSettings.ACMode
            };

            var transactionRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
            var result = transactionRepo.GetPendingTransactionLocation(CurrentUser.UserLocations, search);

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
    }
}
