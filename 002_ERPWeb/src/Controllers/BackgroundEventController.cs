/*
 * Manages the records that set the login screen background image: an authorized user lists, adds,
 * edits and deletes them through BackgroundEventRepository, and each saved record owns one image
 * file under ~/_DC/BackgroundEventFils/{Code}. The POST Save writes the row first and then reads
 * bll.OperationResult. Only when that value is positive does it move the uploaded file out of the
 * user's temp folder and, if data auditing is on, queue an audit entry on a background thread.
 * Delete follows the same order: repository delete, then disk cleanup, then audit. Both file
 * helpers check their paths with IsInsideFolder before touching the disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using BLL.Base;
using BLL.Common;

using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;

using Models.Base.Resources;
using Models.Common;
using Models.Common.Resources;

namespace ERPWeb.Controllers
{
    public class BackgroundEventController : BaseController
    {
        /// <summary>
        /// Application-relative root for the stored image folders; Server.MapPath turns it into a
        /// physical path, and every folder built here appends /BackgroundEventFils/ and the record
        /// code to it.
        /// </summary>
        public string DcRootFolder
        {
            get { return "~/_DC"; }
        }

        [Audit]
        public ActionResult Index()
        {
            // Checks the search privilege in code rather than through the SSTPermissionAction
            // attribute used on the grid read action, and answers with View(UnAuthorized) when the
            // privilege is missing.
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.SearchBackgroundEvent))
                return View(UnAuthorized);

            return View();
        }


        [SSTPermissionAction(SecurityPrivilegeIDs = new[] {(int)CommonPrivileges.SearchBackgroundEvent})]
        public ActionResult BackgroundEvent_Read([DataSourceRequest] DataSourceRequest request)
        {
            // GetAll loads every row, and ToDataSourceResult then applies the grid's paging,
            // sorting and filtering in memory, so the work grows with the whole table.
            var bll = new BackgroundEventRepository(ConnectionString, CurrentLanguage);
            return Json(bll.GetAll().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult Save(int? id)
        {
            // A missing id means the form opens for a new record, so the add privilege is checked;
            // any id value, even one with no matching row, checks the edit privilege.
            CommonPrivileges priv = !id.HasValue
                                        ? CommonPrivileges.AddBackgroundEvent
                                        : CommonPrivileges.EditBackgroundEvent;

            if (!CommonHelper.CheckAuthorization((int)priv))
                return View(UnAuthorized);


            BackgroundEventModel model;
            DateTime now = GetClientDateTime(DateTime.UtcNow);
            var bll = new BackgroundEventRepository(ConnectionString, CurrentLanguage);
            if (id.HasValue)
            {
                model = bll.GetById(id.Value);
            }
            else
            {
                // A new record starts with both DateFtom and DateTo at the current UTC time rather
                // than the client-adjusted time, so the form shows a zero-length range until the
                // user changes it.
                model = new BackgroundEventModel
                            {
                                DateFtom = DateTime.UtcNow,
                                DateTo = DateTime.UtcNow
                            };
            }


            // Ajax calls get the form as a partial for a popup; direct navigation gets the full
            // page with the same model.
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        [HttpPost]

        public ActionResult Save(BackgroundEventModel model)
        {
            // Unlike the GET action, this checks one fixed privilege number for both add and edit.
            if (!CommonHelper.CheckAuthorization(1313))
                return View(UnAuthorized);


            if (!ModelState.IsValid)
            {
                return Json(new {success = false, message = GetModelError()});
            }
            // A Code value marks an edit. The old row is read before saving only when data
            // auditing is on, so oldEntity stays null for adds and whenever auditing is off.
            bool isEdit = model.Code.HasValue;
            BackgroundEventModel oldEntity = null;
            var bll = new BackgroundEventRepository(ConnectionString, CurrentLanguage);
            if (isEdit && AppSettings.AuditingDataEnabled)
            {
                oldEntity = bll.GetById(model.Code.Value);
            }

            try
            {
                if (model.Code.HasValue)
                {
                    model.ClientCode = Int32.Parse(ClientCode);
                    bll.Edit(model);
                }
                else
                {
                    model.ClientCode = Int32.Parse(ClientCode);

                    // The id that Add returns is stored here, but it is overwritten below by
                    // OperationResult once that value is positive.
                    model.Code = bll.Add(model);
                }

                bool success;
                string message;
                // OperationResult carries the outcome: a positive value is the saved record's
                // code, -2 is reported as an overlap with another record, and any other value as a
                // plain save failure. For example, an add that yields 15 gives model.Code 15, and
                // the file moves to BackgroundEventFils/15.
                if (bll.OperationResult > 0)
                {
                    model.Code = bll.OperationResult;

                    // The file is moved only after the row is saved, because the target folder is
                    // named after the code the repository returned.
                    SaveFileToDisk(model);
                    success = true;
                    message = ValidationMessageRes.SaveSuccess;


                    if (AppSettings.AuditingDataEnabled)
                    {
                        // Runs only on success, and relies on oldEntity being null for adds to
                        // choose the insert remark.
                        LogDataSave(model.Code.Value, oldEntity);
                    }
                }
                else if (bll.OperationResult == -2)
                {
                    success = false;
                    message = ValidationMessageRes.MsgOverlapBetweenLabe;
                }
                else
                {
                    success = false;
                    message = ValidationMessageRes.SaveFailed;
                }


                return Json(new {success, message});
            }
            catch (Exception ex)
            {
                // Any exception, including one from parsing ClientCode or from the file move, is
                // logged and ends in the general error reply below.
                LogInterface.WriteLog(ex.ToString(),
                                       LogInterface.LogCategory.Exception, "Save BackgroundEvent  Type Error", false);
            }

            return Json(new
                            {
                                success = false,
                                message = ValidationMessageRes.GeneralError
                            });
        }

        [HttpPost]

        public ActionResult Delete(int id)
        {
            if (!CommonHelper.CheckAuthorization((int)CommonPrivileges.DeleteBackgroundEvent))
                return View(UnAuthorized);


            try
            {
                var bll = new BackgroundEventRepository(ConnectionString, CurrentLanguage);
                BackgroundEventModel oldEntity = null;
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntity = bll.GetById(id);
                }
                // The repository delete comes first; the files and the audit entry are touched
                // only when OperationResult is positive, so a failed delete leaves the image on
                // disk.
                bll.Delete(id);
                bool success;
                string message;
                if (bll.OperationResult > 0)
                {
                    DeleteFileFromDisk(id);
                    success = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    success = false;
                    message = ValidationMessageRes.DeleteFailed;
                }

                if (success && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }
                return Json(new
                                {
                                    success,
                                    message
                                });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(),
                                       LogInterface.LogCategory.Exception, "Delete BackgroundEvent Error",
                                       false);
            }

            return Json(new
                            {
                                success = false,
                                message = ValidationMessageRes.GeneralError
                            });
        }

        /// <summary>
        /// Writes the add or edit audit entry. The request, user code and connection strings are
        /// read into locals on the request thread, and the saved row is reloaded there too, so the
        /// background thread works only with captured values.
        /// </summary>
        private void LogDataSave(int Code, BackgroundEventModel oldEntity)
        {
            HttpContextBase context = HttpContext;
            var request = context.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            var bll =
                new BackgroundEventRepository(connectionString, CurrentLanguage);
            var newEntity = bll.GetById(Code);
            var thread = new Thread(t =>
                                       {
                                           string remarks, remarksAr;
                                           AuditTypes logTypes;
                                           // oldEntity is null only when Save did not load a
                                           // previous row, which, with auditing on, means an add.
                                           if (oldEntity == null)
                                           {
                                               remarks = "Inserting BackgroundEvent  ";
                                               remarksAr = " اضافة تغير خلفية شاشه الدخول ";
                                               logTypes = AuditTypes.Insert;
                                           }
                                           else
                                           {
                                               remarks = "Updating BackgroundEvent";
                                               remarksAr = "تعديل تغير خلفية شاشه الدخول";
                                               logTypes = AuditTypes.Update;
                                           }
                                           var log = new LoggingModel
                                                         {
                                                             OldEntity = oldEntity,
                                                             NewEntity = newEntity,
                                                             Remarks = remarks,
                                                             RemarksAr = remarksAr,
                                                             AuditType = logTypes
                                                         };
                                           LogAsync(request, userCode, SystemMenus.BackgroundEvent, new List<LoggingModel> {log}, connectionString, loggingConnectionString);
                                       });

            // A background thread does not keep the process alive, so a pending audit write can be
            // lost if the application shuts down; the HTTP response never waits for it.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Writes the delete audit entry from the row loaded before deletion. It has no new entity
        /// and uses the same capture-then-thread pattern as LogDataSave.
        /// </summary>
        private void LogDataDelete(BackgroundEventModel oldEntity)
        {
            HttpContextBase context = HttpContext;
            var request = context.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var thread = new Thread(t =>
                                       {
                                           const string remarks = "Removing BackgroundEvent";
                                           const string remarksAr = "حذف تغير خلفية شاشه الدخول";
                                            
                                           var auditEntities = new List<LoggingModel>();
                                               auditEntities.Add(new LoggingModel
                                                                     {
                                                                         OldEntity = oldEntity,
                                                                         Remarks = remarks,
                                                                         RemarksAr = remarksAr,
                                                                         AuditType = AuditTypes.Delete
                                                                     });
                                           LogAsync(request, userCode, SystemMenus.BackgroundEvent, auditEntities, connectionString, loggingConnectionString);
                                       });

            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Makes the record's folder hold exactly one file, named FileName. If that file is waiting
        /// in the user's temp folder, it is moved in, replacing any file of the same name; then
        /// every other file in the folder is deleted. When no upload is waiting, as on an edit that
        /// keeps the image, the move is skipped and only the cleanup runs, so a file with the
        /// current name survives.
        /// </summary>
        private void SaveFileToDisk(BackgroundEventModel backgroundEventFile)
        {
            var saveFilesPath = Path.Combine(Server.MapPath(DcRootFolder + "/BackgroundEventFils/" + backgroundEventFile.Code.ToString()));
            var tempFolder = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);

            string tempPath = Path.Combine(tempFolder, backgroundEventFile.FileName);
            string filePath = Path.Combine(saveFilesPath, backgroundEventFile.FileName);

            // Both paths are checked with IsInsideFolder, so a FileName containing .. or a rooted
            // path cannot reach outside the temp folder or the record folder.
            if (IsInsideFolder(tempFolder, tempPath) && IsInsideFolder(saveFilesPath, filePath) && System.IO.File.Exists(tempPath))
            {
                //move file from temp path to files path
                if (!Directory.Exists(saveFilesPath))
                {
                    Directory.CreateDirectory(saveFilesPath);
                }

                // File.Move fails when the target exists, so an older file of the same name is
                // deleted first.
                if (System.IO.File.Exists(filePath))
                {
                    System.IO.File.Delete(filePath);
                }

                System.IO.File.Move(tempPath, filePath);
            }

            if (Directory.Exists(saveFilesPath))
            {
                //delete old file
                var dirInfo = new DirectoryInfo(saveFilesPath);
                var files = dirInfo.GetFiles();
                // Names are compared with case-sensitive ordinal equality, so a file whose name
                // differs from FileName only in letter case is deleted as well.
                foreach (var file in files.Where(file => backgroundEventFile.FileName != file.Name))
                {
                    file.Delete();
                }
            }
        }


        /// <summary>
        /// Looks up the current background record with GetBackgroundImage, builds its image path
        /// under the DC root and makes sure that folder exists. It then sets entity.FileName to the
        /// content URL of the image when the file is present, or to that of
        /// ~/Content/anymnousImage.png when it is not.
        /// </summary>
        public void getImage()
        {

            var connectionString = ConnectionString;
            var bll = new BackgroundEventRepository(connectionString, CurrentLanguage);
            var entity = bll.GetBackgroundImage(ConnectionString);
            var path = DcRootFolder + "/BackgroundEventFils/" + entity.Code + "/" + entity.FileName;
            var folder = Path.GetDirectoryName(Server.MapPath(path));
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            var physicalPath = path;
            if (System.IO.File.Exists(Server.MapPath(physicalPath)))
                entity.FileName = (Url.Content(physicalPath));
            else
                entity.FileName = (Url.Content("~/Content/anymnousImage.png"));

        }


        private static bool IsInsideFolder(string folder, string path)
        {
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Empties the record's image folder, including any subfolders, but leaves the empty folder
        /// itself in place; a missing folder simply returns.
        /// </summary>
        private void DeleteFileFromDisk(int code)
        {
            var dirInfo = new DirectoryInfo(Server.MapPath(DcRootFolder + "/BackgroundEventFils/" + code.ToString()));
            if (!dirInfo.Exists)
                return;

            foreach (var file in dirInfo.GetFiles())
            {
                file.Delete();
            }
            foreach (var subDirectory in dirInfo.GetDirectories())
            {
                subDirectory.Delete(true);
            }


        }
    }
}
