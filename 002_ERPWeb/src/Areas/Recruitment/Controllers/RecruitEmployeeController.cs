/*
 * Serves the personal-data step of a recruitment form for applicants signed in as foreigner users.
 * Pages show the applicant's recruit record merged with their user account, and a save action
 * writes both back. Index, PersonalData and SavePersonalData first check the ForeignerZone module
 * license and return an unauthorized view when it is off. Saving checks the submitted photo, then
 * updates the account and the recruit record inside one transaction scope. It then moves the
 * uploaded CV from the user's temp folder into a per-record folder, empties the temp folder and,
 * when auditing is on, logs before and after snapshots on a background thread.
 */
using BLL.Recruitment;
using BLL.Recruitment.Services;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Models.Common;
using Models.Recruitment;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Transactions;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    using Models = global::Models;
    /// <summary>
    /// Actions look up the applicant's record and set its owner from CurrentUser.ForeignerUserCode;
    /// the lookup actions at the end do not check the module license.
    /// </summary>
    [MyAuthorizeForeigner]
    public class RecruitEmployeeController : BaseForeignerController
    {
        /// <summary>
        /// SavePersonalData reads OperationResult after SaveAndGetId to decide whether the save
        /// succeeded.
        /// </summary>
        private readonly IRecruitEmployeeService _recruitEmployee;
        /// <summary>
        /// Used only by GetVisaStatus.
        /// </summary>
        private readonly IRecruitmentServiceWithQuickSearch<VisaStatusModel> _visaStatusService;
        public RecruitEmployeeController(IRecruitEmployeeService recruitService, IRecruitmentServiceWithQuickSearch<VisaStatusModel> visaStatusService)
        {
            _recruitEmployee = recruitService;
            _visaStatusService = visaStatusService;
        }
        [ForeignerAudit]
        public ActionResult Index(int step = 0)
        {

            // The same license gate opens each page and save action.
            if (AppSettings.ModulesLicenses[Models.Base.SystemModules.ForeignerZone] == false)
            {
                return View("Security/UnAuthorizedForeigner");
            }


            // When the user has no record yet, an empty model renders a blank application; step
            // goes to the view through ViewBag.
            RecruitEmployeeModel model = _recruitEmployee.GetRecruitEmployeeByForeignerUser(CurrentUser.ForeignerUserCode) ?? new RecruitEmployeeModel();
            ViewBag.StepNumber = step;
            return View(model);
        }

        public ActionResult PersonalData(int? displayTabCount)
        {

            if (AppSettings.ModulesLicenses[Models.Base.SystemModules.ForeignerZone] == false)
            {
                return View("Security/UnAuthorizedForeigner");
            }


            BLL.Common.ForeignerUserRepository repository = new BLL.Common.ForeignerUserRepository(ConnectionString, CurrentLanguage);
            ForeignerUserModel foreignerUserModel = repository.GetForeignerById(CurrentUser.ForeignerUserCode);
            RecruitEmployeeModel model = _recruitEmployee.GetRecruitEmployeeByForeignerUser(CurrentUser.ForeignerUserCode) ?? new RecruitEmployeeModel();
            model.ForeignerUserCode = CurrentUser.ForeignerUserCode;
            // Name, Arabic name, email and phone always come from the user account and overwrite
            // whatever the recruit record holds.
            model.Arabic_Name = foreignerUserModel.Arabic_Name;
            model.Name = foreignerUserModel.Name;
            model.Email = foreignerUserModel.Email;
            model.PhoneNumber = foreignerUserModel.PhoneNumber;
            // A stored path is read and turned into a data URI by GetUserImage; with no photo a
            // placeholder image URL is used.
            model.PersonalPhoto = !string.IsNullOrEmpty(foreignerUserModel.PersonalPhoto) ? GetUserImage(foreignerUserModel.PersonalPhoto) : Url.Content("~/Content/anymnousImage.png");
            BLL.Common.CityRepository cityRepository = new BLL.Common.CityRepository(ConnectionString, CurrentLanguage);
            // Cities are limited to the record's country; a null result becomes an empty list so
            // the view can enumerate it.
            ViewBag.Cities = cityRepository.GetCitiesByCountry(model.CountryCode) ?? new List<CityModel>();
            ViewBag.CurrentUserFolderName = CurrentUserFolderName;
            ViewBag.TempArchiveFolder = CurrentBranchModel.TempArchiveFolder;
            // A null displayTabCount compares as false, so only a positive count sets
            // IsSaveAndNext.
            ViewBag.IsSaveAndNext = displayTabCount > 0;
            // Ajax tab loads get the partial view; direct navigation gets the full page.
            return Request.IsAjaxRequest() ? PartialView(model) : View(model);
        }

        [HttpPost]
        public ActionResult SavePersonalData(RecruitEmployeeModel recruitEmployeeModel)
        {

            if (AppSettings.ModulesLicenses[Models.Base.SystemModules.ForeignerZone] == false)
            {
                return View("Security/UnAuthorizedForeigner");
            }


            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });

            // A positive code marks an existing record; its old snapshot is read before saving so
            // the audit log can compare it with the saved state.
            bool isUpdate = recruitEmployeeModel.RecruitEmployeeCode > 0;
            RecruitEmployeeModel oldModel = null;
            if (isUpdate && AppSettings.AuditingDataEnabled)
            {
                oldModel = _recruitEmployee.GetById(recruitEmployeeModel.RecruitEmployeeCode, CurrentLanguage);
            }
            try
            {
                BLL.Common.ForeignerUserRepository repository = new BLL.Common.ForeignerUserRepository(ConnectionString, CurrentLanguage);

                ForeignerUserModel foreignerUserModel = repository.GetForeignerById(CurrentUser.ForeignerUserCode);

                foreignerUserModel.ForeignerUserCode = CurrentUser.ForeignerUserCode;
                foreignerUserModel.PersonalPhoto = recruitEmployeeModel.PersonalPhoto;
                foreignerUserModel.Email = recruitEmployeeModel.Email;
                foreignerUserModel.PhoneNumber = recruitEmployeeModel.PhoneNumber;
                foreignerUserModel.Name = recruitEmployeeModel.Name;
                foreignerUserModel.Arabic_Name = recruitEmployeeModel.Arabic_Name;
                // The photo must be an inline data URI or a path that resolves inside this user's
                // temp folder; anything else is rejected before any write. An accepted path is
                // read and stored as a data URI.
                if (!string.IsNullOrEmpty(foreignerUserModel.PersonalPhoto))
                {
                    if (!foreignerUserModel.PersonalPhoto.Contains("data:image/gif;base64,") && !IsInUserTempFolder(foreignerUserModel.PersonalPhoto))
                    {
                        return Json(new { success = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
                    }
                    foreignerUserModel.PersonalPhoto = GetUserImage(foreignerUserModel.PersonalPhoto);
                }

                recruitEmployeeModel.ForeignerUserCode = CurrentUser.ForeignerUserCode;
                bool success = false;
                int recruitEmployeeCode;
                // The account update and the record save share one scope; if Complete is not
                // reached, disposing the scope rolls back the enlisted work.
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required))
                {
                    repository.UpdateForeignerUser(foreignerUserModel);
                    recruitEmployeeModel.ForeignerUserCode = CurrentUser.ForeignerUserCode;
                    recruitEmployeeCode = _recruitEmployee.SaveAndGetId(recruitEmployeeModel);
                    // When OperationResult is not positive, success stays false, the scope is not
                    // completed and SaveFailed is returned together with the id SaveAndGetId gave.
                    if (_recruitEmployee.OperationResult > 0)
                    {
                        // The new code must be set before SaveCvFile, because it names the
                        // per-record folder.
                        recruitEmployeeModel.RecruitEmployeeCode = recruitEmployeeCode;
                        SaveCvFile(recruitEmployeeModel);
                        ClearTempImage();
                        success = true;
                        if (AppSettings.AuditingDataEnabled)
                        {
                            // The record is read back after saving so the log holds the stored
                            // state rather than the posted form.
                            RecruitEmployeeModel newModel = _recruitEmployee.GetById(recruitEmployeeCode, CurrentLanguage);
                            LogDataSave(newModel, oldModel);
                        }

                    }

                    if (success)
                    {
                        transactionScope.Complete();
                    }
                }

                var resultMessage = success ? Models.Base.Resources.ValidationMessageRes.SaveSuccess : Models.Base.Resources.ValidationMessageRes.SaveFailed;
                return Json(new { success = success, message = resultMessage, recruitCode = recruitEmployeeCode });
            }
            catch (Exception ex)
            {

                // Logged only; control falls through to the general error response.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, " Personal Data", true);

            }

            return Json(new { success = false, message = Models.Base.Resources.ValidationMessageRes.GeneralError });
        }

        private void LogDataSave(RecruitEmployeeModel newEntity, RecruitEmployeeModel oldEntity)
        {
            // Request, user code and branch connections are read on the request thread and
            // captured by the lambda, so the background thread does not read them itself.
            HttpRequestBase httpRequest = HttpContext.Request;

            var userCode = CurrentUser.ForeignerUserCode;
            var connectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchAppConnection;
            var loggingConnectionString = CommonHelper.CurrentForeignerSelectedBranch.BranchLogConnection;
            Thread thread = new Thread((object t) =>
            {
                var logginModel = new Models.Base.LoggingModel();
                logginModel.OldEntity = oldEntity;
                logginModel.NewEntity = newEntity;
                // A null old snapshot means the record was inserted; otherwise the log entry is an
                // update.
                logginModel.Remarks = oldEntity == null ? "Inserting Recruit Employee " : "Updating Recruit Employee";
                logginModel.RemarksAr = oldEntity == null ? "إضافة بيانات المتقدم الى الوظيفة " : "تعديل  بيانات المتقدم الى الوظيفة";
                logginModel.AuditType = oldEntity == null ? Models.Base.AuditTypes.Insert : Models.Base.AuditTypes.Update;


                var currentLoggingList = new List<Models.Base.LoggingModel>() { logginModel };
                LogAsync(httpRequest, userCode, currentLoggingList, connectionString, loggingConnectionString);
            });
            // A background thread does not keep the process alive, and the request returns without
            // waiting for logging.
            thread.IsBackground = true;
            thread.Start();
        }

        private void SaveCvFile(RecruitEmployeeModel model)
        {

            // The folder name is the record code padded to seven digits, so code 42 gives
            // "0000042".
            string fileFullPath = Path.Combine(Server.MapPath(CurrentBranchModel.RecruitmentFolder + "/PersonalData"), model.RecruitEmployeeCode.ToString("0000000"));
            // Only a bare file name is moved; a value containing directory parts skips the move
            // but still goes through the cleanup below.
            if (!string.IsNullOrEmpty(model.CVFilePath) && Path.GetFileName(model.CVFilePath) == model.CVFilePath)
            {
                string tempFilePath = Path.Combine(Server.MapPath(CurrentBranchModel.TempArchiveFolder + CurrentUserFolderName), model.CVFilePath);
                string existingFileFullPath = Path.Combine(fileFullPath, model.CVFilePath);
                if (System.IO.File.Exists(tempFilePath))
                {
                    if (!Directory.Exists(fileFullPath))
                    {
                        Directory.CreateDirectory(fileFullPath);
                    }
                    // A file with the same name in the record folder is replaced by the new
                    // upload.
                    if (System.IO.File.Exists(existingFileFullPath))
                    {
                        System.IO.File.Delete(existingFileFullPath);
                    }
                    System.IO.File.Move(tempFilePath, existingFileFullPath);
                }
            }
            // Every file not named exactly CVFilePath is deleted; when CVFilePath is null or empty
            // this removes all files in the folder.
            if (Directory.Exists(fileFullPath))
            {
                var dirInfo = new DirectoryInfo(fileFullPath);
                FileInfo[] files = dirInfo.GetFiles();
                var oldFiles = files.Where(file => model.CVFilePath != file.Name);
                foreach (FileInfo file in oldFiles)
                {
                    file.Delete();
                }
            }

        }

        /// <summary>
        /// Called after a successful save; removes the files directly in the user's temp folder,
        /// while subfolders and their contents stay.
        /// </summary>
        private void ClearTempImage()
        {
            // Delete All Temp image 
            string archiveFolder = Server.MapPath(CurrentBranchModel.TempArchiveFolder + CurrentUserFolderName);
            if (Directory.Exists(archiveFolder))
            {
                DirectoryInfo dir = new DirectoryInfo(archiveFolder);
                foreach (FileInfo file in dir.GetFiles())
                {
                    file.Delete();
                }

            }

        }

        private bool IsInUserTempFolder(string virtualPath)
        {
            string baseFolder = Path.GetFullPath(Server.MapPath(CurrentBranchModel.TempArchiveFolder + CurrentUserFolderName)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Server.MapPath(virtualPath));
            return fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
        }

        private string GetUserImage(string userImage)
        {
            // Any string containing the data URI prefix anywhere is returned unchanged.
            if (userImage.Contains("data:image/gif;base64,"))
            {
                return userImage;
            }
            else
            {
                // userImage contains a path, return the file content is base 64 string
                byte[] buffer = System.IO.File.ReadAllBytes(Server.MapPath(userImage));
                // The result is always labelled as gif, whatever the file's actual format.
                return "data:image/gif;base64," + System.Convert.ToBase64String(buffer);
            }
        }

        /// <summary>
        /// Lookup lists are output-cached for 60 seconds; AllowGet is needed for MVC to return JSON
        /// to GET requests.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetMaritalStatus()
        {
            BLL.Common.LookupRepository repository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            var result = repository.GetMaritalStatus();
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetMilitary()
        {
            BLL.Common.LookupRepository repository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            var result = repository.GetMilitary();
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetNationality()
        {

            BLL.Common.LookupRepository repository = new BLL.Common.LookupRepository(ConnectionString, CurrentLanguage);
            var result = repository.GetNationality();
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [OutputCache(Duration = 60)]
        public JsonResult GetVisaStatus()
        {
            var result = _visaStatusService.GetAll(CurrentLanguage);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        [OutputCache(Duration = 60)]
        public JsonResult GetCountries()
        {
            BLL.Common.CountryRepository repository = new BLL.Common.CountryRepository(ConnectionString, CurrentLanguage);
            var countries = repository.GetCountries();
            return Json(countries, JsonRequestBehavior.AllowGet);
        }
        [OutputCache(Duration = 60)]
        public JsonResult GetCities()
        {
            BLL.Common.CityRepository repository = new BLL.Common.CityRepository(ConnectionString, CurrentLanguage);
            var cities = repository.GetCities();
            return Json(cities, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// This lookup is not output-cached; a null countryId is passed straight to the repository.
        /// </summary>
        public JsonResult GetCitiesByCountry(int? countryId)
        {
            BLL.Common.CityRepository repository = new BLL.Common.CityRepository(ConnectionString, CurrentLanguage);
            var cities = repository.GetCitiesByCountry(countryId);
            return Json(cities, JsonRequestBehavior.AllowGet);
        }
    }
}
