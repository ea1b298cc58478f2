#region Imports
//$ROSLYN$
using BLL.Recruitment.Services;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Models.Base;
using Models.Base.Resources;
using Models.Recruitment;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Transactions;
using ERPWeb.Controllers;
using System.IO;
#endregion
namespace ERPWeb.Areas.Recruitment.Controllers
{
    /// <summary>
    /// Serves the signed-in job applicant's training records through a page and grid read, an edit
    /// form, and JSON save and delete actions. Every action first checks the Recruitment module
    /// licence and that the record's applicant code matches the one found for the current foreigner
    /// user, and returns the unauthorized view otherwise. Saving runs the service save, the
    /// certificate file move and the audit read inside one transaction scope. Both save and delete
    /// hand their audit entries to a background thread through LogAsync. Certificate files move
    /// from the user's temp archive folder into a per-record folder under the branch recruitment
    /// folder.
    /// </summary>
    [MyAuthorizeForeigner]
    public class RecruitEmployeeTrainingController : BaseForeignerController
    {

        #region Properties

        private readonly IRecruitEmployeeTrainingService _service;
        private readonly IRecruitEmployeeService _recruitEmployee;

        #endregion


        #region Constructors
        public RecruitEmployeeTrainingController(IRecruitEmployeeTrainingService service, IRecruitEmployeeService recruitEmployee)
        {
            _service = service;
            _recruitEmployee = recruitEmployee;
        }
        #endregion

        #region Methods
        public ActionResult Index(int employeeCode)
        {
            // A zero code is rejected outright because CurrentRecruitEmployeeCode also yields 0
            // for a user with no profile, so 0 would otherwise match that user.
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment] ||
                  employeeCode == 0 || employeeCode != CurrentRecruitEmployeeCode())
                return View("Security/UnAuthorizedForeigner");

            ViewBag.EmployeeCode = employeeCode;

            List<RecruitEmployeeTrainingModel> modelRecruitEmployeeTraining = new List<RecruitEmployeeTrainingModel>();

            var returnedValue = _service.GetAll(CurrentLanguage, employeeCode);

            // Cast throws if any element returned by GetAll is not a RecruitEmployeeTrainingModel.
            modelRecruitEmployeeTraining = returnedValue.Cast<RecruitEmployeeTrainingModel>().ToList();

            ViewBag.modelRecruitEmployeeTraining = modelRecruitEmployeeTraining;

            // Ajax requests get the partial view so the page can be loaded into an existing
            // layout.
            if (Request.IsAjaxRequest())
                return PartialView();
            return View();

        }
        public ActionResult RecruitEmployeeTraining_Read([DataSourceRequest] DataSourceRequest request, int employeeCode)
        {
            // The posted code is replaced, so the grid only ever reads the signed-in applicant's
            // rows whatever the client sends.
            employeeCode = CurrentRecruitEmployeeCode();
            var list = (IEnumerable<RecruitEmployeeTrainingModel>)_service.GetAll(CurrentLanguage, employeeCode);

            return Json(list.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>The signed-in applicant's own profile code (0 when he has none yet).</summary>
        private int CurrentRecruitEmployeeCode()
        {
            return _recruitEmployee.GetRecruitEmployeeByForeignerUser(CurrentUser.ForeignerUserCode)?.RecruitEmployeeCode ?? 0;
        }


        [ForeignerAudit]
        public ActionResult Save(int employeeCode, int? id)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
                return View("Security/UnAuthorizedForeigner");

            RecruitEmployeeTrainingModel model;
            if (id.HasValue)
            {
                model = _service.GetById(id.Value, CurrentLanguage);
            }
            else
            {
                model = new RecruitEmployeeTrainingModel();
                model.RecruitEmployeeCode = employeeCode;

            }
            // An unknown id gives a null model, so the left side becomes null, never equals an
            // int, and falls through to the unauthorized view.
            if (model?.RecruitEmployeeCode != CurrentRecruitEmployeeCode())
                return View("Security/UnAuthorizedForeigner");

            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);


        }

        [HttpPost]
        public ActionResult Save(RecruitEmployeeTrainingModel model)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
                return View("Security/UnAuthorizedForeigner");

            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });

            // Both the posted applicant code and the stored owner of an existing row are checked,
            // so an edit cannot move or overwrite another applicant's row by posting its code.
            if (model.RecruitEmployeeCode != CurrentRecruitEmployeeCode() || (model.RecruitEmployeeTrainingCode.HasValue &&
                _service.GetById(model.RecruitEmployeeTrainingCode.Value, CurrentLanguage)?.RecruitEmployeeCode != model.RecruitEmployeeCode))
                return View("Security/UnAuthorizedForeigner");

            bool isUpdate = model.RecruitEmployeeTrainingCode.HasValue;

            RecruitEmployeeTrainingModel oldModel = null;
            // The stored state is read before saving so the audit entry can compare old and new
            // values; it stays null on insert, which LogDataSave treats as an add.
            if (isUpdate && AppSettings.AuditingDataEnabled)
            {
                oldModel =
                    _service.GetById(model.RecruitEmployeeTrainingCode.Value, CurrentLanguage);
            }

            try
            {
                bool success = false;

                // If Complete is not reached, whether from a failed result or an exception,
                // disposing the scope rolls the database work back.
                using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Required))
                {
                    _service.Save(model);

                    if (_service.OperationResult > 0)
                    {
                        SaveCertificateFile(model);

                        success = true;
                        if (AppSettings.AuditingDataEnabled)
                        {
                            var newModel =
                                _service.GetById(model.RecruitEmployeeTrainingCode.GetValueOrDefault(), CurrentLanguage);
                            LogDataSave(newModel, oldModel);
                        }
                    }

                    if (success)
                        transaction.Complete();
                }

                var message = success ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;

                return Json(new { success, message });
            }
            catch (Exception ex)
            {
                // After logging, control falls through to the generic error response below.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Employee Training Error", true);
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        private void LogDataSave(RecruitEmployeeTrainingModel newEntity, RecruitEmployeeTrainingModel oldEntity)
        {
            // Request, user and branch connections are read here on the request thread so the
            // background thread works with values fixed at call time.
            HttpRequestBase currentRequest = HttpContext.Request;
            int userCode = CurrentUser.ForeignerUserCode;
            string connectionString = Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;
            string loggingConnectionString = Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;
            Thread t = new Thread(delegate (object obj)
            {
                LoggingModel loggingModel = new LoggingModel();
                loggingModel.OldEntity = oldEntity;
                loggingModel.NewEntity = newEntity;
                loggingModel.Remarks =
                    oldEntity == null ? "Inserting Recruit Employee Training" : "Updating Recruit Employee Training";
                loggingModel.RemarksAr =
                    oldEntity == null
                        ? "إضافة  بيانات التدريب  للمتقدم الى الوظيفة "
                        : "تعديل بيانات التدريب للمتقدم الى الوظيفة";
                loggingModel.AuditType = oldEntity == null ? AuditTypes.Add : AuditTypes.Update;

                List<LoggingModel> loggingModelsList = new List<LoggingModel> { loggingModel };
                LogAsync(currentRequest, userCode, loggingModelsList, connectionString, loggingConnectionString);

            });
            // A background thread does not keep the process alive, so a pending audit write can be
            // dropped at shutdown.
            t.IsBackground = true;
            t.Start();
        }

        private void SaveCertificateFile(RecruitEmployeeTrainingModel model)
        {
            // The record folder name is the code padded to seven digits, e.g. code 42 gives folder
            // "0000042".
            string filePath = Path.Combine(Server.MapPath(CurrentBranchModel.RecruitmentFolder + "Training"), model.RecruitEmployeeTrainingCode.GetValueOrDefault().ToString("0000000"));

            if (!String.IsNullOrEmpty(model.CertificateFilePath))
            {
                string tempFolder = Server.MapPath(CurrentBranchModel.TempArchiveFolder + CurrentUserFolderName);
                string sourcePathFile = Path.Combine(tempFolder, model.CertificateFilePath);
                string DestPathFile = Path.Combine(filePath, model.CertificateFilePath);

                // Both combined paths must resolve inside their folders, so a file name holding
                // ".." or a rooted path is not moved; a missing temp file is skipped too.
                if (IsInsideFolder(sourcePathFile, tempFolder) &&
                    IsInsideFolder(DestPathFile, filePath) &&
                    System.IO.File.Exists(sourcePathFile))
                {
                    if (!System.IO.Directory.Exists(filePath))
                    {
                        System.IO.Directory.CreateDirectory(filePath);
                    }
                    // File.Move throws when the destination exists, so an earlier upload with the
                    // same name is removed first.
                    if (System.IO.File.Exists(DestPathFile))
                    {
                        System.IO.File.Delete(DestPathFile);
                    }
                    System.IO.File.Move(sourcePathFile, DestPathFile);
                }
            }
            // Every file whose name differs from CertificateFilePath is deleted; when that path is
            // null or empty, no name matches and the folder is emptied.
            if (System.IO.Directory.Exists(filePath))
            {
                var oldFiles = new System.IO.DirectoryInfo(filePath).GetFiles();
                foreach (System.IO.FileInfo file in oldFiles.Where(file => model.CertificateFilePath != file.Name))
                {
                    file.Delete();
                }
            }
        }

        private static bool IsInsideFolder(string path, string folder)
        {
            // The trailing separator stops a sibling prefix matching, e.g. "C:\temp2\a.pdf" does
            // not start with "C:\temp\".
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // The comparison ignores case, as Windows paths do.
            return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }
        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!AppSettings.ModulesLicenses[SystemModules.Recruitment])
                return View("Security/UnAuthorizedForeigner");

            // A missing row yields null here, which fails the ownership check the same way as a
            // row of another applicant.
            if (_service.GetById(id, CurrentLanguage)?.RecruitEmployeeCode != CurrentRecruitEmployeeCode())
                return View("Security/UnAuthorizedForeigner");

            RecruitEmployeeTrainingModel oldEntity = null;

            // The row is read again only for auditing; it stays null when auditing is off, and
            // LogDataDelete is then never called.
            if (AppSettings.AuditingDataEnabled)
            {
                oldEntity =
                    _service.GetById(id, CurrentLanguage);
            }

            try
            {
                _service.Remove(id);

                bool success;
                string message;

                if (_service.OperationResult > 0)
                {
                    success = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    success = false;
                    message = ValidationMessageRes.DeleteFailed;
                }

                // Audit entries are written only for a delete the service reports as done.
                if (success && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }
                return Json(new { success, message });
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Employee Training Error", true);
            }

            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }
        private void LogDataDelete(RecruitEmployeeTrainingModel oldEntity)
        {
            HttpRequestBase currentRequest = HttpContext.Request;
            int userCode = CurrentUser.ForeignerUserCode;
            string connectionString = Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;
            string loggingConnectionString = Helper.CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;
            Thread t = new Thread(delegate (object obj)
            {
                var remarks = "Removing Recruit Employee Training";
                var remarksAr = "حذف بيانات التدريب للمتقدم الى الوظيفة ";
                var loggingModelsList = new List<LoggingModel>();
                loggingModelsList.Add(new LoggingModel
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = AuditTypes.Delete
                });
                LogAsync(currentRequest, userCode, loggingModelsList, connectionString, loggingConnectionString);
            });
            // As with saves, the delete audit runs on a background thread so the response does not
            // wait for it.
            t.IsBackground = true;
            t.Start();
        }
        #endregion
    }
}
