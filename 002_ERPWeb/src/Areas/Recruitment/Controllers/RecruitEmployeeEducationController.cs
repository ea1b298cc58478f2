/*
 * Manages the signed-in applicant's education records: a listing page, a Kendo grid read, a
 * create/edit form with its post, and deletion. Every action except the grid read checks the
 * Recruitment module license. The actions compare record ownership with the applicant's own
 * profile code from CurrentRecruitEmployeeCode. The grid read simply substitutes that code for
 * whatever the client sends. A save runs inside a TransactionScope: the service save first, then
 * moving an uploaded certificate from the user's temp folder into a per-record folder, then
 * optional audit logging. The scope completes only when the service reports OperationResult > 0.
 * Audit entries for saves and deletes are written on background threads.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using BLL.Base;
using BLL.Common;
using BLL.Recruitment.Services;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Recruitment;
using Models.Recruitment.Resources;
using System.Transactions;
using System.IO;
using Models.Personal;
using Models.Archive;
using System.Threading;
using Models.Base.Resources;
using Models.Common;
using Models.Base;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    [MyAuthorizeForeigner]
    public class RecruitEmployeeEducationController : BaseForeignerController
    {
        private readonly IRecruitEmployeeEducationService _service;
        private readonly IRecruitEmployeeService _recruitEmployee;
        public RecruitEmployeeEducationController(IRecruitEmployeeEducationService service, IRecruitEmployeeService recruitEmployee)
        {
            _service = service;
            _recruitEmployee = recruitEmployee;
        }

        /// <summary>The signed-in applicant's own profile code (0 when he has none yet).</summary>
        private int CurrentRecruitEmployeeCode()
        {
            // Null propagation makes a user with no applicant profile yield 0 instead of throwing.
            return _recruitEmployee.GetRecruitEmployeeByForeignerUser(CurrentUser.ForeignerUserCode)?.RecruitEmployeeCode ?? 0;
        }



        //
        // GET: /Recruitment/RecruitEmployeeEducation/
        [ForeignerAudit]

        public ActionResult Index(int employeeCode)
        {
            // A zero code is rejected explicitly, because a user without a profile also gets 0 and
            // would otherwise pass the equality check.
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment] || employeeCode==0 || employeeCode != CurrentRecruitEmployeeCode())
                return View("Security/UnAuthorizedForeigner");

            ViewBag.EmployeeCode = employeeCode;

            var list = new List<RecruitEmployeeEducationModel>();
            var result = _service.GetAll(CurrentLanguage, employeeCode);
            // Cast throws InvalidCastException if any element the service returns is not a
            // RecruitEmployeeEducationModel.
            list = result.Cast<RecruitEmployeeEducationModel>().ToList();
            ViewBag.modelRecruitEmployeeEducation = list;

            // Ajax requests get the partial view without the layout so it can be loaded into an
            // existing page.
            if (Request.IsAjaxRequest())
                return PartialView();
            
            return View();
        }

        public ActionResult RecruitEmployeeEducation_Read([DataSourceRequest] DataSourceRequest request, int employeeCode)
        {
            // The posted employeeCode is overwritten with the caller's own profile code, so the
            // grid only ever lists the applicant's own records.
            employeeCode = CurrentRecruitEmployeeCode();
            var result = _service.GetAll(CurrentLanguage, employeeCode);

            // ToDataSourceResult applies the grid's paging, sorting and filtering from the request
            // to the full list before it is serialized.
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        //*****************************************************
        // GET: Recruitment/RecruitEmployeeEducation/Save
        public ActionResult Save(int employeeCode, int? id)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
                return View("Security/UnAuthorizedForeigner");

            RecruitEmployeeEducationModel model;
            // With an id the stored record is edited; without one a blank record is prepared for
            // the requested profile.
            if (id != null)
                model = _service.GetById((int)id, CurrentLanguage);
            else
            {
                model = new RecruitEmployeeEducationModel();
                model.RecruitEmployeeCode = employeeCode;

            }
            // A missing record gives null, which never equals an int, so an unknown id is also
            // rejected here.
            if (model?.RecruitEmployeeCode != CurrentRecruitEmployeeCode())
                return View("Security/UnAuthorizedForeigner");

            // The country, education status and grade lists fill the form's dropdowns.
            var assignsRepository = new CountryRepository(ConnectionString, CurrentLanguage);
            ViewBag.Countries = assignsRepository.GetCountries();

            var lkupsRepository = new LookupRepository(ConnectionString, CurrentLanguage);
            ViewBag.EducationStatuses = lkupsRepository.GetEducationStatus();
            ViewBag.Grades = lkupsRepository.GetGrades();

            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }


        [HttpPost]
        public ActionResult Save(RecruitEmployeeEducationModel model)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
                return View("Security/UnAuthorizedForeigner");

            if (!ModelState.IsValid)
                return Json(new { success = false, ErrorMessage = GetModelError() });

            // A finished education (TillNow false) needs a graduation date: TillNow false with
            // GraduationDate null returns the GraduationDateRequired message.
            if (!model.TillNow && !model.GraduationDate.HasValue)
                return Json(new { success = false, ErrorMessage = RecruitEmployeeRes.GraduationDateRequired });

            // The posted profile code must be the caller's. For an update, the stored record must
            // also belong to that profile, so posting another applicant's record code is refused.
            if (model.RecruitEmployeeCode != CurrentRecruitEmployeeCode() || (model.RecruitEmployeeEducationCode.HasValue &&
                _service.GetById(model.RecruitEmployeeEducationCode.Value, CurrentLanguage)?.RecruitEmployeeCode != model.RecruitEmployeeCode))
                return View("Security/UnAuthorizedForeigner");

            //Check Logging
            bool recordIsForUpdating = model.RecruitEmployeeEducationCode.HasValue;
            // The old snapshot is read before saving, and only for audited updates. On insert it
            // stays null, which LogDataSave uses to choose the "Inserting" remarks and audit type.
            RecruitEmployeeEducationModel oldEntity = null;
            if (recordIsForUpdating && AppSettings.AuditingDataEnabled)
            {
                oldEntity = _service.GetById(model.RecruitEmployeeEducationCode.GetValueOrDefault(), CurrentLanguage);
            }


            try
            {

                bool isSavedSuccessfully = false;

                // Disposing the scope without Complete rolls back the database work enlisted in
                // it.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required))
                {
                    _service.Save(model);
                    // The service reports success through OperationResult; any value of 0 or less
                    // skips the file move and the audit entry.
                    if (_service.OperationResult > 0)
                    {
                        // The certificate folder is named from RecruitEmployeeEducationCode, so
                        // the move runs after the save.
                        SaveCertificateFile(model);
                        isSavedSuccessfully = true;

                        if (AppSettings.AuditingDataEnabled)
                        {
                            var newEntity = _service.GetById(model.RecruitEmployeeEducationCode.GetValueOrDefault(), CurrentLanguage);
                            LogDataSave(newEntity, oldEntity);
                        }
                    }

                    // Complete is reached only after a successful save, so a failed save leaves
                    // the scope to roll back on dispose.
                    if (isSavedSuccessfully)
                        scope.Complete();
                }
                return Json(new
                {
                    success = isSavedSuccessfully,
                    ErrorMessage = isSavedSuccessfully ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed
                });



            }
            catch (Exception ex)
            {
                // Any exception, from the service, the file operations or the scope, is logged and
                // then falls through to the GeneralError reply.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database,
                    "Save Employee Education Error",true);
            }
            return Json(new { success = false, ErrorMessage = ValidationMessageRes.GeneralError });
        }

        private void LogDataSave(RecruitEmployeeEducationModel newEntity, RecruitEmployeeEducationModel oldEntity)
        {
            // The request, user code and branch connection strings are read here on the request
            // thread and captured by the delegate, so the background thread does not depend on the
            // request context.
            HttpRequestBase request = HttpContext.Request;
            int userCode = CurrentUser.ForeignerUserCode;
            string connectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;
            string loggingConnectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;

            var t = new Thread(delegate (object obj)
            {
                // A null oldEntity marks an insert and selects the insert remarks and audit type;
                // otherwise the edit variants are used.
                var loggingModel = new LoggingModel()
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? "Inserting Recruit Employee Education" : "Updating Recruit Employee Education"
                    ,
                    RemarksAr = oldEntity == null ? "إضافة  الموهلات الدراسية للمتقدم الى الوظيفة " : "تعديل  الموهلات الدراسية  للمتقدم الى الوظيفة ",
                    AuditType = oldEntity == null ? AuditTypes.EmployeeEducationAdded : AuditTypes.EmployeeEducationEdited
                };

                LogAsync(request, userCode,
                    new List<LoggingModel> { loggingModel }, connectionString, loggingConnectionString);
            });

            // A background thread does not keep the process alive; the controller does not wait
            // for the log write.
            t.IsBackground = true;
            t.Start();
        }
        private void SaveCertificateFile(RecruitEmployeeEducationModel model)
        {
            // Each record gets its own folder under RecruitmentFolder plus "Education", named by
            // its code padded to seven digits; for example, code 42 becomes "0000042".
            var destinationFolder = Path.Combine(Server.MapPath(CurrentBranchModel.RecruitmentFolder + "Education"), model.RecruitEmployeeEducationCode.GetValueOrDefault().ToString("0000000"));

            // save current file
            if (!string.IsNullOrEmpty(model.CertificateFilePath))
            {
                // CertificateFilePath holds a file name relative to the user's temp upload folder,
                // and the same name is reused at the destination.
                var tempFolder = Server.MapPath(CurrentBranchModel.TempArchiveFolder + CurrentUserFolderName);
                var sourceFolder = Path.Combine(tempFolder, model.CertificateFilePath);
                var file = Path.Combine(destinationFolder, model.CertificateFilePath);
                // Both combined paths must stay inside their folders, so a name like "..\x.pdf" is
                // refused. The upload must also exist; when an edit keeps the existing
                // certificate, the name is not in the temp folder and nothing is moved.
                if (IsInsideFolder(tempFolder, sourceFolder) && IsInsideFolder(destinationFolder, file) &&
                    System.IO.File.Exists(sourceFolder))
                {
                    if (!Directory.Exists(destinationFolder))
                    {
                        Directory.CreateDirectory(destinationFolder);
                    }
                    // File.Move throws if the target exists, so a same-named certificate is
                    // deleted first.
                    if (System.IO.File.Exists(file))
                        System.IO.File.Delete(file);

                    System.IO.File.Move(sourceFolder, file);
                }
            }

            // Every file whose name differs from CertificateFilePath is removed, case-sensitively,
            // leaving only the current certificate; an empty CertificateFilePath removes them all.
            if (Directory.Exists(destinationFolder))
            {
                var files = new DirectoryInfo(destinationFolder).GetFiles();
                foreach (var file in from file in files where model.CertificateFilePath != file.Name select file)
                {
                    file.Delete();
                }
            }
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        //*****************************************************
        // Post: /Recruitment/RecruitEmployeeEducation/Delete

        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
                return View("Security/UnAuthorizedForeigner");

            // A missing record yields null and is rejected like a record owned by someone else.
            if (_service.GetById(id, CurrentLanguage)?.RecruitEmployeeCode != CurrentRecruitEmployeeCode())
                return View("Security/UnAuthorizedForeigner");

            RecruitEmployeeEducationModel oldEntity = null;
            // The record is read again for the audit snapshot before Remove deletes it.
            if (AppSettings.AuditingDataEnabled)
            {
                oldEntity = _service.GetById(id, CurrentLanguage);
            }

            try
            {
                _service.Remove(id);

                bool isDeleted;
                string message;
                // OperationResult above 0 means a row was removed; otherwise the DeleteFailed
                // message is returned.
                if (_service.OperationResult > 0)
                {
                    isDeleted = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    isDeleted = false;
                    message = ValidationMessageRes.DeleteFailed;
                }

                // Only an actual deletion is audited.
                if (isDeleted && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }

                return Json(new
                {
                    success = isDeleted,
                    ErrorMessage = message
                });
            }
            catch (Exception ex)
            {
                // Exceptions are logged and answered with the generic error reply.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Database,
                    "Delete Employee Education Error",true);
            }
            return Json(new { success = false, ErrorMessage = ValidationMessageRes.GeneralError });
        }

        private void LogDataDelete(RecruitEmployeeEducationModel oldEntity)
        {
            // As in LogDataSave, request data and connection strings are captured on the request
            // thread before the worker starts.
            HttpRequestBase request = HttpContext.Request;
            int userCode = CurrentUser.ForeignerUserCode;
            string connectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;
            string loggingConnectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;
            var t = new Thread(delegate (object obj)
            {
                var remarks = "Removing Recruit Employee Education";
                var remarksAr = "حذف الموهلات الدراسية للمتقدم الى الوظيفة ";

                var loggingModels = new List<LoggingModel>();
                LoggingModel entry;

                // A delete entry carries only the old entity; NewEntity stays unset.
                entry = new LoggingModel
                {
                    OldEntity =oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.EmployeeEducationDeleted
                };
                loggingModels.Add(entry);

                LogAsync(request, userCode, loggingModels, connectionString, loggingConnectionString);
            });

            // The log write runs on a background thread that the action does not wait for.
            t.IsBackground = true;
            t.Start();
        }
    }
}
