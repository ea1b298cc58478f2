/*
 * Maintains company regulation records and their attached files. Save and Delete change the
 * database inside a TransactionScope. On success they move the uploaded file from the user's temp
 * archive folder into the branch's regulation folder, or remove it from there. When data auditing
 * is enabled, old and new records go to the audit log on a background thread. Every disk path is
 * checked with IsInsideFolder before it is read, moved or deleted.
 */
using BLL.Common;
using BLL.Logging;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.Common.Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.General.Controllers
{
    public class CompanyRegulationController : BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)CommonPrivileges.ViewCompanyRegulation))
                return View(UnAuthorized);
            return View();
        }

        public ActionResult CompanyRegulation_Read([DataSourceRequest]DataSourceRequest request)
        {
            var repository = new CompanyRegulationRepository(ConnectionString, CurrentLanguage);
            var result = repository.GetAll();
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult Save(int? id)
        {
            var Privilege = CommonPrivileges.ViewEditCompanyRegulation;

            if (!CheckAuthorization((int)Privilege))
                return View(UnAuthorized);

            CompanyRegulationModel model;
            var repository = new CompanyRegulationRepository(ConnectionString, CurrentLanguage);

            // An id loads the stored regulation; a new model is stamped with the current user's
            // code and the current UTC time converted by GetClientDateTime.
            if (id != null)
            {
                model = repository.GetById(id.GetValueOrDefault());
            }
            else
            {
                model = new CompanyRegulationModel();
                model.CreatedBy = CurrentUser.UserCode;
                model.CreationDate = GetClientDateTime(DateTime.UtcNow);

            }

            // AJAX requests get a partial view; others get the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [HttpPost]
        public ActionResult Save(CompanyRegulationModel model)
        {
            if (!CheckAuthorization((int)CommonPrivileges.SaveCompanyRegulation))
            {
                return View(UnAuthorized);
            }

            // Model validation errors are returned as JSON before any database or file work.
            if (!ModelState.IsValid)
                return Json(new { success = false, error = GetModelError() });

            try
            {
                var result = false;
                string message;
                var repository = new CompanyRegulationRepository(ConnectionString, CurrentLanguage);
                CompanyRegulationModel oldEntity = null;
                // The pre-edit record is read before the transaction, and only when auditing is
                // on, so the log can show what changed; new records leave oldEntity null, which
                // later marks the log entry as a Create.
                if (model.CompanyRegulationCode != null && AppSettings.AuditingDataEnabled)
                {
                    oldEntity = repository.GetById(model.CompanyRegulationCode.GetValueOrDefault());
                }
                using (var transaction = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Required))
                {
                    if (model.CompanyRegulationCode != null)
                    {
                        repository.Edit(model);
                    }
                    else
                    {
                        // Add returns the new key, which is stored on the model so LogDataSave can
                        // reload the saved record.
                        model.CompanyRegulationCode = repository.Add(model);
                    }
                    // OperationResult above zero is success and moves the file; -1 is reported as
                    // a duplicate file; any other value is a generic failure.
                    if (repository.OperationResult > 0)
                    {
                        SaveFileToDisk(model);
                        result = true;
                        message = ValidationMessageRes.SaveSuccess;
                    }
                    else if (repository.OperationResult == -1)
                    {
                        result = false;
                        message = CompanyRegulationRes.MsgDuplicateFile;
                    }
                    else
                    {
                        result = false;
                        message = ValidationMessageRes.SaveFailed;
                    }
                    // Complete runs only on success; otherwise disposing the scope rolls back the
                    // Edit or Add.
                    if (result)
                        transaction.Complete();
                }
                // Auditing starts only after the scope has been disposed, so the background reload
                // reads committed data.
                if (result && AppSettings.AuditingDataEnabled)
                {
                    LogDataSave(model.CompanyRegulationCode.GetValueOrDefault(), oldEntity);
                }
                return Json(new { success = result, error = message });
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Company Regulation Error");
            }
            return Json(new { success = false, error = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Reads the request, user code and both connection strings on the request thread and
        /// captures them for the worker thread. The worker reloads the saved record and logs it
        /// beside the captured old entity: a null oldEntity gives a Create entry with insert
        /// remarks, otherwise an Update entry.
        /// </summary>
        private void LogDataSave(int companyRegulationCode, CompanyRegulationModel oldEntity)
        {
            var request = this.HttpContext.Request;
            var userId = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            Thread thread = new Thread(delegate (object t)
            {
                var repository = new CompanyRegulationRepository(connectionString, CurrentLanguage);
                var newEntity = repository.GetById(companyRegulationCode);

                LoggingModel log = new LoggingModel();
                log.NewEntity = newEntity;
                log.OldEntity = oldEntity;
                log.Remarks = oldEntity == null ? "Inserting new Regulation for Company" : "Updating Company Regulation";
                log.RemarksAr = oldEntity == null ? "إضافة لائحة جديدة للشركة" : "تعديل لائحة الشركة";
                log.AuditType = oldEntity == null ? AuditTypes.Create : AuditTypes.Update;
                LogAsync(request, userId, SystemMenus.CompanyRegulations, new List<LoggingModel>() { log }, connectionString, loggingConnectionString);
            });
            // IsBackground means this thread will not keep the process running.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// The destination is built from the branch's regulation folder and the source from its
        /// temp archive folder plus the current user's folder name, both joined with
        /// model.FilePath. If either combined path leaves its folder, for example with a FilePath
        /// of ..\x.pdf, the method returns without touching the disk.
        /// </summary>
        private void SaveFileToDisk(CompanyRegulationModel model)
        {
            var savePath = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.CompanyRegulationFolder ?? ""));
            var saveFilePath = Path.Combine(savePath, model.FilePath);
            var tempPath = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);
            var fileToMove = Path.Combine(tempPath, model.FilePath);

            if (!IsInsideFolder(savePath, saveFilePath) || !IsInsideFolder(tempPath, fileToMove))
                return;

            // If no file is waiting in the temp folder, nothing on disk changes.
            if (System.IO.File.Exists(fileToMove))
            {
                if (!System.IO.Directory.Exists(savePath))
                {
                    System.IO.Directory.CreateDirectory(savePath);
                }
                // File.Move fails when the target exists, so an older file with the same name is
                // removed first.
                if (System.IO.File.Exists(saveFilePath)) // if file already exists delete it
                {
                    System.IO.File.Delete(saveFilePath);
                }
                System.IO.File.Move(fileToMove, saveFilePath);
            }
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)CommonPrivileges.DeleteCompanyRegulation))
                return View(UnAuthorized);
            try
            {
                var result = false;
                string message;
                var repository = new CompanyRegulationRepository(ConnectionString, CurrentLanguage);
                // The record is read before deletion so its FilePath and audit data are still
                // available afterwards.
                var entity = repository.GetById(id);
                using (var transaction = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Required))
                {
                    repository.Delete(id);
                    if (repository.OperationResult > 0)
                    {
                        // The file is removed only after the database delete has reported success.
                        DeleteFileFromDisk(entity);
                        result = true;
                        message = ValidationMessageRes.DeleteSuccess;
                    }
                    else
                    {
                        message = ValidationMessageRes.DeleteFailed;
                    }
                    if (result)
                        transaction.Complete();
                }

                if (result && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(entity);
                }
                return Json(new { success = result, error = message });
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Company Regulation Error");
            }
            return Json(new { success = false, error = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Same capture pattern as LogDataSave, but with no reload: the deleted record itself is
        /// logged as the old entity of a Delete entry.
        /// </summary>
        private void LogDataDelete(CompanyRegulationModel oldEntity)
        {
            var request = this.HttpContext.Request;
            var userId = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;

            Thread thread = new Thread(delegate (object t)
            {
                LoggingModel log = new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = "Removing Company Regulation",
                    RemarksAr = "حذف لائحة الشركة",
                    AuditType = AuditTypes.Delete
                };
                LogAsync(request, userId, SystemMenus.CompanyRegulations, new List<LoggingModel>() { log }, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private void DeleteFileFromDisk(CompanyRegulationModel model)
        {
            var savePath = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.CompanyRegulationFolder ?? ""));
            var saveFilePath = Path.Combine(savePath, model.FilePath);
            // The stored file is deleted only when its path stays inside the regulation folder and
            // the file exists; otherwise nothing happens.
            if (IsInsideFolder(savePath, saveFilePath) && System.IO.File.Exists(saveFilePath)) // if file already exists delete it
            {
                System.IO.File.Delete(saveFilePath);
            }
        }

        /// <summary>
        /// Both paths are made absolute so .. segments are resolved, and the base gets exactly one
        /// trailing separator. Example: base C:\reg\ becomes C:\reg plus one separator.
        /// C:\reg\a.pdf matches. C:\reg\..\a.pdf resolves to C:\a.pdf and fails. C:\reg2\a.pdf also
        /// fails, because it has no separator right after reg. The comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string filePath)
        {
            var basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(filePath).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Streams a regulation file for inline display, with its MIME type taken from the file
        /// name's extension. A name that leaves the folder gives empty content. Any error, such as
        /// a missing file, is logged first and also gives empty content.
        /// </summary>
        public ActionResult ShowRegulationFile(string fileName)
        {
            try
            {

                var savePath = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.CompanyRegulationFolder ?? ""));
                var saveFilePath = Path.Combine(savePath, fileName);
                if (!IsInsideFolder(savePath, saveFilePath))
                    return Content(string.Empty);
                Response.AppendHeader("content-disposition", "inline; filename=" + fileName); //to view the file you have to provide file name with extensions
                return new FileContentResult(System.IO.File.ReadAllBytes(saveFilePath), MimeMapping.GetMimeMapping(fileName));
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Show Regulation File Error");
            }

            return Content(string.Empty);
        }
    }

}
