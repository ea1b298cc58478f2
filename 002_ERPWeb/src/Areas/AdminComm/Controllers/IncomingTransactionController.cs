/*
 * Serves the incoming-transaction screens of the AdminComm area. It lists and counts transactions
 * visible to the signed-in user's authorities, and it lets an authority release a transaction to
 * other authorities or return it to the sender. It also changes a transaction's priority, links
 * related transactions, and sends enquiries to authorities a transaction is pending on. Every
 * action builds its search or model from base-controller state (CurrentUser, ConnectionString,
 * CurrentLanguage, AppSettings), creates its own repositories, and returns a view or JSON for
 * Kendo grids. The referral POST is the central path: it checks serials and swaps in delegated
 * authorities, then saves history, the referral, locations and notifications inside one
 * TransactionScope. Only after that commits does it send emails, push a hub refresh and start a
 * background audit log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Transactions;
using System.Web;
using System.Web.Mvc;
using BLL.Base;
using Models.Base;
using Models.Base.Resources;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using SSTArchitectureBase.Paging;
using BLL.Common;
using BLL.AdminComm;
using Models.AdminComm;
using Models.AdminComm.Resources;
using ERPWeb.Helper;
using Models.Common;
using EASendMail;
using ERPWeb.Hubs;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    /// <summary>
    /// Holds no fields of its own; all shared state comes from the base controller and is read per
    /// request, so actions can be called in any order.
    /// </summary>
    public class IncomingTransactionController : ERPWeb.Controllers.BaseController
    {
        #region Incoming Transaction
        /// <summary>
        /// Checks the menu permission, then requires at least one user authority, because the
        /// ViewBag values below call First() on the authority list, which would throw on an empty
        /// one.
        /// </summary>
        [Audit()]
        public ActionResult Index(TransactionSearch search)
        {
            if (!CheckAuthorization((int)global::Models.Base.SystemMenus.AdminCommIncomingTranasction))
                return View(UnAuthorized);

            if (CurrentUser.UserAuthorities == null || CurrentUser.UserAuthorities.Count == 0)
            {
                return View("_ShowMessage", new ERPWeb.Models.WindowMessage { Message = ValidationMessageRes.MsgUserAuthorityUndefined });
            }

            // Kind 1 sets the CEO flag and kind 2 the AC flag; a user holding authorities of both
            // kinds gets both flags true.
            ViewBag.IsCeoAuthority = CurrentUser.UserAuthorities.Any(p => p.AuthorityKind == 1);
            var isAcAuthority = CurrentUser.UserAuthorities.Any(p => p.AuthorityKind == 2);

            ViewBag.IsAcAuthority = isAcAuthority;
            ViewBag.ACMode = AppSettings.ACMode;
            ViewBag.IsMainLocation = CurrentUser.IsMainLocation;
            ViewBag.LocationCode = CurrentUser.LocationCode;
            // Only the first authority's code reaches the view, so for a user with several
            // authorities the order of UserAuthorities decides which code is shown.
            ViewBag.UserAuthorityCode = CurrentUser.UserAuthorities.First().AuthorityCode;
            return View(search);
        }

        /// <summary>
        /// Feeds the counters on the index page, scoped to the single UserAuthorityCode of the
        /// current user rather than to all of the user's authorities as the grid reads are.
        /// </summary>
        public JsonResult GetStatistics()
        {
            List<int?> authoritiesIds = new List<int?> { CurrentUser.UserAuthorityCode };
            TransactionSearch search = new TransactionSearch
            {
                MyAuthoritiesIdz = authoritiesIds,
                LocationCode = CurrentUser.LocationCode,
                SrchACMode = AppSettings.ACMode
            };

            TransactionRepository transRepo = new TransactionRepository(ConnectionString, CurrentLanguage);

            // The search sets only authority, location and AC mode, so all three counts ignore any
            // filters the user typed on the page.
            int all = transRepo.GetIncomingTransactionsCount(search);
            int pending = transRepo.GetPendingTransactionsCount(search);
            // Completed is derived, not queried: 40 incoming with 15 pending gives 25 completed,
            // so every non-pending transaction counts as completed.
            int completed = all - pending;
            // Outgoing pending is counted separately and takes no part in the
            // all/pending/completed arithmetic.
            int outGoing = transRepo.GetPendingOutGoingTransactionsCount(search);

            // The anonymous property names become the JSON keys pending, outGoing, completed and
            // all; AllowGet is needed for the GET call.
            return Json(new
            {
                pending,
                outGoing,
                completed,
                all
            }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Kendo grid read for the main list. Whatever authority, location and mode the client
        /// posts are overwritten from the current user and settings, so the grid can only show what
        /// the user's authorities may see.
        /// </summary>
        public ActionResult IncomingTransaction_Read([DataSourceRequest] DataSourceRequest request, TransactionSearch search)
        {
            // A grid request with no filter values can bind search as null, so an empty search
            // keeps the scoping lines below from failing.
            if (search == null)
            {
                search = new TransactionSearch();
            }

            search.MyAuthoritiesIdz = CurrentUser.UserAuthorities.Select(p => (int?)p.AuthorityCode).ToList();
            // All of the user's authority codes go into MyAuthoritiesIdz, while the single current
            // code is passed separately as the transfer-monitored authority.
            int transferMonitoredAuthorityCode = CurrentUser.UserAuthorityCode;

            search.LocationCode = CurrentUser.LocationCode;
            search.SrchACMode = AppSettings.ACMode;

            // Convert.ToBoolean gives false for a null string and throws on text other than true
            // or false, which here would surface as an error from the read.
            search.CanExportTransaction = Convert.ToBoolean(CommonHelper.GetConfigParameter("AcCanExportTransaction").ConfigValue);

            TransactionRepository transRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
            // The false flag is shared with GetIncomingTransaction_Read; the related-transactions
            // read passes true into the same query.
            PagingResult<TransactionModel> pagedResult = transRepo.GetIncomingTransactionsPaging(search, AppSettings.TimeZoneInfo, false, transferMonitoredAuthorityCode, ConvertDataSourceRequestToPagingRequest(request));
            // Total comes from the repository count, not from the page size, so the grid pager
            // shows the full number of matching rows.
            DataSourceResult result = new DataSourceResult
            {
                Data = pagedResult.Items,
                Total = pagedResult.Count
            };

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Unpaged variant returning the whole list as JSON, with the same authority, location and
        /// mode scoping but without the export flag or monitored authority.
        /// </summary>
        public JsonResult GetIncomingTransaction_Read(TransactionSearch search)
        {
            if (search == null)
            {
                search = new TransactionSearch();
            }
            search.MyAuthoritiesIdz = CurrentUser.UserAuthorities.Select(p => (int?)p.AuthorityCode).ToList();

            search.LocationCode = CurrentUser.LocationCode;
            search.SrchACMode = AppSettings.ACMode;

            TransactionRepository transRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
            var result = transRepo.GetIncomingTransactions(search, AppSettings.TimeZoneInfo, false);

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Opens the referral screen. Either of the two menu permissions is enough. It loads the
        /// transaction, preloads a year and serial where none exist yet, and marks the related
        /// notification as read.
        /// </summary>
        public ActionResult ReferralTransaction(int id, bool isExternal, TransactionSearch search, bool isTransactionFlow = false)
        {
            if (!CheckAuthorization((int)global::Models.Base.SystemMenus.AdminCommFileReferral) && !CheckAuthorization((int)global::Models.Base.SystemMenus.IncomingTransFlowWithNotificationFromNotification))
                return View(UnAuthorized);

            if (CurrentUser.UserAuthorities == null || CurrentUser.UserAuthorities.Count == 0)
            {
                return View("_ShowMessage", new ERPWeb.Models.WindowMessage { Message = ValidationMessageRes.MsgUserAuthorityUndefined });
            }

            var clientCurrentDateTime = GetClientDateTime(DateTime.UtcNow);
            // Keeps the last two digits of the client-local year, a value from 0 to 99, so the
            // cast to byte cannot overflow.
            byte transactionYear = (byte)(clientCurrentDateTime.Year % 100);

            TransactionRepository transactionRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
            var model = transactionRepo.GetById(id);
            model.IsExternal = isExternal;
            model.ModifiedBy = CurrentUser.UserCode;
            model.ModificationDate = clientCurrentDateTime;
            model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientCurrentDateTime);
            // A stored year or serial is kept, so reopening an already numbered transaction does
            // not use up a new serial; only null values get defaults.
            model.TransactionYear = model.TransactionYear == null ? transactionYear : model.TransactionYear;
            // The next serial is drawn per location, current two-digit year and internal/external
            // kind, so internal and external transactions are numbered independently.
            model.TransactionSerial = model.TransactionSerial == null ? transactionRepo.GetNextTransactionSerial(model.LocationCode, transactionYear, isExternal) : model.TransactionSerial;

            // Picks the internal or external serial of the releasing authority; this depends on
            // GetById having filled AuthorityRelease.
            model.AuthoritySerial = isExternal ? model.AuthorityRelease.ExternalAuthoritySerial : model.AuthorityRelease.AuthoritySerial;

            AuthorityRepository authorityRepo = new AuthorityRepository(ConnectionString, CurrentLanguage);
            ViewBag.Authorities = authorityRepo.GetAll();

            LookupRepository lookupRepo = new LookupRepository(ConnectionString, CurrentLanguage);
            ViewBag.ActionTypes = lookupRepo.GetActionTypes();

            ViewBag.IsTransactionFlow = isTransactionFlow;

            // Stores the list filter as a query string so the view can send the user back to the
            // same filtered list.
            ViewBag.TransactionSearch = search.ToQueryString();

            NotificationRepository notificationsRepo = new NotificationRepository(ConnectionString, CurrentLanguage);

            // These five types are the notifications that can point a user at this transaction for
            // referral; any of them matching the transaction is looked up.
            int[] notificationTypesCode = { (int)NotificationTypes.ToCeo, (int)NotificationTypes.ToRelevant,
                                                   (int)NotificationTypes.Required, (int)NotificationTypes.AdUsersReferTransForBasicApproval,
                                                   (int)NotificationTypes.AdUsersReferTransCopyForCcAndInfo };

            // Finds one notification code for this transaction among those types and marks it read
            // for the current user at the client time, so opening the screen clears the alert.
            int notificationCode = notificationsRepo.GetNotificationCodeByEntityCodeAndType(id, notificationTypesCode);
            notificationsRepo.MarkAsRead(notificationCode, CurrentUser.UserCode, clientCurrentDateTime);

            // Ajax callers get the partial view for a dialog; a direct navigation gets the full
            // page.
            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        /// <summary>
        /// Shows the related-transactions dialog with an empty model; the transaction code goes
        /// through ViewBag, and the grid fills itself from IncomingTransactionRelated_Read.
        /// </summary>
        public ActionResult TransactionRelated(int transactionCode)
        {
            if (!CheckAuthorization((int)global::Models.Base.SystemMenus.RelatedAcTransactions))
                return View(UnAuthorized);

            TransactionRelatedModel transactionRelatedModel = new TransactionRelatedModel();

            ViewBag.transactionCode = transactionCode;
            if (Request.IsAjaxRequest())
                return PartialView(transactionRelatedModel);

            return View(transactionRelatedModel);
        }

        /// <summary>
        /// Saves a referral. The guards run in order: permission, authorities present, CEO
        /// authority set, AC authority set when required, then model validation. Released and
        /// returned-to-sender statuses each get their own checks before anything is written.
        /// </summary>
        [HttpPost]
        public ActionResult ReferralTransaction(TransactionModel model)
        {
            if (!CheckAuthorization((int)global::Models.Base.SystemMenus.AdminCommFileReferral) && !CheckAuthorization((int)global::Models.Base.SystemMenus.IncomingTransFlowWithNotificationFromNotification))
                return View(UnAuthorized);

            // Here only a null authority list is rejected; an empty list passes on to the later
            // checks.
            if (CurrentUser.UserAuthorities == null)
            {
                return View("_ShowMessage", new ERPWeb.Models.WindowMessage { Message = ValidationMessageRes.MsgUserAuthorityUndefined });
            }

            // A CEO authority code of 0 means none is defined for the user's location, and the
            // referral stops.
            if (CurrentUser.CEOAuthorityCode == 0)
            {
                return View("_ShowMessage", new ERPWeb.Models.WindowMessage { Message = ValidationMessageRes.MsgCEOAuthorityUndefinedForLocation });
            }

            // An AC authority is demanded only when the AC mode setting is the centralized mode;
            // in other modes a code of 0 is accepted.
            if (CurrentUser.ACAuthorityCode == 0 && AppSettings.ACMode == (int)global::Models.Base.ModesSettings.GalvobexCentralized)
            {
                return View("_ShowMessage", new ERPWeb.Models.WindowMessage { Message = ValidationMessageRes.MsgACAuthorityUndefinedForLocation });
            }

            if (!ModelState.IsValid)
            {
                return Json(new { Result = false, Message = GetModelError() });
            }

            // For a release, the serial must be unique for its location, year and
            // internal/external kind; the check runs before the scope opens, so a duplicate stops
            // the request with nothing written.
            if (model.TransactionStatusCode == (int)global::Models.Base.TransactionStatus.Released)
            {
                // The Transaction Serial Number is subject to approval and verification
                TransactionRepository transactionRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
                var transactionSerialExist = transactionRepo.IsTransactionSerialExist(model.LocationCode, model.TransactionCode, model.TransactionSerial, model.TransactionYear, model.IsExternal);

                if (transactionSerialExist)
                    return Json(new { Result = false, Message = TransactionRes.TransactionSerialAlreadyExist });
            }
            else if (model.TransactionStatusCode == (int)global::Models.Base.TransactionStatus.ReturnedToSender)
            {
                // Returning to the sender needs a reason; an empty or null comment stops the
                // request.
                if (string.IsNullOrEmpty(model.Comment))
                    return Json(new { Result = false, Message = TransactionRes.CommentRequired });
                // A returned transaction gives up its numbering, so the serial, year and authority
                // serial are cleared before saving.
                model.TransactionSerial = null;
                model.TransactionYear = null;
                model.AuthoritySerial = null;
            }

            try
            {
                // Each target authority that has a delegate on the transaction date is replaced in
                // place. This runs before the histories are built, so history rows, notifications
                // and emails all go to the delegate.
                if (model.TransactionStatusCode == (int)global::Models.Base.TransactionStatus.Released)
                {
                    AuthorityDelegationRepository authorityDelegationRepo = new AuthorityDelegationRepository(ConnectionString, CurrentLanguage);
                    foreach (var authority in model.TransactionAuthorities)
                    {
                        var delegatedAuthorityCode = authorityDelegationRepo.GetDelegatedAuthority(authority.AuthorityCode, model.TransactionDate);
                        if (delegatedAuthorityCode != null)
                            authority.AuthorityCode = delegatedAuthorityCode.Value;
                    }
                }

                // Stays false unless the notifications are saved, and it alone decides whether the
                // scope is committed.
                bool result = false;
                DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
                EmailTemplateModel emailReleasedToRelevantTemplate = null;
                EmailTemplateModel emailReleasedToRequiredTemplate = null;
                EmailTemplateModel emailReturnedToSenderTemplate = null;

                TransactionRepository transactionRepo = new TransactionRepository(ConnectionString, CurrentLanguage);

                TransactionModel oldTransactionModel = null;
                // The before-image is read outside the scope and only when auditing is on; the
                // background log compares it with a fresh read after commit.
                if (AppSettings.AuditingDataEnabled)
                {
                    oldTransactionModel = transactionRepo.GetTransactionForLog(model.TransactionCode.GetValueOrDefault());
                }

                // The referral, location save and notification insert run in one ambient
                // transaction. If Complete is not reached, disposing the scope rolls that
                // transaction back.
                using (TransactionScope trLog = new TransactionScope(TransactionScopeOption.Required))
                {
                    // History rows are added to the model before the save, so ReferralTransaction
                    // receives them together with the status change.
                    model.TransactionHistories.AddRange(CreateTransactionHistories(clientDateTime, model));

                    transactionRepo.ReferralTransaction(model);

                    // Each step runs only if the previous call on the same repository set
                    // OperationResult above zero, so a failed location save skips the templates
                    // and notifications.
                    if (transactionRepo.OperationResult > 0)
                    {
                        transactionRepo.SaveTransactionLocations(model.TransactionCode.GetValueOrDefault(), model.LocationCode);
                    }

                    if (transactionRepo.OperationResult > 0)
                    {
                        // Only the templates for the chosen branch are built and the others stay
                        // null; the notification and email helpers read only the templates that
                        // match the same status test.
                        if (model.TransactionStatusCode == (int)global::Models.Base.TransactionStatus.Released)
                        {
                            emailReleasedToRelevantTemplate = GetEmailTemplate(model.TransactionCode.GetValueOrDefault(), EmailTemplateCodes.EmailReleasedToRelevantTemplate);
                            emailReleasedToRequiredTemplate = GetEmailTemplate(model.TransactionCode.GetValueOrDefault(), EmailTemplateCodes.EmailReleasedToRequiredTemplate);
                        }
                        else
                            emailReturnedToSenderTemplate = GetEmailTemplate(model.TransactionCode.GetValueOrDefault(), EmailTemplateCodes.EmailReturnedToSenderTemplate);

                        // Any status other than Released takes the returned-to-sender path here
                        // and in both helpers.
                        result = SendNotificationToUsers(clientDateTime, model, emailReleasedToRelevantTemplate, emailReleasedToRequiredTemplate, emailReturnedToSenderTemplate);
                    }

                    if (result)
                    {
                        // Commits only when the notifications were stored; a failure at any
                        // earlier step leaves result false and rolls everything back.
                        trLog.Complete();
                    }
                }

                var resultMessage = result ? TransactionRes.MsgTransactionReferralSuccess : TransactionRes.MsgTransactionReferralFailed;

                // Emails, notification updates and the hub refresh happen only after a successful
                // commit, so they never point at a referral that was rolled back.
                bool sentEmailNotification = false;
                if (result)
                {
                    NotificationRepository notificationRepo = new NotificationRepository(ConnectionString, CurrentLanguage);
                    // Marks the CEO and CC/info notifications for this transaction as acted on for
                    // the current authority, so they stop asking for action.
                    notificationRepo.UpdateNotificationActionTaken(model.TransactionCode.GetValueOrDefault(), CurrentUser.UserAuthorityCode, (int)NotificationTypes.ToCeo);
                    notificationRepo.UpdateNotificationActionTaken(model.TransactionCode.GetValueOrDefault(), CurrentUser.UserAuthorityCode, (int)NotificationTypes.AdUsersReferTransCopyForCcAndInfo);

                    // Reports through the out flag whether any email batch was queued; the flag is
                    // false when no recipient had an address on the mailing list.
                    SendEmailToUsers(model, emailReleasedToRelevantTemplate, emailReleasedToRequiredTemplate, emailReturnedToSenderTemplate, out sentEmailNotification);

                    // Pushes a refresh of the active in/out transaction lists to connected
                    // clients.
                    AdminCommHub.GetActiveInOutTransactions(true);
                }

                if (result && AppSettings.AuditingDataEnabled)
                {
                    LogDataTransactionReferral(model.TransactionCode.GetValueOrDefault(), oldTransactionModel);
                }

                // StatusCode and SentEmailNotification let the client tell a release from a return
                // and show whether mail went out.
                return Json(new { Result = result, Message = resultMessage, StatusCode = model.TransactionStatusCode, SentEmailNotification = sentEmailNotification });
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown inside the scope (which is then disposed
                // without Complete), is logged and answered with the general error below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Save Transaction Referral Error");
            }

            return Json(new { Result = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Loads the full transaction for the priority-edit dialog, as a partial view for Ajax
        /// calls.
        /// </summary>
        public ActionResult EditTransaction(int transactionCode)
        {
            if (!CheckAuthorization((int)global::Models.Base.SystemMenus.AdminCommEditTransaction))
                return View(UnAuthorized);

            TransactionModel model = new TransactionModel();

            TransactionRepository transactionRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
            model = transactionRepo.GetTransactionById(transactionCode);

            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        /// <summary>
        /// Changes a transaction's priority and records it as a history entry. The old snapshot is
        /// always loaded here, because the history needs its status and last export authority, and
        /// not only when auditing is on.
        /// </summary>
        [HttpPost]
        public ActionResult EditTransaction(int transactionCode, int priorityDegreeCode)
        {
            if (!CheckAuthorization((int)global::Models.Base.SystemMenus.AdminCommEditTransaction))
                return View(UnAuthorized);

            try
            {
                TransactionModel oldTransactionModel = null;

                TransactionRepository transactionRepo = new TransactionRepository(ConnectionString, CurrentLanguage);

                oldTransactionModel = transactionRepo.GetTransactionForLog(transactionCode);

                bool result = false;
                DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);

                TransactionHistoryModel transactionHistory = new TransactionHistoryModel();
                // The history keeps the old status, so a priority change adds a row without moving
                // the transaction to another status.
                transactionHistory.TransactionStatusCode = oldTransactionModel.TransactionStatusCode;
                transactionHistory.ChangedBy = CurrentUser.UserCode;
                transactionHistory.ChangeDate = clientDateTime;
                transactionHistory.ChangeDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                // The first of the user's authorities is recorded as the one making the change.
                transactionHistory.AuthorityReleaseCode = CurrentUser.UserAuthorities.First().AuthorityCode;
                // Copies the export authority from the most recent history by ChangeDate; with no
                // histories FirstOrDefault gives null, the property access throws, and the catch
                // turns it into the general error.
                transactionHistory.AuthorityExportCode = oldTransactionModel.TransactionHistories.OrderByDescending(p => p.ChangeDate).FirstOrDefault().AuthorityExportCode;
                transactionHistory.TransactionCode = transactionCode;
                // The comment is the localized change-priority label, which marks these rows apart
                // from referral rows.
                transactionHistory.Comment = TransactionRes.ChangePriorityDegreeLabel;

                // One repository call stores both the new priority and the history row; its
                // OperationResult decides the result.
                transactionRepo.ChangePriorityDegree(transactionCode, priorityDegreeCode, transactionHistory);
                result = transactionRepo.OperationResult > 0;

                if (result && AppSettings.AuditingDataEnabled)
                {
                    // Passes true so the audit entry is labelled as a priority change instead of a
                    // referral.
                    LogDataTransactionReferral(transactionCode, oldTransactionModel, true);
                }

                return Json(new { Result = result, Message = ValidationMessageRes.SaveSuccess });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Save Transaction Change Poriorty Degree Error");
            }

            return Json(new { Result = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Writes the audit entry on a background thread so the response does not wait for it. The
        /// request, user code and connection strings are copied into locals before the thread
        /// starts, so the lambda does not read them from the controller later.
        /// </summary>
        private void LogDataTransactionReferral(int transactionCode, TransactionModel oldEntity, bool isChangePriorityDegree = false)
        {
            var thisRequest = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            Thread thr = new Thread(new ParameterizedThreadStart((t) =>
            {
                TransactionRepository transactionRepo = new TransactionRepository(connectionString, CurrentLanguage);
                // Re-reads the transaction after the change as the new entity, pairing it with the
                // before-image taken by the caller.
                var newTransactionModel = transactionRepo.GetTransactionForLog(transactionCode);

                string remarks = "Referral Transaction " + newTransactionModel.TransactionEncode;
                string remarksAr = "إحالة المعاملة " + newTransactionModel.TransactionEncode;

                // Priority changes get their own English and Arabic remarks; referrals keep the
                // defaults set just above.
                if (isChangePriorityDegree)
                {
                    remarks = "Change Priority Degree " + newTransactionModel.TransactionEncode;
                    remarksAr = "تغير درجة الاهمية " + newTransactionModel.TransactionEncode;
                }

                LoggingModel loggingModel = new LoggingModel()
                {
                    NewEntity = newTransactionModel,
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = global::Models.Base.AuditTypes.ReferralTransaction
                };

                //Fill Audit
                LogAsync(thisRequest,
                    userCode,
                    global::Models.Base.SystemMenus.AdminCommTransactionFlow,
                    new List<LoggingModel>() { loggingModel },
                    connectionString,
                    loggingConnectionString);
            }));

            // As a background thread it does not keep the process alive; nothing waits for it, so
            // the action has already returned while the log is written.
            thr.IsBackground = true;
            thr.Start();
        }

        /// <summary>
        /// Builds the history rows for a referral. A return yields one row whose export authority
        /// is the transaction's own AuthorityCode. A release yields one row per target authority,
        /// so a release to 3 authorities gives 3 rows that differ only in AuthorityExportCode. Any
        /// other status yields an empty list.
        /// </summary>
        private List<TransactionHistoryModel> CreateTransactionHistories(DateTime clientDateTime, TransactionModel model)
        {
            var histories = new List<TransactionHistoryModel>();

            if (model.TransactionStatusCode == (int)global::Models.Base.TransactionStatus.ReturnedToSender)
            {
                TransactionHistoryModel history = new TransactionHistoryModel();
                history.TransactionStatusCode = model.TransactionStatusCode;
                history.ChangedBy = CurrentUser.UserCode;
                history.ChangeDate = clientDateTime;
                history.ChangeDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                history.Comment = model.Comment;
                // In both branches the releasing side is the user's AC authority, not the
                // authority they acted from.
                history.AuthorityReleaseCode = CurrentUser.ACAuthorityCode;
                history.AuthorityExportCode = model.AuthorityCode;

                histories.Add(history);
            }
            else if (model.TransactionStatusCode == (int)global::Models.Base.TransactionStatus.Released)
            {
                foreach (var transactionAuthority in model.TransactionAuthorities)
                {
                    TransactionHistoryModel history = new TransactionHistoryModel();
                    history.TransactionStatusCode = model.TransactionStatusCode;
                    history.ChangedBy = CurrentUser.UserCode;
                    history.ChangeDate = clientDateTime;
                    history.ChangeDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                    history.Comment = model.Comment;
                    history.AuthorityReleaseCode = CurrentUser.ACAuthorityCode;
                    // Uses the authority code after delegation, since the caller swaps delegates
                    // in before calling this method.
                    history.AuthorityExportCode = transactionAuthority.AuthorityCode;

                    histories.Add(history);
                }
            }

            return histories;
        }

        /// <summary>
        /// Builds in-app notifications for a referral and saves them in one AddRange. A release
        /// creates a ToRelevant notice for the transaction's authority and a Required notice for
        /// all target authorities; a return creates a RequestTransactionUpdate notice for the
        /// transaction's authority. It returns whether the save reported success.
        /// </summary>
        private bool SendNotificationToUsers(DateTime clientDateTime,
            TransactionModel model,
            EmailTemplateModel emailTemplate1,
            EmailTemplateModel emailTemplate2,
            EmailTemplateModel emailTemplate3)
        {
            var notifications = new List<NotificationModel>();
            if (model.TransactionStatusCode == (int)global::Models.Base.TransactionStatus.Released)
            {
                // Users of the transaction's own authority get the relevant notice and template 1.
                var relevantAuthorityCode = new List<int> { model.AuthorityCode };
                var notifiedUsers = GetNotifiedUsers(relevantAuthorityCode);
                if (notifiedUsers != null)
                {
                    // A notice is added even when the user list is empty, in which case it has no
                    // NotificationUsers rows.
                    NotificationModel notification1 = new NotificationModel
                    {
                        NotificationTypeCode = (int)NotificationTypes.ToRelevant,
                        EntityCode = model.TransactionCode.GetValueOrDefault(),
                        Subject = emailTemplate1.Subject,
                        Body = emailTemplate1.Body,
                        CreatedBy = CurrentUser.UserCode,
                        CreationDate = clientDateTime,
                        NotificationUrl = Url.Action("Index", "TransactionFlow", new { area = "AdminComm" }) + "?SrchTransactionCode=" + EncryptionManager.EncryptUrl(model.TransactionCode.GetValueOrDefault().ToString()),
                    };

                    foreach (var userCode in notifiedUsers)
                    {
                        // Each recipient gets its own unread row, so read state is tracked per
                        // user.
                        notification1.NotificationUsers.Add(new NotificationUserModel { UserCode = userCode, IsReaded = false });
                    }

                    notifications.Add(notification1);
                }

                // All target authorities are merged into one recipient list for a single Required
                // notice with template 2.
                var requiredAuthorityCodez = model.TransactionAuthorities.Select(p => p.AuthorityCode).ToList();
                var requiredNotifiedUsers = GetNotifiedUsers(requiredAuthorityCodez);
                if (requiredNotifiedUsers != null)
                {
                    NotificationModel notification2 = new NotificationModel
                    {
                        NotificationTypeCode = (int)NotificationTypes.Required,
                        EntityCode = model.TransactionCode.GetValueOrDefault(),
                        Subject = emailTemplate2.Subject,
                        Body = emailTemplate2.Body,
                        CreatedBy = CurrentUser.UserCode,
                        CreationDate = clientDateTime,
                        NotificationUrl = Url.Action("Index", "TransactionFlow", new { area = "AdminComm" }) + "?SrchTransactionCode=" + EncryptionManager.EncryptUrl(model.TransactionCode.GetValueOrDefault().ToString()),
                    };

                    foreach (var userCode in requiredNotifiedUsers)
                    {
                        notification2.NotificationUsers.Add(new NotificationUserModel { UserCode = userCode, IsReaded = false });
                    }

                    notifications.Add(notification2);
                }
            }
            else
            {
                // For a return, template 3 carries the subject and body of the notice to the
                // transaction's authority.
                var relevantAuthorityCode = new List<int> { model.AuthorityCode };
                var notifiedUsers = GetNotifiedUsers(relevantAuthorityCode);
                if (notifiedUsers != null)
                {
                    NotificationModel notification3 = new NotificationModel
                    {
                        NotificationTypeCode = (int)NotificationTypes.RequestTransactionUpdate,
                        EntityCode = model.TransactionCode.GetValueOrDefault(),
                        Subject = emailTemplate3.Subject,
                        Body = emailTemplate3.Body,
                        CreatedBy = CurrentUser.UserCode,
                        CreationDate = clientDateTime,
                        NotificationUrl = Url.Action("Index", "TransactionFlow", new { area = "AdminComm" }) + "?SrchTransactionCode=" + EncryptionManager.EncryptUrl(model.TransactionCode.GetValueOrDefault().ToString()),
                    };

                    foreach (var userCode in notifiedUsers)
                    {
                        notification3.NotificationUsers.Add(new NotificationUserModel { UserCode = userCode, IsReaded = false });
                    }

                    notifications.Add(notification3);
                }
            }

            NotificationRepository notificationRepo = new NotificationRepository(ConnectionString, CurrentLanguage);
            notificationRepo.AddRange(notifications);

            // Success depends only on OperationResult after AddRange; the caller's scope commits
            // only when this is true.
            bool notificationResult = notificationRepo.OperationResult > 0;
            return notificationResult;
        }

        /// <summary>
        /// Sends the referral emails that match the notifications. It resolves each authority's
        /// users, keeps those on the mailing list for the template type, and queues mail through
        /// SendMailWithEmbeddedImagesAsync. A release sends up to two batches and a return one; the
        /// out flag turns true once any batch is queued.
        /// </summary>
        private void SendEmailToUsers(TransactionModel model, EmailTemplateModel emailTemplate1, EmailTemplateModel emailTemplate2, EmailTemplateModel emailTemplate3, out bool sentEmailNotification)
        {
            sentEmailNotification = false;

            SecurityUserAuthorityRepository securityUserAuthorityRepo = new SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);
            if (model.TransactionStatusCode == (int)global::Models.Base.TransactionStatus.Released)
            {
                var usersIdz = securityUserAuthorityRepo.GetAuthoritiesUsers(new List<int> { model.AuthorityCode });
                // Recipients are filtered by the template's type code, so users not on that list
                // are skipped even though they got the in-app notice.
                var usersMails = GetToMailingList(usersIdz, emailTemplate1.EmailTemplateTypeCode);
                if (usersMails != null && usersMails.Any())
                {
                    // The category strings TransactionExport, IncomingTransaction and
                    // RequestTransactionUpdate tell the batches apart; a null email folder becomes
                    // an empty path before MapPath.
                    SendMailWithEmbeddedImagesAsync(ConnectionString, usersMails, null, null, emailTemplate1.Subject, emailTemplate1.Body, Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""), "TransactionExport", model.TransactionCode.GetValueOrDefault(), (int)global::Models.Base.TransactionFlow.IncomingTransactionFlow, null, false, true);
                    sentEmailNotification = true;
                }

                var authorityCodez = model.TransactionAuthorities.Select(p => p.AuthorityCode).ToList();
                var requiredUsersIdz = securityUserAuthorityRepo.GetAuthoritiesUsers(authorityCodez);
                var requiredUsersMails = GetToMailingList(requiredUsersIdz, emailTemplate2.EmailTemplateTypeCode);
                if (requiredUsersMails != null && requiredUsersMails.Any())
                {
                    SendMailWithEmbeddedImagesAsync(ConnectionString, requiredUsersMails, null, null, emailTemplate2.Subject, emailTemplate2.Body, Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""), "IncomingTransaction", model.TransactionCode.GetValueOrDefault(), (int)global::Models.Base.TransactionFlow.IncomingTransactionFlow, null, false, true);
                    sentEmailNotification = true;
                }
            }
            else
            {
                var usersIdz = securityUserAuthorityRepo.GetAuthoritiesUsers(new List<int> { model.AuthorityCode });
                var usersMails = GetToMailingList(usersIdz, emailTemplate3.EmailTemplateTypeCode);
                if (usersMails != null && usersMails.Any())
                {
                    SendMailWithEmbeddedImagesAsync(ConnectionString, usersMails, null, null, emailTemplate3.Subject, emailTemplate3.Body, Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""), "RequestTransactionUpdate", model.TransactionCode.GetValueOrDefault(), (int)global::Models.Base.TransactionFlow.IncomingTransactionFlow, null, false, true);
                    sentEmailNotification = true;
                }
            }
        }

        /// <summary>
        /// Returns the user codes of everyone holding any of the given authorities; a null
        /// SecurityUserCode becomes 0.
        /// </summary>
        private IEnumerable<int> GetNotifiedUsers(List<int> authoritiesIds)
        {
            SecurityUserAuthorityRepository securityUserAuthorityRepo = new SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);
            var relevantUsers = securityUserAuthorityRepo.GetAuthoritiesUsers(authoritiesIds);

            return relevantUsers.Select(p => p.SecurityUserCode.GetValueOrDefault());
        }

        /// <summary>
        /// Loads the stored template and renders its body with RazorParse against the transaction's
        /// summary fields; the subject is returned as stored. The caller gets the template object
        /// with its body already replaced.
        /// </summary>
        private EmailTemplateModel GetEmailTemplate(int transactionCode, EmailTemplateCodes emailTemplateCode)
        {
            TransactionRepository transactionRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
            var transactionMinDetail = transactionRepo.GetTransactionMinDetail(transactionCode);

            EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate = emailTemplateRepo.GetEmailTemplate((int)emailTemplateCode);

            TransactionFields transactionModel = new TransactionFields();
            transactionModel.TransactionEncode = transactionMinDetail.TransactionEncode;
            transactionModel.ReleaseAuthority = transactionMinDetail.AuthorityName;
            // The date is formatted yyyy-MM-dd for the template, whatever the current culture.
            transactionModel.TransactionDate = transactionMinDetail.TransactionDate.ToString("yyyy-MM-dd");
            transactionModel.PriorityDegree = transactionMinDetail.PriorityDegreeName;
            // The kind comes from localized resource text, so the rendered body follows the
            // current language.
            transactionModel.TransactionKind = transactionMinDetail.IsExternal ? CommonRes.MsgExternal : CommonRes.MsgInternal;
            transactionModel.Subject = transactionMinDetail.Subject;
            transactionModel.Body = transactionMinDetail.Body;

            emailTemplate.Body = emailTemplate.Body.RazorParse(transactionModel);

            return emailTemplate;
        }

        #endregion

        #region  Transactions related

        /// <summary>
        /// Grid read for picking transactions to link. The filter values from the related dialog
        /// are copied into the main search fields, so the same paging query used by the main list
        /// can serve this grid with its related flag set to true.
        /// </summary>
        public ActionResult IncomingTransForRelatedAll_Read([DataSourceRequest] DataSourceRequest request, TransactionSearch search)
        {
            search.SrchTransactionSerial = search.SrchTransactionSerialRelated;
            search.SrchSubject = search.SrchSubjectRelated;
            search.SrchTransactionDate = search.SrchTransactionRelatedDate;
            search.SrchToTransactionDate = search.SrchToTransactionRelatedDate;
            search.SrchTransactionStatusCode = search.SrchTransactionRelatedStatusCode;
            search.SrchIsExternal = search.SrchIsExternalRelated;

            if (search == null)
                search = new TransactionSearch();

            // Scoping is reapplied from the current user, the same as for the main list, so the
            // picker cannot show transactions outside the user's authorities.
            search.MyAuthoritiesIdz = CurrentUser.UserAuthorities.Select(p => (int?)p.AuthorityCode).ToList();

            search.LocationCode = CurrentUser.LocationCode;
            search.SrchACMode = AppSettings.ACMode;

            TransactionRepository transRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
            var pagedResult = transRepo.GetIncomingTransactionsPaging(search, AppSettings.TimeZoneInfo, true, CurrentUser.UserAuthorityCode, ConvertDataSourceRequestToPagingRequest(request));
            DataSourceResult result = new DataSourceResult
            {
                Data = pagedResult.Items,
                Total = pagedResult.Count
            };

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Used to populate transaction Grid
        /// </summary>
        public ActionResult IncomingTransactionRelated_Read([DataSourceRequest] DataSourceRequest request, int transactionCode)
        {
            TransactionRepository transactionRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
            TransactionSearch search = new TransactionSearch();
            search.MyAuthoritiesIdz = CurrentUser.UserAuthorities.Select(p => (int?)p.AuthorityCode).ToList();
            search.LocationCode = CurrentUser.LocationCode;
            search.SrchACMode = AppSettings.ACMode;

            var transactions = transactionRepo.GetTransactionRelated(transactionCode,
                                                                     search, AppSettings.TimeZoneInfo, CurrentUser.UserAuthorityCode);
            return Json(transactions.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Saves the links for a transaction. JsonFilter binds the posted JSON array to the list,
        /// and every item is stamped with the same creator and client time before the whole list is
        /// passed to the repository.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        [JsonFilter(Param = "transactionRelated", JsonDataType = typeof(List<TransactionRelatedModel>))]
        public ActionResult TransactionRelated(List<TransactionRelatedModel> transactionRelated, int transactionCode)
        {
            if (!CheckAuthorization((int)global::Models.Base.SystemMenus.RelatedAcTransactions))
                return View(UnAuthorized);

            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            // The Hijri date is computed once and shared, so all items carry identical Gregorian
            // and Hijri creation dates.
            var CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);

            transactionRelated.ForEach(p => p.CreatedBy = CurrentUser.UserCode);
            transactionRelated.ForEach(p => p.CreationDate = clientDateTime);
            transactionRelated.ForEach(p => p.CreationDateHijri = CreationDateHijri);

            try
            {
                TransactionRepository transactionRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
                transactionRepo.SaveTransactionRelated(transactionRelated, transactionCode);
                bool result = false;
                string message;

                // Success is read from OperationResult after the single save call; a value of zero
                // or below gives the save-failed message.
                if (transactionRepo.OperationResult > 0)
                {
                    result = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    result = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                return Json(new { Result = result, Message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Save Transaction related Error");
            }

            return Json(new { Result = false, Message = ValidationMessageRes.GeneralError });
        }

        #endregion

        #region Transaction Enquiry
        /// <summary>
        /// Prepares the enquiry dialog. If any authority the transaction is pending on has kind 2,
        /// the dialog shows a message that an enquiry cannot go to the AC authority. Otherwise,
        /// when no enquiry is open, the content is prefilled from the ask template. When one is
        /// open, the view opens in details mode with empty content.
        /// </summary>
        public ActionResult SendTransEnquiry(int transactionCode)
        {
            if (!CheckAuthorization((int)global::Models.Base.SystemMenus.SendTransEnquiry))
                return View(UnAuthorized);

            TransactionRepository transactionEnquiriyRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
            // The config flag is parsed as a boolean and passed to GetPendingAuthorities, where it
            // changes which pending authorities come back.
            var array = CommonHelper.GetConfigParameter("ACPendingOnOneAuthority");
            bool isCeo = Convert.ToBoolean(array.ConfigValue);
            var pendingAuthorities = transactionEnquiriyRepo.GetPendingAuthorities(transactionCode, isCeo);
            bool hasOpenEnquiry = transactionEnquiriyRepo.CheckTransHaveOpenEnquiry(transactionCode);

            ViewBag.IsViewDetails = hasOpenEnquiry;
            ViewBag.transactionCode = transactionCode;
            ViewBag.IsAcAuthority = false;

            TransactionEnquiryModel model = new TransactionEnquiryModel();
            if (pendingAuthorities.Count(p => p.AuthorityKind == 2) > 0)
            {
                ViewBag.IsAcAuthority = true;
                model.Content = TransactionRes.CantAddEnquiryToAC;
            }
            else
            {
                if (!hasOpenEnquiry)
                {
                    EmailTemplateRepository emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
                    var emailTemplate = emailTemplateRepo.GetEmailTemplate((int)EmailTemplateCodes.Aask);
                    model.Content = emailTemplate.Body;
                }
            }

            var now = GetClientDateTime(DateTime.UtcNow);
            model.CreationDate = now;
            model.CreatedBy = CurrentUser.UserCode;
            model.CreationDateHijri = DateUtilities.ConvertDateToHijri(now);
            // The penalty department comes from configuration as a code; its name is looked up and
            // shown in the current language.
            var penaltyDepartmentCode = CommonHelper.GetConfigParameter("ACDefaultPenaltyDepartment").ConfigValue;
            model.PenaltyDepartmentCode = penaltyDepartmentCode;

            DepartmentRepository departmentRepo = new DepartmentRepository(ConnectionString, CurrentLanguage);
            var departmentByCode = departmentRepo.GetDepartmentByCode(penaltyDepartmentCode);
            ViewBag.PenaltyDepartmentName = CurrentLanguage == Languages.Arabic ? departmentByCode.Arabic_Name : departmentByCode.Name;
            ViewBag.Departments = departmentRepo.GetDepartments(string.Empty, DropDownTextKinds.Code);

            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        /// <summary>
        /// Saves one enquiry per pending authority and notifies their users. A missing id means a
        /// new enquiry, which starts with status 0. The same model is saved repeatedly with
        /// AuthorityCode swapped: with 3 pending authorities there are 3 saves. The result is true
        /// only if every save succeeded and at least one authority was pending.
        /// </summary>
        [HttpPost]
        public ActionResult SaveTransEnquiry(TransactionEnquiryModel model)
        {
            if (!CheckAuthorization((int)global::Models.Base.SystemMenus.SendTransEnquiry))
                return View(UnAuthorized);

            if (!ModelState.IsValid)
            {
                return Json(new { Result = false, Message = GetModelError() });
            }

            try
            {
                bool result = false;
                EmailTemplateModel emailTemplate = new EmailTemplateModel();
                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                var transactionEnquiriyRepo = new TransactionRepository(ConnectionString, CurrentLanguage);

                if (!model.TransactionEnquiryId.HasValue)
                    model.Status = 0;

                // Uses the same configuration flag as the GET, so the authorities saved here match
                // those the dialog was built from.
                var array = CommonHelper.GetConfigParameter("ACPendingOnOneAuthority");
                bool isCeo = Convert.ToBoolean(array.ConfigValue);
                var pendingAuthorities = transactionEnquiriyRepo.GetPendingAuthorities(model.TransactionCode, isCeo);

                bool savedAll = true;
                foreach (var item in pendingAuthorities)
                {
                    model.AuthorityCode = item.AuthorityCode.GetValueOrDefault();
                    transactionEnquiriyRepo.SaveTransactionEnquiry(model);
                    if (transactionEnquiriyRepo.OperationResult <= 0)
                        savedAll = false;
                }

                // With no pending authorities nothing is saved and the result stays false.
                if (savedAll && pendingAuthorities.Any())
                    result = true;

                // The notice is built whatever the save result; with no pending authorities it
                // goes out with no recipients.
                emailTemplate = GetEmailTemplate(model.TransactionCode, EmailTemplateCodes.AskEmail);
                var notifiedUsers = GetNotifiedUsers(pendingAuthorities.Select(p => p.AuthorityCode.GetValueOrDefault()).ToList());
                if (notifiedUsers != null)
                {
                    NotificationModel notification = new NotificationModel
                    {
                        NotificationTypeCode = (int)NotificationTypes.AdUsersReferTransEnquiry,
                        EntityCode = model.TransactionCode,
                        Subject = emailTemplate.Subject,
                        Body = emailTemplate.Body,
                        CreatedBy = CurrentUser.UserCode,
                        CreationDate = clientDateTime,
                        NotificationUrl = Url.Action("Index", "TransactionFlow", new { area = "AdminComm" }) + "?SrchTransactionCode=" + EncryptionManager.EncryptUrl(model.TransactionCode.ToString())
                    };

                    foreach (var userCode in notifiedUsers)
                    {
                        notification.NotificationUsers.Add(new NotificationUserModel { UserCode = userCode, IsReaded = false });
                    }

                    NotificationRepository notificationRepo = new NotificationRepository(ConnectionString, CurrentLanguage);
                    // Stores the single notice, then pushes a refresh of the enquiry notifications
                    // to connected clients.
                    notificationRepo.Add(notification);

                    //refresh 
                    AdminCommHub.GetEnquiryNotification(CommonHelper.GetEnquiryTransactionNotifications());
                }

                var message = result ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;

                // SendEamil mirrors the result, so the client only sends mail after every save
                // succeeded.
                return Json(new { Result = result, Message = message, SendEamil = result });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.General, "Save Transaction Enquiry Error");
            }

            return Json(new { Result = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Pages enquiries for one transaction; a missing transaction code is passed as 0.
        /// </summary>
        public JsonResult GetTransactionEnquiry_Read([DataSourceRequest] DataSourceRequest request, int? transactionCode)
        {
            TransactionRepository transactionRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
            var pagedResult = transactionRepo.GetTransactionEnquiry(transactionCode.GetValueOrDefault(), ConvertDataSourceRequestToPagingRequest(request));
            DataSourceResult result = new DataSourceResult
            {
                Data = pagedResult.Items,
                Total = pagedResult.Count
            };

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Opens an enquiry for viewing or editing. The enquiry is loaded first, because access is
        /// granted either by the menu permission or by the user holding the enquiry's own
        /// authority. Both modes return the _TransEnquiry partial, which differs only in the
        /// details flag and the data filled in.
        /// </summary>
        [HttpPost]
        public ActionResult EditTransactionEnquiry(int transactionEnquiryId, bool isEdit)
        {
            TransactionRepository transactionEnquiriyRepo = new TransactionRepository(ConnectionString, CurrentLanguage);
            var model = transactionEnquiriyRepo.GetTransEnquiryById(transactionEnquiryId);

            if (!CheckAuthorization((int)global::Models.Base.SystemMenus.SendTransEnquiry)
                && (CurrentUser.UserAuthorities == null || !CurrentUser.UserAuthorities.Any(a => a.AuthorityCode == model.AuthorityCode)))
                return View(UnAuthorized);

            DepartmentRepository departmentRepo = new DepartmentRepository(ConnectionString, CurrentLanguage);
            DepartmentModel departmentByCode = departmentRepo.GetDepartmentByCode(model.PenaltyDepartmentCode);
            ViewBag.PenaltyDepartmentName = CurrentLanguage == Languages.Arabic ? departmentByCode.Arabic_Name : departmentByCode.Name;

            if (isEdit == false)
            {
                ViewBag.IsViewDetails = true;

                // Only an enquiry whose Status is not 0 has its authority name and replies
                // gathered; for status 0 the details view shows the enquiry alone.
                if (model.Status != 0)
                {
                    var authorityRepo = new AuthorityRepository(ConnectionString, CurrentLanguage);
                    var authority = authorityRepo.GetById(model.AuthorityCode.GetValueOrDefault());
                    model.AuthorityName = CurrentLanguage == Languages.Arabic ? authority.Arabic_Name : authority.Name;

                    TransEnquiryReplyRepository transEnquiryReplyRepo = new TransEnquiryReplyRepository(ConnectionString, CurrentLanguage);
                    var transEnquiryReplyList = transEnquiryReplyRepo.GetByEnquiryId(transactionEnquiryId);

                    List<Reply> replyList = new List<Reply>();

                    // The reply stored on the enquiry itself comes first, followed by the separate
                    // reply records in the order the repository returns them.
                    if (model.AuthorityUserCode.HasValue)
                    {
                        Reply reply = new Reply();
                        var securityUser = transEnquiryReplyRepo.GetSecurityUser(model.AuthorityUserCode.GetValueOrDefault());
                        reply.ReplyContent = model.ReplyContent;
                        reply.SecurityUserName = CurrentLanguage == Languages.Arabic ? securityUser.Arabic_Name : securityUser.Name;
                        replyList.Add(reply);
                    }

                    if (transEnquiryReplyList.Count > 0)
                    {
                        foreach (var trans in transEnquiryReplyList)
                        {
                            Reply reply = new Reply();
                            // Each reply's author name is looked up per record and shown in the
                            // current language.
                            SecurityUserModel securityUser = transEnquiryReplyRepo.GetSecurityUser(trans.UserCode.GetValueOrDefault());
                            reply.ReplyContent = trans.ReplyContent;
                            reply.SecurityUserName = CurrentLanguage == Languages.Arabic ? securityUser.Arabic_Name : securityUser.Name;
                            replyList.Add(reply);
                        }
                    }
                    // ReplyList is replaced only when at least one reply was found; otherwise it
                    // is left as loaded.
                    if (replyList.Count > 0)
                    {
                        model.ReplyList = new List<Reply>();
                        model.ReplyList.AddRange(replyList);
                    }
                }

               return PartialView("_TransEnquiry", model);
            }
            else
            {
                // Edit mode stamps the modification user and client time, including the Hijri
                // date, but saves nothing; the posted form carries these values back.
                ViewBag.IsViewDetails = false;
                var now = GetClientDateTime(DateTime.UtcNow);
                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = now;
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(now);

                return PartialView("_TransEnquiry", model);
            }
        }
        #endregion
    }
}
