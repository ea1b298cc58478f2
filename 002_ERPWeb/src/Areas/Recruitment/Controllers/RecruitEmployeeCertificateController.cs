/*
 * Lets a signed-in applicant list, open, save and delete their own recruitment certificates, each
 * with one attached file kept on disk. Index, both Save actions and Delete check the recruitment
 * module license and then check that the targeted profile or certificate belongs to the applicant
 * returned by CurrentRecruitEmployeeCode; otherwise they answer with the unauthorized view. The
 * grid read action ignores the posted profile code and uses the applicant's own. A save runs the
 * service save and then moves the uploaded file from the user's temp folder into a folder per
 * certificate code, both inside one TransactionScope. When data auditing is enabled, the record
 * before and after a change is handed to a background thread that writes the audit log.
 */
using AutoMapper;
using BLL.Recruitment.Services;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Recruitment;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Transactions;
using System.Web.Mvc;


namespace ERPWeb.Areas.Recruitment.Controllers
{
    [MyAuthorizeForeigner]
    public class RecruitEmployeeCertificateController : ERPWeb.Controllers.BaseForeignerController
    {
        /// <summary>
        /// Certificate data access; its OperationResult is read after Save and Remove, and a value
        /// above zero counts as success.
        /// </summary>
        private readonly IRecruitEmployeeCertificateService _service;
        /// <summary>
        /// Used only to map the signed-in foreign user to their applicant profile.
        /// </summary>
        private readonly IRecruitEmployeeService _recruitEmployee;

        public RecruitEmployeeCertificateController(IRecruitEmployeeCertificateService service, IRecruitEmployeeService recruitEmployee)
        {
            _service = service;
            _recruitEmployee = recruitEmployee;

        }

        /// <summary>The signed-in applicant's own profile code (0 when he has none yet).</summary>
        private int CurrentRecruitEmployeeCode()
        {
            // Resolves the profile on every call, so each ownership check reflects the current
            // user and not a cached value.
            return _recruitEmployee.GetRecruitEmployeeByForeignerUser(CurrentUser.ForeignerUserCode)?.RecruitEmployeeCode ?? 0;
        }

        [ForeignerAudit]
        public ActionResult Index(int employeeCode)
        {
            // Needs a licensed module, a non-zero code, and a code equal to the caller's own
            // profile, so one applicant cannot open another applicant's list by changing the query
            // value.
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment] || employeeCode == 0 || employeeCode != CurrentRecruitEmployeeCode())
            {
                return View("Security/UnAuthorizedForeigner");
            }

            ViewBag.EmployeeCode = employeeCode;
            var modelRecruitEmployeeCertificate = new List<RecruitEmployeeCertificateModel>();

            var viewModel = _service.GetAll(CurrentLanguage, employeeCode);
            // Cast throws an InvalidCastException if any returned item is not a
            // RecruitEmployeeCertificateModel; the list is passed to the view through ViewBag.
            modelRecruitEmployeeCertificate = viewModel.Cast<RecruitEmployeeCertificateModel>().ToList();
            ViewBag.modelRecruitEmployeeCertificate = modelRecruitEmployeeCertificate;

            // Ajax requests get only the partial markup so it can be loaded into an existing page.
            if (Request.IsAjaxRequest())
            {
                return PartialView();
            }

            return View();
        }

        public ActionResult RecruitEmployeeCertificate_Read([DataSourceRequest] DataSourceRequest request, int employeeCode)
        {
            // The incoming employeeCode is overwritten, so the grid always lists the caller's own
            // certificates whatever value the client sends.
            employeeCode = CurrentRecruitEmployeeCode();
            var viewModel = _service.GetAll(CurrentLanguage, employeeCode);

            return Json(viewModel.ToDataSourceResult(request));
        }

        public ActionResult Save(int employeeCode, int? id)
        {

            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
            {
                return View("Security/UnAuthorizedForeigner");
            }

            RecruitEmployeeCertificateModel model;
            // With an id the existing certificate is loaded; without one a blank model is bound to
            // the requested profile.
            if (id.HasValue)
            {
                model = _service.GetById(id.Value, CurrentLanguage);
            }
            else
            {
                model = new RecruitEmployeeCertificateModel();
                model.RecruitEmployeeCode = employeeCode;


            }
            // If the id matches no row, model is null, the null-conditional gives null, and null
            // never equals an int, so the caller gets the unauthorized view.
            if (model?.RecruitEmployeeCode != CurrentRecruitEmployeeCode())
            {
                return View("Security/UnAuthorizedForeigner");
            }
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }

            return View(model);
        }

        [HttpPost]
        public ActionResult Save(RecruitEmployeeCertificateModel model)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
            {
                return View("Security/UnAuthorizedForeigner");
            }

            // Validation failures come back as JSON so the client form can show the message.
            if (!ModelState.IsValid)
            {
                return Json(new { success = false, message = GetModelError() });
            }

            // The posted profile code must be the caller's own, and when a certificate code is
            // present the stored row must belong to that same profile; a missing row gives null
            // and also fails the check.
            if (model.RecruitEmployeeCode != CurrentRecruitEmployeeCode() || (model.RecruitEmployeeCertificateCode.HasValue &&
                _service.GetById(model.RecruitEmployeeCertificateCode.Value, CurrentLanguage)?.RecruitEmployeeCode != model.RecruitEmployeeCode))
            {
                return View("Security/UnAuthorizedForeigner");
            }

            // Despite its name, isNew is true when the posted model already has a certificate
            // code.
            var isNew = model.RecruitEmployeeCertificateCode.HasValue;
            RecruitEmployeeCertificateModel oldEntity = null;
            // When auditing is on, the stored record is read before saving so the log can show the
            // earlier values.
            if (isNew && AppSettings.AuditingDataEnabled)
            {
                oldEntity = _service.GetById(model.RecruitEmployeeCertificateCode.Value, CurrentLanguage);
            }
            try
            {
                bool saved = false;
                // Database work done inside this scope is rolled back unless Complete is reached,
                // which happens only after the record and its file are both saved.
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required))
                {
                    _service.Save(model);
                    // SaveCertificateFile runs only after the service reports success, so the
                    // certificate code it uses for the folder name comes after the save.
                    if (_service.OperationResult > 0)
                    {
                        // If a file operation throws, control jumps to the catch block before
                        // Complete, and disposing the scope rolls back the database save.
                        SaveCertificateFile(model);
                        saved = true;
                        if (AppSettings.AuditingDataEnabled)
                        {
                            // Reloads the saved record so the audit log holds the values as
                            // stored.
                            var newEntity = _service.GetById(model.RecruitEmployeeCertificateCode.Value, CurrentLanguage);
                            LogDataSave(newEntity, oldEntity);
                        }
                    }
                    if (saved)
                    {
                        ts.Complete();
                    }
                }
                // Any outcome other than success gives SaveFailed; exceptions are handled
                // separately below.
                var message = saved ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;
                return Json(new { success = saved, message = message });
            }
            catch (Exception ex)
            {
                // The full exception text goes to the error log, and the client gets only the
                // general error message.
                BLL.Base.LogInterface.WriteLog(
                  ex.ToString(),
                  BLL.Base.LogInterface.LogCategory.Error,
                 "Save Employee Certificate Error",true );
                return Json(new { success = false, message = ValidationMessageRes.GeneralError });
            }
        }

        private void LogDataSave(RecruitEmployeeCertificateModel newEntity, RecruitEmployeeCertificateModel oldEntity)
        {
            // Request, user and branch connection strings are read on the request thread, so the
            // background thread uses values fixed at call time.
            var request = HttpContext.Request;
            var userCode = CurrentUser.ForeignerUserCode;
            var connectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;

            var loggingConnectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;

            // A null oldEntity means no earlier record was read, so the entry is logged as an
            // insertion; otherwise it is logged as an update.
            var thread = new System.Threading.Thread(t =>
            {
                var loggingModel = new LoggingModel();
                loggingModel.OldEntity = oldEntity;
                loggingModel.NewEntity = newEntity;
                loggingModel.Remarks =
                   oldEntity == null ? "Inserting Recruit Employee Certificate" : "Updating Recruit Employee Certificate";
                loggingModel.RemarksAr =
                    oldEntity == null ? "إضافة  شهادات المتقدم الى الوظيفة " : "تعديل شهادات  المتقدم الى الوظيفة";
                loggingModel.AuditType =
                    oldEntity == null ? AuditTypes.Insertion : AuditTypes.Update;
                LogAsync(request, userCode, new List<LoggingModel> { loggingModel }, connectionString, loggingConnectionString);
            });
            // A background thread does not keep the process alive, and the response does not wait
            // for the log write.
            thread.IsBackground = true; thread.Start();
        }

        private void SaveCertificateFile(RecruitEmployeeCertificateModel model)
        {
            // Each certificate gets its own folder named by its code padded to seven digits, for
            // example 42 becomes "0000042"; a missing code gives "0000000".
            var folderPath = Path.Combine(Server.MapPath(CurrentBranchModel.RecruitmentFolder + "Certificate"), model.RecruitEmployeeCertificateCode.GetValueOrDefault().ToString("0000000"));

            // An empty file name skips the move, but the clean-up below still runs.
            if (!string.IsNullOrEmpty(model.CertificateFilePath))
            {
                var tempFolderPath = Server.MapPath(CurrentBranchModel.TempArchiveFolder + CurrentUserFolderName);
                var tempPath = Path.Combine(tempFolderPath, model.CertificateFilePath);
                var filePath = Path.Combine(folderPath, model.CertificateFilePath);
                // Both resolved paths must stay inside their base folders, so a file name
                // containing ".." cannot read from or write to other folders; a temp file that no
                // longer exists is skipped.
                if (IsInsideFolder(tempFolderPath, tempPath) && IsInsideFolder(folderPath, filePath) && System.IO.File.Exists(tempPath))
                {
                    if (!System.IO.Directory.Exists(folderPath))
                    {
                        System.IO.Directory.CreateDirectory(folderPath);
                    }

                    // File.Move fails when the target exists, so an earlier upload with the same
                    // name is removed first.
                    if (System.IO.File.Exists(filePath))
                    {
                        System.IO.File.Delete(filePath);
                    }

                    System.IO.File.Move(tempPath, filePath);
                }
            }
            // Every file in the certificate folder whose name differs from CertificateFilePath is
            // deleted; with an empty or null name, all of them are deleted.
            if (System.IO.Directory.Exists(folderPath))
            {
                var attachFilesInfo = new DirectoryInfo(folderPath).GetFiles();
                foreach (var file in attachFilesInfo.Where(file => model.CertificateFilePath != file.Name))
                {
                    System.IO.File.Delete(file.FullName);
                }
            }
        }

        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // A trailing separator is added so a sibling folder with a longer name does not match,
            // for example "C:\a\temp" does not prefix "C:\a\temp2\x".
            var basePath = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath resolves ".." segments before the compare, and the compare ignores case.
            return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
            {
                return View("Security/UnAuthorizedForeigner");
            }

            // A missing certificate gives null, which never equals the caller's code, so the
            // delete is refused.
            if (_service.GetById(id, CurrentLanguage)?.RecruitEmployeeCode != CurrentRecruitEmployeeCode())
            {
                return View("Security/UnAuthorizedForeigner");
            }

            RecruitEmployeeCertificateModel oldEntity = null;
            // The record is read before removal because it cannot be read once it has been
            // deleted.
            if (AppSettings.AuditingDataEnabled)
            {
                oldEntity = _service.GetById(id, CurrentLanguage);
            }
            try
            {
                _service.Remove(id);
                bool removed;
                string message;
                // Only a positive OperationResult counts as a successful removal.
                if (_service.OperationResult > 0)
                {
                    removed = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    removed = false;
                    message = ValidationMessageRes.DeleteFailed;
                }

                // An audit entry is written only when the row was actually removed.
                if (removed && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }
                return Json(new { success = removed, message = message });
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(
                  ex.ToString(),
                  BLL.Base.LogInterface.LogCategory.Error,
                 "Delete Employee Certificate Error",true );
                return Json(new { success = false, message = ValidationMessageRes.GeneralError });
            }
        }

        private void LogDataDelete(RecruitEmployeeCertificateModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.ForeignerUserCode;
            var connectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;
            var loggingConnectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;

            var thread = new System.Threading.Thread(t =>
            {
                var remark = "Removing Recruit Employee Certificate";
                var remarkAr = "حذف  شهادات المتقدم الى الوظيفة ";
                var entityLog = new List<LoggingModel>();

                entityLog.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = remark,
                    RemarksAr = remarkAr,
                    AuditType = AuditTypes.Delete
                });

                LogAsync(request, userCode, entityLog, connectionString, loggingConnectionString);
            });
            thread.IsBackground = true; thread.Start();
        }
    }
}
