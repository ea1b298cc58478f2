/*
 * Serves the administrative-communication decision screens: a Kendo-backed list, create and edit
 * forms, deletion, serial and type lookups, a detail view and attachment download. Every read and
 * write goes through DecisionRepository and related repositories built per call from
 * ConnectionString and CurrentLanguage. Saving runs in one serializable transaction that covers
 * the decision row, its attachment folder and the in-app notification. Email and audit logging run
 * only after that transaction ends. Attachments live in one folder per decision, named by the
 * zero-padded decision code, and IsPathInFolder keeps each file path inside its folder.
 */
using ERPWeb.Controllers;
using ERPWeb.Helper;
using ERPWeb.Models;
using BLL;
using BLL.AdminComm;
using BLL.Common;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Common;
using Models.AdminComm;
using Models.AdminComm.Resources;
using Models.Base;
using Models.Base.Resources;
using ERPWeb.Helper;
using SSTArchitectureBase.Paging;
using SSTWebClients;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Transactions;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.AdminComm.Controllers
{
    /// <summary>
    /// Handles decision requests; most actions first check a privilege through CheckAuthorization
    /// and return the UnAuthorized view when it fails.
    /// </summary>
    public class DecisionController : BaseController
    {
        #region Index

        /// <summary>
        /// Opens the list page. When reached from a notification link, it also marks that
        /// notification as read for the current user.
        /// </summary>
        [Audit]
        public ActionResult Index(string SrchNotificationCode)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.Decision_Read))
                return View(UnAuthorized);

            // A user with no authorities gets a message window instead of the page, because the
            // list and the save form both depend on the user's authorities.
            if (CurrentUser.UserAuthorities == null)
                return View("_ShowMessage",
                    new WindowMessage { Message = ValidationMessageRes.MsgUserAuthorityUndefined });

            if (!string.IsNullOrEmpty(SrchNotificationCode))
            {
                // The notification code arrives encrypted in the URL; if the decrypted text is not
                // numeric, Convert.ToInt32 throws.
                var notificationCode =
                    Convert.ToInt32(BLL.Base.EncryptionManager.DecryptUrl(SrchNotificationCode));
                var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                var notificationRepository = new NotificationRepository(ConnectionString, CurrentLanguage);
                notificationRepository.MarkAsRead(notificationCode, CurrentUser.UserCode,
                    clientDateTime);
            }

            return View();
        }

        /// <summary>
        /// Grid data source; returns one page of decisions plus the total count, so Kendo can page
        /// on the server.
        /// </summary>
        public ActionResult Decision_Read([DataSourceRequest] DataSourceRequest request, DecisionSearch search)
        {
            // A request without search fields binds to null, so an empty search is used and
            // returns the unfiltered page.
            if (search == null)
                search = new DecisionSearch();

            // Overwrites any authorities and location sent by the client with the current user's,
            // so the grid only ever queries within the user's own scope.
            search.MyAuthoritiesIdz = CurrentUser.UserAuthorities.Select(p => p.AuthorityCode).ToList();
            search.SrchLocationCode = CurrentUser.LocationCode;
            var decisionRepository = new DecisionRepository(ConnectionString, CurrentLanguage);
            var decisions = decisionRepository.GetDecisions(search, ConvertDataSourceRequestToPagingRequest(request));
            var dsResult = new DataSourceResult { Data = decisions.Items, Total = decisions.Count };

            return Json(dsResult, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Lists the locations of a decision, limited to the locations assigned to the current
        /// user; a null decisionCode is passed on as is.
        /// </summary>
        public ActionResult DecisionLocations_Read([DataSourceRequest] DataSourceRequest request, int? decisionCode)
        {
            var decisionRepository = new DecisionRepository(ConnectionString, CurrentLanguage);
            var locations = decisionRepository.GetDecisionLocations(decisionCode, CurrentUser.UserLocations.Select(s => s.LocationCode));

            return Json(locations.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Lists the authorities for a decision within the locations the client has selected, so
        /// the authority grid follows the location choice.
        /// </summary>
        public ActionResult DecisionAuthorities_Read([DataSourceRequest] DataSourceRequest request, int? decisionCode, List<DecisionLocationModel> lstLocations)
        {
            var decisionRepository = new DecisionRepository(ConnectionString, CurrentLanguage);
            var authorities = decisionRepository.GetDecisionAuthorities(decisionCode, lstLocations);

            return Json(authorities.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region SaveDecision

        /// <summary>
        /// Shows the save form. A null id means create and needs Decision_Create; any id means edit
        /// and needs Decision_Edit.
        /// </summary>
        public ActionResult Save(int? id)
        {
            AdminCommPrivileges privilege = id == null ? AdminCommPrivileges.Decision_Create : AdminCommPrivileges.Decision_Edit;

            if (!CheckAuthorization((int)privilege))
                return View(UnAuthorized);

            if (CurrentUser.UserAuthorities == null)
                return View("_ShowMessage",
                    new WindowMessage { Message = ValidationMessageRes.MsgUserAuthorityUndefined });

            DecisionModel model;
            var decisionRepository = new DecisionRepository(ConnectionString, CurrentLanguage);
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);

            if (id != null)
            {
                // Edit: loads the stored decision and stamps the modifier and modification time in
                // both Gregorian and Hijri form.
                model = decisionRepository.GetById(id.Value);
                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = clientDateTime;
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
            }
            else
            {
                model = new DecisionModel();
                model.DecisionDate = clientDateTime;
                model.DecisionDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                // Keeps only the two-digit year, e.g. 2024 % 100 = 24; the same byte is later
                // passed to GetDecisionSerial.
                model.DecisionYear = (byte)(clientDateTime.Year % 100);
                model.CreatedBy = CurrentUser.UserCode;
                model.CreationDate = clientDateTime;
                model.CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
                model.LocationCode = CurrentUser.LocationCode;
                // Defaults to the user's first authority; the null case was handled above, but an
                // empty list would make First throw.
                model.AuthorityCode = CurrentUser.UserAuthorities.First().AuthorityCode;
                // New decisions start as drafts, and drafts are saved without a serial.
                model.IsDraft = true;
            }

            var authorityRepository = new AuthorityRepository(ConnectionString, CurrentLanguage);
            // Supplies the authorities the user may pick in the form for their current location.
            ViewBag.UserAuthorities = authorityRepository.GetUserAuthorities(CurrentUser.UserCode, CurrentUser.LocationCode);

            // AJAX callers get the form without the layout, e.g. for a popup window.
            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        /// <summary>
        /// Creates or updates a decision and replies with JSON carrying success, a message and, on
        /// success, whether email was queued. Validation happens before the transaction; files and
        /// notifications are written inside it; email and auditing happen after it ends.
        /// </summary>
        [HttpPost]
        public ActionResult Save(DecisionModel model)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.Decision_Save))
                return View(UnAuthorized);

            if (!ModelState.IsValid)
                return Json(new { success = false, msg = GetModelError() });

            // A final (non-draft) decision needs a non-blank serial that IsDecisionSerialExist
            // does not report as already in use.
            if (!model.IsDraft)
            {
                if (string.IsNullOrWhiteSpace(model.DecisionSerial))
                    return Json(new { success = false, msg = DecisionRes.DecisionSerialRequired });

                DecisionRepository decisionRepository = new DecisionRepository(ConnectionString, CurrentLanguage);
                var isDecisionSerialExist = decisionRepository.IsDecisionSerialExist(model);

                if (isDecisionSerialExist)
                    return Json(new { success = false, msg = DecisionRes.DecisionSerialAlreadyExist });
            }
            else
            {
                // Drafts never keep a serial, whatever the client sent.
                model.DecisionSerial = null;
            }

            try
            {
                var isSaved = false;
                var emailTemplate = new EmailTemplateModel();
                DecisionModel oldEntity = null;

                var decisionRepository = new DecisionRepository(ConnectionString, CurrentLanguage);

                if (model.DecisionCode.HasValue && AppSettings.AuditingDataEnabled)
                {
                    // Takes the pre-edit snapshot before any change, so the audit record can show
                    // old against new values; creates have no old entity.
                    oldEntity = decisionRepository.GetDecisionForLog(model.DecisionCode.Value);
                }

                // The serializable isolation with a long timeout keeps the edit, the extra
                // repository step and the notification insert in one atomic unit.
                var options = new TransactionOptions
                {
                    IsolationLevel = IsolationLevel.Serializable,
                    Timeout = TimeSpan.FromMinutes(20)
                };

                using (var ts = new TransactionScope(TransactionScopeOption.Required, options))
                {
                    if (model.DecisionCode.HasValue)
                    {
                        var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                        // Each edit moves the decision date to the current client time.
                        model.DecisionDate = clientDateTime;
                        model.DecisionDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);

                        decisionRepository.Edit(model);

                        // OperationResult is reset to 0 before AddTransactionAgain, so the check
                        // below reflects that second call rather than the Edit.
                        if (decisionRepository.OperationResult > 0)
                        {
                            decisionRepository.OperationResult = 0;
                            decisionRepository.AddTransactionAgain(model);
                        }
                    }
                    else
                    {
                        // Add returns the new decision code; the code is needed at once for the
                        // attachment folder name and the notification.
                        model.DecisionCode = decisionRepository.Add(model);
                    }

                    // Attachments are moved only when the database write reported success;
                    // otherwise isSaved stays false and the scope is never completed.
                    if (decisionRepository.OperationResult > 0)
                    {
                        SaveDecisionFiles(model);
                        isSaved = true;
                    }

                    // Only non-draft saves notify the selected authorities. A failed notification
                    // insert turns isSaved back to false, which rolls back the whole save.
                    if (isSaved && !model.IsDraft)
                    {
                        var emailTemplateCode = EmailTemplateCodes.DecisionNotification;
                        emailTemplate = GetEmailTemplate(model.DecisionCode.GetValueOrDefault(), emailTemplateCode);

                        isSaved = SendNotificationToUsers(model.DecisionCode.GetValueOrDefault(), emailTemplate,
                        model.DecisionAuthorities.Select(p => p.AuthorityCode), emailTemplateCode);
                    }

                    if (isSaved)
                    {
                        // Without Complete, disposing the scope rolls back everything written
                        // inside it.
                        ts.Complete();
                    }
                }

                var msg = isSaved ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;

                var emailSent = false;

                // Emails go out only after the transaction has ended, to users of the decision's
                // authorities who accept email notifications and have a valid address.
                if (isSaved && !model.IsDraft)
                {
                    SecurityUserAuthorityRepository securityUserAuthorityRepository = new SecurityUserAuthorityRepository(ConnectionString,
                        CurrentLanguage);
                    var users = securityUserAuthorityRepository.GetAuthoritiesUsers(
                        model.DecisionAuthorities.Select(p => p.AuthorityCode).ToList());
                    var toMailingList = GetToMailingList(users, emailTemplate.EmailTemplateTypeCode);

                    if (toMailingList != null && toMailingList.Any())
                    {
                        SendMailWithEmbeddedImagesAsync(ConnectionString, toMailingList, null, null,
                            emailTemplate.Subject, emailTemplate.Body,
                            Server.MapPath((CommonHelper.SelectedBranch.EmailFilesFolder ?? "")),
                            "GeneralizationsAndDecisions",
                            model.DecisionCode.GetValueOrDefault());

                        // emailSent only reports that sending was started for a non-empty list;
                        // the asynchronous call's outcome is not awaited here.
                        emailSent = true;
                    }
                }

                if (isSaved && AppSettings.AuditingDataEnabled)
                {
                    LogDataSave(model.DecisionCode.GetValueOrDefault(), oldEntity);
                }

                return Json(new { success = isSaved, msg, emailSent });
            }
            catch (Exception ex)
            {
                // Any exception is logged and the client gets the general error; a throw inside
                // the using block disposes the scope without Complete, so those writes roll back.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.General, "Save Decision Error", false);
            }

            return Json(new { success = false, msg = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Writes the audit record on a background thread so the response does not wait for it.
        /// Request, user code and connection strings are read on the request thread and captured;
        /// the new snapshot is loaded inside the thread.
        /// </summary>
        private void LogDataSave(int decisionCode, DecisionModel oldEntity)
        {
            var currentRequest = HttpContext.Request;
            var currentUserCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            System.Threading.Thread backgroundThread =
                new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(
                    (t) =>
                    {
                        var _decisionRepository = new DecisionRepository(connectionString, CurrentLanguage);
                        var newEntity = _decisionRepository.GetDecisionForLog(decisionCode);
                        // A null oldEntity marks an insert and sets the remark text and AuditType;
                        // otherwise the record is an update.
                        var remarks = oldEntity == null ? ("Inserting new Decision " + newEntity.DecisionEncode) : ("Updating Decision " + newEntity.DecisionEncode);
                        var remarksAr = oldEntity == null ? ("إضافة قرار جديد " + newEntity.DecisionEncode) : ("تعديل قرار " + newEntity.DecisionEncode);

                        var logging = new LoggingModel
                        {
                            NewEntity = newEntity,
                            OldEntity = oldEntity,
                            Remarks = remarks,
                            RemarksAr = remarksAr,
                            AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update
                        };

                        LogAsync(currentRequest, currentUserCode, SystemMenus.AdminCommDecision, new List<LoggingModel> { logging },
                            connectionString, loggingConnectionString);
                    }));

            // A background thread does not keep the process alive, so a pending audit write can be
            // lost when the application shuts down.
            backgroundThread.IsBackground = true;
            backgroundThread.Start();
        }

        /// <summary>
        /// Keeps users who opted into email notifications and whose address passes
        /// IsValidEmailAddress, and pairs each address with the user's name.
        /// </summary>
        private List<System.Net.Mail.MailAddress> GetToMailingList(List<SecurityUserModel> users)
        {
            return users.Where(p => p.RecieveEmailNotifications && IsValidEmailAddress(p.Email))
                    .Select(user => new System.Net.Mail.MailAddress(user.Email, user.Name)).ToList();
        }

        /// <summary>
        /// Resolves the authorities to the codes of their users; a null SecurityUserCode becomes 0.
        /// </summary>
        private IEnumerable<int> GetNotifiedUsers(IEnumerable<int> authoritiesIds)
        {
            SecurityUserAuthorityRepository securityUserAuthorityRepository = new SecurityUserAuthorityRepository(ConnectionString, CurrentLanguage);
            return securityUserAuthorityRepository.GetAuthoritiesUsers(authoritiesIds.ToList()).Select(p=>p.SecurityUserCode.GetValueOrDefault());
        }

        /// <summary>
        /// Builds the notification email for a decision: loads its summary and the template, then
        /// fills the template body through RazorParse with the decision fields. The subject is used
        /// as stored.
        /// </summary>
        private EmailTemplateModel GetEmailTemplate(int decisionCode, EmailTemplateCodes emailTemplateCode)
        {
            DecisionRepository decisionRepository = new DecisionRepository(ConnectionString, CurrentLanguage);
            var decision = decisionRepository.GetDecisionMinDetail(decisionCode);

            EmailTemplateRepository emailTemplateRepository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplate = emailTemplateRepository.GetEmailTemplate((int)emailTemplateCode);

            var fields = new DecisionFields
            {
                DecisionEncode = decision.DecisionEncode,
                DecisionType = decision.DecisionTypeName,
                DecisionDate = decision.DecisionDate.ToString("yyyy-MM-dd"),
                Subject = decision.Subject,
            };

            emailTemplate.Body = emailTemplate.Body.RazorParse(fields);

            return emailTemplate;
        }

        /// <summary>
        /// Syncs the decision's attachment folder with model.DecisionFiles. Files listed in the
        /// model are copied from the user's temp upload folder; files left in the decision folder
        /// that are no longer listed are deleted.
        /// </summary>
        private void SaveDecisionFiles(DecisionModel model)
        {
            // Folder name is the decision code padded to seven digits, e.g. 42 becomes "0000042";
            // a missing code becomes "0000000".
            var destinationFolder = Path.Combine(Server.MapPath((CommonHelper.SelectedBranch.AdminCommDecisionFolder ?? "")), model.DecisionCode.GetValueOrDefault().ToString("0000000"));

            var tempFolder = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);

            foreach (var item in model.DecisionFiles)
            {
                var copiedFilePath = Path.Combine(tempFolder, item.FilePath);

                // Skips any file name that would resolve outside the temp folder or the
                // destination folder, for example one containing "..\".
                if (!IsPathInFolder(tempFolder, copiedFilePath) ||
                    !IsPathInFolder(destinationFolder, Path.Combine(destinationFolder, item.FilePath)))
                    continue;

                AttachmentHelper.SaveRequestFile(destinationFolder, copiedFilePath, item.FilePath);
            }

            if (Directory.Exists(destinationFolder))
            {
                var files = new DirectoryInfo(destinationFolder).GetFiles();

                // Names are compared with != (ordinal, case-sensitive), so an entry that differs
                // from the file on disk only by letter case leads to that file being deleted.
                foreach (var file in files.Where(file => model.DecisionFiles.All(p => p.FilePath != file.Name)))
                {
                    file.Delete();
                }
            }
        }

        /// <summary>
        /// Creates one in-app notification linking to the decision list, with one unread entry per
        /// user of the given authorities. Returns true when there are no users to notify, otherwise
        /// whether the insert succeeded.
        /// </summary>
        private bool SendNotificationToUsers(int entityCode, EmailTemplateModel emailTemplate, IEnumerable<int> authoritiesIdz, EmailTemplateCodes emailTemplateCode)
        {
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            var notifiedUsers = GetNotifiedUsers(authoritiesIdz);

            if (notifiedUsers != null)
            {
                var notification = new NotificationModel
                {
                    NotificationTypeCode = (int)emailTemplateCode,
                    EntityCode = entityCode,
                    Subject = emailTemplate.Subject,
                    Body = emailTemplate.Body,
                    CreatedBy = CurrentUser.UserCode,
                    CreationDate = clientDateTime,
                    NotificationUrl = Url.Action("Index", "Decision", new { area = "AdminComm" })
                };

                // A user belonging to several of the authorities can appear more than once here,
                // and each occurrence adds its own entry.
                foreach (var user in notifiedUsers)
                {
                    notification.NotificationUsers.Add(new NotificationUserModel
                    {
                        UserCode = user,
                        IsReaded = false
                    });
                }

                NotificationRepository notificationRepository = new NotificationRepository(ConnectionString, CurrentLanguage);
                notificationRepository.Add(notification);

                return notificationRepository.OperationResult > 0;
            }

            return true;
        }

        #endregion

        #region Delete

        /// <summary>
        /// Deletes a decision and its attachment folder inside a serializable transaction, then
        /// audits the removal on success.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)AdminCommPrivileges.Decision_Delete))
                return View(UnAuthorized);

            bool isDeleted = false;
            string msg;

            try
            {
                var decisionRepository = new DecisionRepository(ConnectionString, CurrentLanguage);
                DecisionModel oldEntity = null;

                if (AppSettings.AuditingDataEnabled)
                {
                    // The snapshot is taken before deletion because the row cannot be read
                    // afterwards.
                    oldEntity = decisionRepository.GetDecisionForLog(id);
                }

                var options = new TransactionOptions
                {
                    IsolationLevel = System.Transactions.IsolationLevel.Serializable,
                    Timeout = TimeSpan.FromMinutes(20)
                };

                using (var ts = new TransactionScope(TransactionScopeOption.Required, options))
                {
                    decisionRepository.Delete(id);

                    if (decisionRepository.OperationResult > 0)
                    {
                        // The folder is removed only after the row delete succeeds. A file-system
                        // delete is not part of the transaction, so it stays done even if the
                        // scope later rolls back.
                        DeleteDecisionFiles(id);
                        isDeleted = true;
                    }

                    if (isDeleted)
                    {
                        ts.Complete();
                    }
                }

                // The final result is taken again from OperationResult after the scope has been
                // disposed.
                if (decisionRepository.OperationResult > 0)
                {
                    isDeleted = true;
                    msg = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    isDeleted = false;
                    msg = ValidationMessageRes.DeleteFailed;
                }

                if (isDeleted && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }
            }
            catch (Exception ex)
            {
                isDeleted = false;
                msg = ValidationMessageRes.GeneralError;
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.General, "Delete Decision Error", false);
            }

            return Json(new { success = isDeleted, msg = msg });
        }

        /// <summary>
        /// Audits a deletion on a background thread, using only the snapshot taken before the
        /// delete. With auditing enabled, that snapshot must have been loaded, because its
        /// DecisionEncode is read here.
        /// </summary>
        private void LogDataDelete(DecisionModel oldEntity)
        {
            var currentRequest = HttpContext.Request;
            var currentUserCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            System.Threading.Thread backgroundThread =
                new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(
                    (t) =>
                    {
                        var logging = new LoggingModel
                        {
                            OldEntity = oldEntity,
                            Remarks = "Removing Decision " + oldEntity.DecisionEncode,
                            RemarksAr = "حذف قرار " + oldEntity.DecisionEncode,
                            AuditType = AuditTypes.Delete
                        };

                        LogAsync(currentRequest, currentUserCode, SystemMenus.AdminCommDecision, new List<LoggingModel> { logging },
                            connectionString, loggingConnectionString);
                    }));

            backgroundThread.IsBackground = true;
            backgroundThread.Start();
        }

        /// <summary>
        /// Removes the decision's whole seven-digit folder recursively; a missing folder is not an
        /// error.
        /// </summary>
        private void DeleteDecisionFiles(int decisionCode)
        {
            var folder = Path.Combine(Server.MapPath((CommonHelper.SelectedBranch.AdminCommDecisionFolder ?? "")), decisionCode.ToString("0000000"));

            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        #endregion

        #region LookUps

        /// <summary>
        /// Returns the next serial for the decision type and two-digit year within the current
        /// user's location.
        /// </summary>
        [HttpPost]
        public JsonResult GetDecisionSerial(int decisionTypeCode, byte decisionYear)
        {
            var decisionRepository = new DecisionRepository(ConnectionString, CurrentLanguage);
            var decisionSerial = decisionRepository.GetNextDecisionSerial(decisionTypeCode, decisionYear, CurrentUser.LocationCode);

            return Json(decisionSerial);
        }

        /// <summary>
        /// The type list is output-cached for 60 seconds, so changes to types can take up to a
        /// minute to show.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetDecisionTypes()
        {
            var decisionTypeRepository = new DecisionTypeRepository(ConnectionString, CurrentLanguage);
            var decisionTypes = decisionTypeRepository.GetAll();

            return Json(decisionTypes, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region DecisionDetails

        /// <summary>
        /// Shows a decision's details and marks the current user's notification about that decision
        /// as read. The notification is looked up by decision code and the decision notification
        /// type.
        /// </summary>
        public ActionResult DecisionDetails(int id)
        {
            var decisionRepository = new DecisionRepository(ConnectionString, CurrentLanguage);
            var model = decisionRepository.GetDecisionDetail(id);

            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            var notificationRepository = new NotificationRepository(ConnectionString, CurrentLanguage);
            int[] notificationTypes = { (int)EmailTemplateCodes.DecisionNotification};
            var notificationCode = notificationRepository.GetNotificationCodeByEntityCodeAndType(id, notificationTypes);
            notificationRepository.MarkAsRead(notificationCode, CurrentUser.UserCode,
                clientDateTime);

            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        #endregion

        /// <summary>
        /// Streams an attachment inline from the decision's folder. A path that resolves outside
        /// that folder, or any read error, yields empty content rather than an error page.
        /// </summary>
        public ActionResult ShowDecisionFile(int code, string filePath)
        {
            try
            {
                var decisionFolder = Path.Combine(Server.MapPath((CommonHelper.SelectedBranch.AdminCommDecisionFolder ?? "")), code.ToString("0000000"));
                var fullFilePath = Path.Combine(decisionFolder, filePath);

                if (!IsPathInFolder(decisionFolder, fullFilePath))
                    return Content(string.Empty);

                // Inline disposition lets the browser display the file; the MIME type is guessed
                // from the file extension.
                Response.AppendHeader("content-disposition", "inline; filename=" + filePath);
                return new FileContentResult(System.IO.File.ReadAllBytes(fullFilePath), System.Web.MimeMapping.GetMimeMapping(filePath));
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.General, "Show Decision File Error", false);
            }

            return Content(string.Empty);
        }

        /// <summary>
        /// Checks containment on fully resolved paths. The separator added to root stops a sibling
        /// folder with the same prefix from matching: for folder C:\d, C:\d\a.pdf passes,
        /// C:\d2\a.pdf fails, and C:\d\..\x resolves to C:\x and fails. The comparison ignores
        /// case.
        /// </summary>
        private static bool IsPathInFolder(string folder, string path)
        {
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
