/*
 * Serves the web screens for orientations: listing them, creating and editing them with attached
 * files, managing their questions and per-file subtitles, and showing which employees have taken
 * them and what they answered. Each action builds a fresh OrientationRepository from the
 * connection string and current language, calls it, and turns the repository's OperationResult
 * into a JSON success flag and a localized message, where a value above zero means success.
 * Uploaded files first sit in the current user's temporary archive folder and are then moved into
 * BranchFolder/OrientationFils/{orientationCode}, with subtitles one level deeper under the file
 * code. ShowFile and ShowSubtitleFiles read back from those same folders. After a successful save
 * or delete, and only when auditing is enabled, the before and after models go to the audit log on
 * a background thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using BLL.Common;
using Models.Base;
using Models.Base.Resources;
using BLL.Base;
using System.IO;
using ERPWeb.Helper;
using System.Net.Mail;
using Models.Personal;
using System.Threading;
using Models.Common;
using Models.Common.Resources;
using BLL.Personal;
using System.Threading.Tasks;

namespace ERPWeb.Controllers
{
    using Models = global::Models;
    public class OrientationController : BaseController
    {
        #region Action Methods

        /// <summary>
        /// Renders the orientation list page only for users holding the view privilege; everyone
        /// else gets the view named by UnAuthorized.
        /// </summary>
        [Audit]
        public ActionResult Index()
        {
            if (CommonHelper.CheckAuthorization((int)CommonPrivileges.ViewOrientation))
                return View();
            return View(UnAuthorized);
        }

        /// <summary>
        /// Grid data source: loads every orientation and lets Kendo's ToDataSourceResult apply the
        /// grid's paging, sorting and filtering in memory.
        /// </summary>
        public ActionResult Orientation_Read([DataSourceRequest] DataSourceRequest request)
        {
            var repository = new OrientationRepository(ConnectionString, CurrentLanguage);
            return Json(repository.GetAll().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the employees that the repository matches from a hiring date for the given
        /// orientation. With no date the grid gets an empty result and the repository is not
        /// called. With a date, the time part is cut off first, so a value carrying a time of day
        /// becomes midnight of that day. durationDisplayOrientation is passed through unchanged.
        /// </summary>
        public ActionResult GetEmployeesFromHiringDate_Read([DataSourceRequest] DataSourceRequest request,
            DateTime? fromHiringDate, int? orientationCode, int durationDisplayOrientation)
        {
            var repository = new OrientationRepository(ConnectionString, CurrentLanguage);
            var employees = new List<EmployeOrientationModel>();
            if (fromHiringDate != null)
            {
                employees = repository.GetEmployeesFromHiringDate(fromHiringDate.Value.Date, orientationCode, durationDisplayOrientation);
            }
            return Json(employees.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Loads the questions for one orientation, optionally narrowed to one question type. The
        /// empty list built first is simply replaced by whatever the repository returns.
        /// </summary>
        public ActionResult GetOrientationsQuestion_Read([DataSourceRequest] DataSourceRequest request, int? questionTypeCode, int orientationCode)
        {
            var repository = new OrientationRepository(ConnectionString, CurrentLanguage);
            var QuestionsTemplates = new List<QuestionsTemplateModel>();

            QuestionsTemplates = repository.GetOrientationsQuestion(questionTypeCode, orientationCode);

            return Json(QuestionsTemplates.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Opens the create or edit form. A null id means create and needs the create privilege;
        /// any id means edit and needs the edit privilege.
        /// </summary>
        public ActionResult Save(int? id)
        {
            var authorizationCheck = id == null ? CommonPrivileges.CreateOrientation : CommonPrivileges.EditOrientation;
            if (!CommonHelper.CheckAuthorization((int)authorizationCheck))
                return View(UnAuthorized);

            OrientationModel model;
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            var repository = new OrientationRepository(ConnectionString, CurrentLanguage);
            if (id != null)
            {
                // Editing stamps the modifier and the client-side time now, so both travel with
                // the form to the POST. IsClosed comes from EmployeOrientationIsClosed for this
                // orientation so the view can act on it.
                model = repository.GetById(id.Value);
                model.ModificationDate = clientDateTime;
                model.ModifiedBy = CurrentUser.UserCode;
                model.IsClosed = repository.EmployeOrientationIsClosed(id.Value);
            }
            else
            {
                // A new orientation starts with its creator, its creation time and a display-from
                // hiring date all set to the client's current date and time, plus that same date
                // converted to Hijri.
                model = new OrientationModel();
                model.CreationDate = clientDateTime;
                model.CreatedBy = CurrentUser.UserCode;
                model.DisplayFromHiringDate = clientDateTime;
                model.DisplayFromHiringDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime, 0);
            }
            // AJAX requests get only the partial view; normal navigation gets the full page.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        /// <summary>
        /// Loads one orientation for the question editor partial and exposes its files and closed
        /// state through ViewBag.
        /// </summary>
        public ActionResult OrientationsQuestion(int orientaionCode)
        {
            var repository = new OrientationRepository(ConnectionString, CurrentLanguage);

            var Orientation = repository.GetById(orientaionCode);
            ViewBag.Orientation = Orientation;
            ViewBag.OrientationFiles = Orientation.OrientationFiles;

            ViewBag.IsClosed = repository.EmployeOrientationIsClosed(orientaionCode);
            return PartialView();
        }

        [HttpPost]
        public ActionResult Save(OrientationModel model)
        {
            if (!CommonHelper.CheckAuthorization(1283))
                return View(UnAuthorized);

            // Invalid input stops here with the text from GetModelError, and nothing is written.
            if (!ModelState.IsValid)
            {
                return Json(new { success = false, message = GetModelError() });
            }

            // A model that already carries an OrientationCode is an edit. The old copy is read
            // before anything changes, so the audit log can compare it with the saved version.
            bool isEdit = model.OrientationCode.HasValue;
            OrientationModel oldModel = null;
            var repository = new OrientationRepository(ConnectionString, CurrentLanguage);
            if (isEdit && AppSettings.AuditingDataEnabled)
            {
                oldModel = repository.GetById(model.OrientationCode.Value);
            }
            try
            {
                var employeeCodes = new List<int>();
                var orientationFiles = model.OrientationFiles;
                if (orientationFiles.Count > 0)
                {
                    // Rejects the whole save if two attached files share a name, since both would
                    // land on the same path in the orientation folder. Example: names a.pdf,
                    // b.mp4, a.pdf group into a.pdf twice and b.mp4 once, so names holds a.pdf and
                    // the request fails before the database is touched. The grouping is
                    // case-sensitive, so A.pdf and a.pdf pass as different names.
                    var fileNames = orientationFiles.Select(x => x.FileName).ToList();
                    var names = fileNames.GroupBy(name => name).Where(group => group.Count() > 1)
                                     .Select(group => group.Key).ToList();
                    if (names.Any())
                    {
                        return Json(new { success = false, message = ValidationMessageRes.MsgDuplicateFileName });
                    }
                }

                if (model.OrientationCode != null)
                {
                    repository.Edit(model);
                }
                else
                {
                    // Add returns the new key. It is written back onto the model so that file
                    // storage and auditing below can use it.
                    model.OrientationCode = repository.Add(model);
                }

                // Files are moved only after the database write, because their folder is named by
                // the orientation code, which a new orientation only gets from Add.
                if (orientationFiles.Count > 0)
                {
                    SaveFileToDisk(orientationFiles, model.OrientationCode.Value, isEdit);
                }
                if (employeeCodes != null && employeeCodes.Count > 0)
                {
                    var employeeListForOrientation = new List<EmployeeModel>();
                    employeeListForOrientation = repository.GetEmployeeCodeAdnUserIdForOrientation(employeeCodes);
                    SendNotificationsForUsers(employeeListForOrientation, model.OrientationCode.Value);

                    var securityUserRepo = new SecurityUserRepository(ConnectionString, CurrentLanguage);
                    var securityUsers = securityUserRepo.GetUserCodeListByEmployeeCode(employeeCodes);
                    SendEmail(model.OrientationCode.Value, securityUsers);
                }

                bool success;
                string message;
                // Success is judged by the repository's OperationResult from its last call. The
                // audit entry is written only on success.
                if (repository.OperationResult > 0)
                {
                    success = true;
                    message = ValidationMessageRes.SaveSuccess;
                    if (AppSettings.AuditingDataEnabled)
                    {
                        LogDataSave(model.OrientationCode.Value, oldModel);
                    }
                }
                else
                {
                    success = false;
                    message = ValidationMessageRes.SaveFailed;
                }
                return Json(new { success, message });
            }
            catch (Exception ex)
            {
                // Any exception along the way is logged and reported as a general error. This
                // includes a file move that fails after the row was already saved.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Orientation  Type Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Builds one in-app notification per employee, each addressed to that employee's UserId
        /// alone. All of them share the AddOrientation template's subject and body and a single
        /// timestamp. The link points at EmployeOrientation/IndexView with an empty Code route
        /// value and appends the orientation code as a query string. All notifications are stored
        /// with one AddRange call.
        /// </summary>
        private void SendNotificationsForUsers(List<EmployeeModel> employeeListForOrientation, int orientationCode)
        {
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            var notificationType = EmailTemplateCodes.AddOrientation;
            var notificationRepo = new NotificationRepository(ConnectionString, CurrentLanguage);
            var emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var notificationTemplateModel = emailTemplateRepo.GetEmailTemplate((int)notificationType);
            var notifications = new List<NotificationModel>();

            foreach (var employee in employeeListForOrientation)
            {
                var notificationModel = new NotificationModel
                {
                    NotificationTypeCode = (int)notificationType,
                    EntityCode = orientationCode,
                    Subject = notificationTemplateModel.Subject,
                    Body = notificationTemplateModel.Body,
                    CreatedBy = CurrentUser.UserCode,
                    CreationDate = clientDateTime,
                    NotificationUrl = Url.Action("IndexView", "EmployeOrientation", new { Code = "" }) + "?orientationCode=" + orientationCode,
                    NotificationUsers =
                    {
                        new NotificationUserModel { UserCode = employee.UserId, IsReaded = false }
                    },
                };
                notifications.Add(notificationModel);
            }
            notificationRepo.AddRange(notifications);

        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            // Only removes an orientation when the user holds the delete privilege.
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.DeleteOrientation))
                return View(UnAuthorized);
            try
            {

                var repository = new OrientationRepository(ConnectionString, CurrentLanguage);
                OrientationModel oldModel = null;
                // The record is read before deletion so the audit log can keep what was removed.
                if (AppSettings.AuditingDataEnabled)
                {
                    oldModel = repository.GetById(id);
                }
                repository.Delete(id);
                bool success;
                string message;
                if (repository.OperationResult > 0)
                {
                    success = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    success = false;
                    // A failed delete is told apart by OperationResult: -1 gets the
                    // orientation-specific cannot-delete message, and any other value of zero or
                    // below gets the generic delete failure.
                    switch (repository.OperationResult)
                    {
                        case -1:
                            message = OrientationRes.MsgCantDeleteOrientationLabel;
                            break;
                        default:
                            message = ValidationMessageRes.DeleteFailed;
                            break;
                    }

                }
                // The audit entry is written only after a successful delete. oldModel is null when
                // auditing is off, and this condition also excludes that case.
                if (success && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldModel);
                }
                return Json(new { success, message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Orientation Error");
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Records an insert or update audit entry. The new state is read synchronously. The
        /// request, user code and connection strings are copied into locals so the background
        /// thread's closure holds them, rather than reading controller properties after the action
        /// has returned.
        /// </summary>
        private void LogDataSave(int newsCode, OrientationModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var repository = new OrientationRepository(connectionString, CurrentLanguage);
            var newEntity = repository.GetById(newsCode);
            var thread = new Thread(delegate (object t)
            {
                // LogDataSave is only called with auditing on, and then oldEntity is null exactly
                // when the save created the orientation. So a null oldEntity selects the Insert
                // remarks and audit type, and anything else selects Update.
                var logging = new LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? "Inserting Orientation  " : "Updating Orientation",
                    RemarksAr = oldEntity == null ? " اضافة التوجيهات " : "تعديل التوجيه",
                    AuditType = oldEntity == null ? AuditTypes.Insert : AuditTypes.Update,
                };

                var loggingList = new List<LoggingModel> { logging };
                LogAsync(request: request, userCode: userCode, systemMenuCode: Models.Base.SystemMenus.Orientation, loggingList: loggingList, connectionString: connectionString, loggingConnectionString: loggingConnectionString);
            });
            // A background thread does not keep the process alive, so a log entry still pending at
            // shutdown can be lost.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Follows the same pattern as LogDataSave for a delete: only the old entity is logged,
        /// with no new entity.
        /// </summary>
        private void LogDataDelete(OrientationModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var thread = new Thread(delegate (object t)
            {
                var remarks = "Removing Orientation";
                var remarksAr = "حذف التوجيه";
                var model = new List<LoggingModel>();
                model.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Delete
                });
                LogAsync(request: request, userCode: userCode, systemMenuCode: Models.Base.SystemMenus.Orientation, loggingList: model, connectionString: connectionString, loggingConnectionString: loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Moves each listed file from the user's temporary archive folder into the orientation's
        /// folder, replacing any file of the same name, then prunes that folder down to the listed
        /// names. Source and destination are both checked with IsInsideFolder, so a file name that
        /// resolves outside either folder is skipped. A file that is not in the temp folder is also
        /// skipped, which is how files stored by an earlier save stay where they are.
        /// </summary>
        private void SaveFileToDisk(List<OrientationFileModel> orientationFiles, int orientationCode, bool isEdit)
        {
            var destinationPath = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.BranchFolder + "/OrientationFils/" + orientationCode.ToString()));

            foreach (var file in orientationFiles)
            {
                var sourcePath = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);
                var sourceFileName = Path.Combine(sourcePath, file.FileName);
                var destinationFileName = Path.Combine(destinationPath, file.FileName);

                if (IsInsideFolder(sourcePath, sourceFileName) && IsInsideFolder(destinationPath, destinationFileName)
                    && System.IO.File.Exists(sourceFileName))
                {
                    if (!Directory.Exists(destinationPath))
                    {
                        Directory.CreateDirectory(destinationPath);
                    }
                    if (System.IO.File.Exists(destinationFileName))
                    {
                        System.IO.File.Delete(destinationFileName);
                    }

                    System.IO.File.Move(sourceFileName, destinationFileName);
                }

                // Pruning runs after every file, but it only deletes files whose names are absent
                // from the whole list, so files still waiting in temp are never touched. Example:
                // with a list of a.pdf and b.mp4 and a folder holding a.pdf and old.doc, the first
                // pass deletes old.doc and keeps a.pdf. The name match is case-sensitive.
                if (System.IO.Directory.Exists(destinationPath))
                {
                    var directoryInfo = new DirectoryInfo(destinationPath);
                    var files = directoryInfo.GetFiles();

                    foreach (var uplodedFile in files)
                    {
                        var result = orientationFiles.Where(p => p.FileName == uplodedFile.Name).Any();
                        if (!result)
                        {
                            var path = Path.Combine(destinationPath, uplodedFile.Name);
                            System.IO.File.Delete(path);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the requested template and renders its body through RazorParse with the
        /// orientation's English and Arabic names. The subject is returned unchanged.
        /// </summary>
        private EmailTemplateModel GetEmailTemplate(int orientationCode, EmailTemplateCodes emailTemplateCode)
        {
            var repository = new OrientationRepository(ConnectionString, CurrentLanguage);
            var model = repository.GetById(orientationCode);

            var emailTemplateRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            var emailTemplateModel = emailTemplateRepo.GetEmailTemplate((int)emailTemplateCode);
            OrientationFields orientationFields = new OrientationFields();

            orientationFields.Orientation_ArabicName = model.Arabic_Name;
            orientationFields.Orientation_Name = model.Name;

            emailTemplateModel.Body = ExtentionMethods.RazorParse(emailTemplateModel.Body, orientationFields);

            return emailTemplateModel;
        }
        /// <summary>
        /// Emails the AddOrientation message to the addresses that GetToMailingList derives from
        /// the given users. Nothing is sent when that list is null or empty.
        /// </summary>
        private void SendEmail(int orientationCode, List<SecurityUserModel> SecurityUsers)
        {

            var emailTemplateCode = EmailTemplateCodes.AddOrientation;
            var emailTemplateModel = GetEmailTemplate(orientationCode, emailTemplateCode);

            var toMails = GetToMailingList(SecurityUsers);

            if (toMails != null && toMails.Any())
            {
                var nodeOperation = "AddOrientation";
                SendMailWithEmbeddedImagesAsync(ConnectionString, toMails, null, null, emailTemplateModel.Subject, emailTemplateModel.Body
                    , Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""), nodeOperation, orientationCode, (int)WFWorkFlow.APP, null, false, true);
            }
        }

        #endregion

        /// <summary>
        /// Opens the employee question-and-answer page for one orientation and passes the
        /// orientation through ViewBag.
        /// </summary>
        public ActionResult QuestionAnswerEmployee(int orientaionCode)
        {
            var repository = new OrientationRepository(ConnectionString, CurrentLanguage);
            var orientation = repository.GetById(orientaionCode);
            ViewBag.Orientation = orientation;
            return View();
        }

        /// <summary>
        /// Returns the orientation's employee list as plain JSON, without grid processing.
        /// closedStatus is handed to the repository unchanged.
        /// </summary>
        public ActionResult GetOrientationEmployee(int orientationCode, int? closedStatus)
        {

            var repository = new OrientationRepository(this.ConnectionString, this.CurrentLanguage);

            var orientationsEmployeeLst = repository.GetOrientationsEmployee(orientationCode, closedStatus);

            return Json(orientationsEmployeeLst, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Grid version of the same list. Each row gets a display name in the current language (the
        /// Arabic name when the language is Arabic, otherwise the English one) and its image from
        /// GetEmployeeImage. The images are awaited one employee at a time, before the grid's
        /// paging and sorting are applied.
        /// </summary>
        public async Task<ActionResult> EmployeeOrientation_Read([DataSourceRequest] DataSourceRequest request, int orientationCode, int? closedStatus)
        {
            bool isAzure = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFWorkedAzure").ConfigValue);
            var repository = new OrientationRepository(this.ConnectionString, this.CurrentLanguage);
            var orientationsEmployeeLst = repository.GetOrientationsEmployee(orientationCode, closedStatus);

            foreach (var emp in orientationsEmployeeLst)
            {
                emp.UserFullName = CurrentLanguage == Languages.Arabic ? emp.Arabic_Name : emp.Name;

                emp.UserImage = await GetEmployeeImage(emp.EmployeeCode);
            }

            return Json(orientationsEmployeeLst.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [JsonFilter(Param = "lstQuestionsTemplates", JsonDataType = typeof(List<OrientationsQuestionModel>))]
        public ActionResult SaveOrientationsQuestion(List<OrientationsQuestionModel> lstQuestionsTemplates, int orientationCode)
        {
            // Needs the edit-questions privilege. The repository's OperationResult from saving the
            // list decides the reply.
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.EditOrientationQuestions))
                return View(UnAuthorized);

            var repository = new OrientationRepository(this.ConnectionString, this.CurrentLanguage);

            var result = repository.SaveOrientationsQuestion(lstQuestionsTemplates, orientationCode);

            try
            {
                bool success;
                string message;
                if (repository.OperationResult > 0)
                {
                    success = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    success = false;
                    message = ValidationMessageRes.SaveFailed;
                }
                return Json(new { success, message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Orientations Question  Type Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Renders _QuestionAnswer with one employee's answers for the orientation, grouped by the
        /// repository.
        /// </summary>
        public ActionResult GetQuestionAnswer(int employeeCode, int orientationCode)
        {

            var repository = new OrientationRepository(this.ConnectionString, this.CurrentLanguage);
            var questionAnswerList = repository.GetListOrientationQuestionAnswerGrouping(employeeCode, orientationCode);

            return PartialView("_QuestionAnswer", questionAnswerList);
        }
        /// <summary>
        /// Streams a stored orientation file inline. filePath is combined with
        /// BranchFolder/OrientationFils/{code}; if the resolved path leaves that folder, or reading
        /// fails, an empty response is returned instead. The content type comes from the file
        /// name's extension via MimeMapping.
        /// </summary>
        public ActionResult ShowFile(string filePath, int code)
        {
            try
            {
                var path = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.BranchFolder + "/OrientationFils"),
                   string.Format("{0}", code));

                var fileName = Path.Combine(path, filePath);
                if (!IsInsideFolder(path, fileName))
                    return Content(string.Empty);
                Response.AppendHeader("content-disposition", "inline; filename=" + filePath);
                return new FileContentResult(System.IO.File.ReadAllBytes(fileName), MimeMapping.GetMimeMapping(filePath));
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Show Orientation File Error");
            }
            return Content(string.Empty);
        }

        /// <summary>
        /// Works like ShowFile for subtitles, which live one folder deeper at
        /// OrientationFils/{orientationCode}/{orientationFileCode}. That is the same layout
        /// SaveFileSubtitlesToDisk writes.
        /// </summary>
        public ActionResult ShowSubtitleFiles(string filePath, int orientationFileCode, int orientationCode)
        {
            try
            {
                var path = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.BranchFolder + "/OrientationFils"), string.Format("{0}/{1}", orientationCode, orientationFileCode));
                var fileName = Path.Combine(path, filePath);
                if (!IsInsideFolder(path, fileName))
                    return Content(string.Empty);
                Response.AppendHeader("content-disposition", "inline; filename=" + filePath);
                return new FileContentResult(System.IO.File.ReadAllBytes(fileName), MimeMapping.GetMimeMapping(filePath));
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Show  Orientation Subtitle Files Error");
            }
            return Content(string.Empty);
        }

        /// <summary>
        /// Lists an orientation's files for a grid; a null orientationCode is passed through to the
        /// repository as is.
        /// </summary>
        public ActionResult gridOrientationFiles_Read([DataSourceRequest] DataSourceRequest request, int? orientationCode)
        {
            var repository = new OrientationRepository(ConnectionString, CurrentLanguage);
            var files = repository.GetOrientationFiles(orientationCode);
            return Json(files.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the same file list as plain JSON, without grid processing.
        /// </summary>
        public ActionResult OrientationFilesList(int? orientationCode)
        {
            var repository = new OrientationRepository(ConnectionString, CurrentLanguage);
            var files = repository.GetOrientationFiles(orientationCode);
            return Json(files, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Only files whose extension is exactly .mp4 are returned. Path.GetExtension keeps the dot
        /// and the comparison is case-sensitive, so clip.MP4 is left out.
        /// </summary>
        public ActionResult OrientationVideoFiles(int orientationCode)
        {
            var repository = new OrientationRepository(ConnectionString, CurrentLanguage);

            var orientationFiles = repository.GetOrientationFilesByOrientationCode(orientationCode);

            orientationFiles = orientationFiles.Where(x => Path.GetExtension(x.FileName) == ".mp4").ToList();

            return Json(orientationFiles, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Loads one orientation for the subtitle editor partial through ViewBag.
        /// </summary>
        public ActionResult OrientationsFilesSubtitle(int orientaionCode)
        {
            var repository = new OrientationRepository(ConnectionString, CurrentLanguage);

            var Orientation = repository.GetById(orientaionCode);
            ViewBag.Orientation = Orientation;
            return PartialView();
        }

        [HttpPost]
        [JsonFilter(Param = "lstOrientationFilesSubtitles", JsonDataType = typeof(List<OrientationsFilesSubtitleModel>))]
        public ActionResult SaveOrientationsFilesSubtitle(List<OrientationsFilesSubtitleModel> lstOrientationFilesSubtitles, int orientationCode)
        {
            // Subtitles use the edit-questions privilege. Files are moved to disk only when the
            // database save reported success and the list is non-empty.
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.EditOrientationQuestions))
                return View(UnAuthorized);

            var repository = new OrientationRepository(this.ConnectionString, this.CurrentLanguage);

            var result = repository.SaveOrientationsFilesSubtitle(lstOrientationFilesSubtitles);

            try
            {
                bool success;
                string message;
                if (repository.OperationResult > 0)
                {
                    if (lstOrientationFilesSubtitles.Count > 0)
                    {
                        SaveFileSubtitlesToDisk(lstOrientationFilesSubtitles, orientationCode);
                    }
                    success = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    success = false;
                    message = ValidationMessageRes.SaveFailed;
                }
                return Json(new { success, message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Orientations Question  Type Error");
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Moves each subtitle file from the user's temp folder into
        /// OrientationFils/{orientationCode}/{orientationFileCode}. It follows the same rules as
        /// SaveFileToDisk: the inside-folder checks, replacing a file of the same name, and
        /// skipping a file that is not in temp.
        /// </summary>
        private void SaveFileSubtitlesToDisk(List<OrientationsFilesSubtitleModel> orientationFiles, int orientationCode)
        {
            string destinationPath = null;
            foreach (var file in orientationFiles)
            {
                destinationPath = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.BranchFolder + "/OrientationFils/" + orientationCode.ToString() + "/" + file.OrientationFileCode.ToString()));

                var sourcePath = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);
                var sourceFileName = Path.Combine(sourcePath, file.FileName);
                var destinationFileName = Path.Combine(destinationPath, file.FileName);

                if (IsInsideFolder(sourcePath, sourceFileName) && IsInsideFolder(destinationPath, destinationFileName)
                    && System.IO.File.Exists(sourceFileName))
                {
                    if (!Directory.Exists(destinationPath))
                    {
                        Directory.CreateDirectory(destinationPath);
                    }
                    if (System.IO.File.Exists(destinationFileName))
                    {
                        System.IO.File.Delete(destinationFileName);
                    }

                    System.IO.File.Move(sourceFileName, destinationFileName);
                }
            }

            // The pruning pass runs once, after the loop, on the last value of destinationPath,
            // which is the folder of the last item in the list. With an empty list destinationPath
            // stays null, Directory.Exists returns false, and nothing is deleted.
            if (System.IO.Directory.Exists(destinationPath))
            {
                var directoryInfo = new DirectoryInfo(destinationPath);
                var files = directoryInfo.GetFiles();

                foreach (var uplodedFile in files)
                {
                    var result = orientationFiles.Where(p => p.FileName == uplodedFile.Name).Any();
                    if (!result)
                    {
                        var path = Path.Combine(destinationPath, uplodedFile.Name);
                        System.IO.File.Delete(path);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves both paths fully, so .. segments are applied, and makes the folder end in
        /// exactly one separator before a case-insensitive prefix test. Example: folder C:\f and
        /// path C:\f\..\g\x.txt resolve to C:\f\ and C:\g\x.txt, giving false. The trailing
        /// separator also stops C:\f2\x.txt from passing for folder C:\f.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            var fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        public ActionResult gridOrientationSubtitles_Read([DataSourceRequest] DataSourceRequest request, int? orientationFileCode)
        {
            // Without a file code, the grid gets an empty result.
            if (!orientationFileCode.HasValue)
                return Json(new List<OrientationsFilesSubtitleModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);

            var repository = new OrientationRepository(ConnectionString, CurrentLanguage);
            var filesSubtitles = repository.GetOrientationsFilesSubtitles(orientationFileCode.Value);
            var languages = CommonHelper.GetLanguage();
            // Builds one row per language from CommonHelper.GetLanguage and fills in the stored
            // subtitle where one exists, so the grid lists every language. Example: languages 1
            // and 2 with a subtitle only for 2 give row 1 with IsSelected false and a null
            // FileName, and row 2 with its FileName, its FileTranslationCode and IsSelected true.
            // English uses LookupName, and any other language uses LookupNameAr.
            var result = languages.Select(x => new OrientationsFilesSubtitleModel()
            {
                LanguageName = CurrentLanguage == Languages.English ? x.LookupName : x.LookupNameAr,
                LanguageId = x.LookupCode,
                FileName = filesSubtitles.Where(k => k.LanguageId == x.LookupCode)?.FirstOrDefault()?.FileName,
                FileTranslationCode = filesSubtitles.Where(k => k.LanguageId == x.LookupCode)?.FirstOrDefault()?.FileTranslationCode,
                OrientationFileCode = orientationFileCode.Value,
                IsSelected = filesSubtitles.Any(k => k.LanguageId == x.LookupCode)
            })
            .ToList();
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
    }
}
