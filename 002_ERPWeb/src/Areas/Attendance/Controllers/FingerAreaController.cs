/*
 * Manages fingerprint areas for the attendance screens: named sets of longitude/latitude points
 * with a serial number, area code, cost centre and linked projects. Single areas are listed,
 * added, edited and deleted through FingerAreaRepository, and when auditing is on a log entry is
 * written on a background thread after each successful save or delete. A second flow assigns
 * employees to areas. Between requests it keeps two lists of employee codes in TempData: the
 * employees staged for saving, and the employees last shown in the search grid. The read, stage
 * and unstage actions all peek at these lists and rewrite them. Areas can also be created in bulk
 * from an Excel template, which is downloaded, filled in, placed in the user's temp folder,
 * checked row by row and saved as one list.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using BLL.Base;
using BLL.WorkFlow;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using Models.Base.Resources;
using System.IO;
using OfficeOpenXml;
using Models.ERP.Resources;
using BLL.Personal;

#endregion

namespace ERPWeb.Areas.Attendance.Controllers
{
    /// <summary>
    /// Every action builds its own repository from the base controller's ConnectionString and
    /// CurrentLanguage, so no repository or loaded data lives beyond a single request; state that
    /// must survive between the employee-assignment calls is kept only in TempData.
    /// </summary>
    public class FingerAreaController : BaseController
    {
        //
        // GET: /FingerArea/

        #region FingerArea

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Returns the areas that match searchModel as a Kendo grid result. Paging, sorting and
        /// filtering from request are applied by ToDataSourceResult to whatever GetAll returns, and
        /// GET is allowed so the grid can call it directly.
        /// </summary>
        public ActionResult FingerArea_Read([DataSourceRequest] DataSourceRequest request, FingerAreaProjectsSerchModel searchModel)
        {
            var _FingerArea = new FingerAreaRepository(ConnectionString, CurrentLanguage);

            return Json(_FingerArea.GetAll(searchModel).ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Save(int? id)
        {
            var AllEmployees = new List<EmployeeModel>();
            AttendancePrivileges EditFingerAreaSpace = id == null ? AttendancePrivileges.AddFingerprintSpace : AttendancePrivileges.EditFingerprintSpace;
            FingerAreaModel FingerArea;
            FingerAreaRepository _FingerAreaRepository = new FingerAreaRepository(ConnectionString, CurrentLanguage);
            EmployeeRepository _EmployeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            // A null id opens an empty form for a new area; any other value loads the stored area
            // for editing.
            if (id != null)
            {
                FingerArea = _FingerAreaRepository.GetById(id.GetValueOrDefault());
                // The CanAddEmployeesForFingerArea setting is stored as text and converted here,
                // so a value that is not a boolean string throws. When it is true, the employees
                // already in the area are attached to the model so the edit form can show them.
                var CanAddEmployeesForFingerArea = Convert.ToBoolean(CommonHelper.GetConfigParameter("CanAddEmployeesForFingerArea").ConfigValue);
                if (CanAddEmployeesForFingerArea)
                {
                    var AreaEmployees = _FingerAreaRepository.GetEmployeesIdZInAreaByFingerAreaId(id.GetValueOrDefault());
                    FingerArea.ListAreaEmployees = AreaEmployees;
                }
            }
            else
            {
                FingerArea = new FingerAreaModel();
            }

            // Ajax callers get only the partial markup, while a normal navigation gets the full
            // page.
            if (Request.IsAjaxRequest())
                return PartialView(FingerArea);
            return View(FingerArea);
        }

        /// <summary>
        /// Handles both add and edit in one action: a null FingerAreaCode means a new area, and any
        /// other value edits the existing one.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public ActionResult Save(FingerAreaModel FingerArea)
        {
            //utc
            var currentDateTime = GetClientDateTime(DateTime.UtcNow);

            // A model that fails binding validation returns the collected errors without touching
            // the database.
            if (!ModelState.IsValid)
                return Json(new { success = false, message = GetModelError() });

            // The stored copy is read before the edit is applied, so the audit entry can hold both
            // the old and the new state. It stays null for a new area, and LogDataSave relies on
            // that null to choose the Add audit type.
            FingerAreaModel oldEntity = null;
            if (FingerArea.FingerAreaCode != null && AppSettings.AuditingDataEnabled)
            {
                FingerAreaRepository _FingerAreaRepository = new FingerAreaRepository(ConnectionString,CurrentLanguage);
                oldEntity = _FingerAreaRepository.GetById(FingerArea.FingerAreaCode.GetValueOrDefault());
            }

            try
            {
                bool success;
                string returnedMessage;
                // OperationResult is read inside this block, before the repository is disposed at
                // its end.
                using (FingerAreaRepository _FingerAreaRepository = new FingerAreaRepository(ConnectionString, CurrentLanguage))
                {
                    if (FingerArea.FingerAreaCode != null)
                    {
                        FingerArea.ModifiedBy = CurrentUser.UserCode;
                        FingerArea.ModificationDate = currentDateTime;
                        _FingerAreaRepository.Edit(FingerArea);
                    }
                    else
                    {
                        FingerArea.CreatedBy = CurrentUser.UserCode;
                        FingerArea.CreationDate = currentDateTime;
                        FingerArea.IsVisible = true;
                        // Add returns the new key, which is written back onto the model so the
                        // audit step can reload the saved row by it.
                        FingerArea.FingerAreaCode = _FingerAreaRepository.Add(FingerArea);
                    }
                    // OperationResult holds the repository's status for the last call. Zero or
                    // more means success, -1 means the points were refused with the
                    // fewer-than-three-points message, and any other negative value is a generic
                    // save failure.
                    if (_FingerAreaRepository.OperationResult >= 0)
                    {
                        success = true;
                        returnedMessage = ValidationMessageRes.SaveSuccess;
                    }
                    else if (_FingerAreaRepository.OperationResult == -1)
                    {
                        success = false;
                        returnedMessage = AttendanceRes.LessThan3PointsAreNotAllowedMsg;
                    }
                    else
                    {
                        success = false;
                        returnedMessage = ValidationMessageRes.SaveFailed;
                    }
                }
                // Auditing runs only after a successful save, and only when AuditingDataEnabled is
                // set.
                if (success && AppSettings.AuditingDataEnabled)
                {
                    LogDataSave(FingerArea.FingerAreaCode.GetValueOrDefault(), oldEntity);
                }
                return Json(new { success, message = returnedMessage });
            }
            catch (Exception ex)
            {
                // The exception is logged and the action falls through to the general error reply,
                // so the client always receives an object with success and message.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Finger Area Error",false);
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Deletes an area by its key. Success requires OperationResult to be strictly positive,
        /// whereas Save also accepts zero.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        [HttpPost]
        public ActionResult Delete(int id)
        {
            string errorMessage;
            try
            {
                var _FingerAreaRepository = new FingerAreaRepository(ConnectionString, CurrentLanguage);
                FingerAreaModel oldEntity = null;
                // The row is read before it is deleted so the audit entry can record what was
                // removed.
                if (AppSettings.AuditingDataEnabled)
                {
                    oldEntity = _FingerAreaRepository.GetById(id);
                }

                _FingerAreaRepository.Delete(id);

                bool success;
                if (_FingerAreaRepository.OperationResult > 0)
                {
                    success = true;
                    errorMessage = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    success = false;
                    errorMessage = ValidationMessageRes.DeleteFailed;
                }
                if (success && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldEntity);
                }
                return Json(new { success, message = errorMessage });
            }
            catch (Exception ex)
            {
                // The exception's own message is sent to the client; the general error text is
                // used only when that message is empty.
                errorMessage = ex.Message;
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Finger Area Error",false);
            }
            return Json(new { success = false, message = string.IsNullOrEmpty(errorMessage) ? ValidationMessageRes.GeneralError : errorMessage });
        }

        /// <summary>
        /// Writes the Delete audit entry on a separate thread, so the response does not wait for
        /// logging. The request, user code and both connection strings are copied into locals on
        /// the request thread, and the lambda captures those copies.
        /// </summary>
        private void LogDataDelete(FingerAreaModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var auditingThread = new System.Threading.Thread(t =>
            {

                    var loggingModel = new LoggingModel() { OldEntity = oldEntity, Remarks = "Finger Area Type", RemarksAr = "حذف مساحة البصمة", AuditType = AuditTypes.Delete };
                    LogAsync(request, userCode, SystemMenus.FingerAreaCode, new List<LoggingModel>() { loggingModel }, connectionString, loggingConnectionString);

            });
            // A background thread does not keep the process alive at shutdown, so an audit entry
            // that is still pending at that moment is not written.
            auditingThread.IsBackground = true;
            auditingThread.Start();
        }

        /// <summary>
        /// Reloads the saved area on a background thread, so the audit entry holds the stored state
        /// after the save. The entry type is Add when no old entity was captured, because the area
        /// was just inserted, and Update otherwise. The Remarks texts follow the same choice.
        /// </summary>
        private void LogDataSave(int FingerAreaCode, FingerAreaModel oldEntity)
        {
            var request = HttpContext.Request;
            var userCode = CurrentUser.UserCode;
            var connectionString = ConnectionString;
            var loggingConnectionString = LoggingConnectionString;
            var auditingThread = new System.Threading.Thread(t =>
            {
                var _FingerAreaRepository = new FingerAreaRepository(connectionString,CurrentLanguage);
                var newEntity = _FingerAreaRepository.GetById(FingerAreaCode);
                var loggingModel = new LoggingModel() { NewEntity = newEntity, OldEntity = oldEntity, Remarks = oldEntity == null ? "Inserting a new Finger Area" : "Updating a Finger Area",
                    RemarksAr = oldEntity == null ? "إضافة مساحة البصمة" : "تعديل مساحة البصمة", 
                    AuditType = oldEntity == null ? AuditTypes.Add : AuditTypes.Update };
                LogAsync(request, userCode, SystemMenus.FingerAreaCode, new List<LoggingModel>() { loggingModel }, connectionString, loggingConnectionString);
            });
            auditingThread.IsBackground = true;
            auditingThread.Start();
        }

        /// <summary>
        /// This action and the next return the repository's active-area lists as JSON and allow
        /// GET, so client widgets can load them directly; each calls its own repository query.
        /// </summary>
        public ActionResult GetAllActiveArea()
        {
            FingerAreaRepository _FingerAreaRepository = new FingerAreaRepository(ConnectionString, CurrentLanguage);
            return Json(_FingerAreaRepository.GetAllActiveArea(), JsonRequestBehavior.AllowGet);
        }

        public ActionResult GetAllActiveAreaWithCode()
        {
            FingerAreaRepository _FingerAreaRepository = new FingerAreaRepository(ConnectionString, CurrentLanguage);
            return Json(_FingerAreaRepository.GetAllActiveAreaWithCode(), JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region FingerArea/Employee

        /// <summary>
        /// Opens the employee-to-area assignment page. It checks the EmployeeToArea privilege
        /// explicitly instead of using the filter attribute, and returns the UnAuthorized view when
        /// the check fails.
        /// </summary>
        [HttpGet]
        public ActionResult FingerAreaEmployee()
        {
            if (!CheckAuthorization((int)AttendancePrivileges.EmployeeToArea))
                return View(UnAuthorized);
            // Both TempData lists are cleared, so each visit to the page starts with no staged
            // employees and no listed employees from an earlier visit.
            TempData["lstSelectedEmployeeToSave"] = null;
            TempData["lstDeletedSelectedEmployee"] = null;

            FingerAreaRepository _FingerAreaRepository = new FingerAreaRepository(ConnectionString, CurrentLanguage);
            // The active areas are placed in ViewBag so the page can offer them for selection.
            ViewBag.ActiveFingerAreas = _FingerAreaRepository.GetAllActiveAreaForLists();

            FingerAreaEmployeesModel fingerAreaEmployees = new FingerAreaEmployeesModel();
            return View(fingerAreaEmployees);
        }

        /// <summary>
        /// Lists employees who can be assigned to an area. It answers only when the status filter
        /// is not 1 (status 1 is served by FingerAreaEmployeeEdit_Read) and at least one of
        /// division, department, section or employee code is given. Otherwise it returns the
        /// no-data message instead of a grid result.
        /// </summary>
        public ActionResult FingerAreaEmployee_Read([DataSourceRequest] DataSourceRequest request, EmployeeSearch employeeSearch)
        {
            if (employeeSearch.SrchFingerAreaStatus != 1 && (employeeSearch.SrchDivisionCode != null || employeeSearch.SrchDepartmentCode != null || employeeSearch.SrchSectionCode != null || employeeSearch.EmpCode != null))
            {

                var _FingerAreaRepository = new FingerAreaRepository(ConnectionString, CurrentLanguage);
                var allEmployees = _FingerAreaRepository.GetEmployeesFilteres(employeeSearch);

                // Peek reads the staged list without marking it for removal, so the list is still
                // there on the next request. Employees already staged are left out of the search
                // results so they cannot be picked twice.
                var lstSelectedEmployeeToSave = TempData.Peek("lstSelectedEmployeeToSave") as List<int>;
                if (lstSelectedEmployeeToSave != null)
                {
                    allEmployees = allEmployees.Where(p => !lstSelectedEmployeeToSave.Contains(p.EmployeeCode)).ToList();
                }

                // The codes shown in this result replace the stored lstDeletedSelectedEmployee
                // list. Staging and unstaging then move codes between this list and the staged
                // list.
                TempData["lstDeletedSelectedEmployee"] = allEmployees.Select(p => p.EmployeeCode).ToList();

                return Json(allEmployees.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }

            return Json(CommonRes.MsgNoDataAvailable);
        }

        /// <summary>
        /// Assigns every posted employee to every posted area. For example, two area codes and
        /// three employee codes make two repository calls of three rows each, six pairs in all.
        /// </summary>
        [HttpPost]
        public ActionResult FingerAreaEmployee(FingerAreaEmployeesModel fingerAreaEmployees)
        {
            var success = true;
            try
            {

                var fingerAreaCodes = fingerAreaEmployees.FingerAreaCodes;
                var employeeCodes = fingerAreaEmployees.EmployeeCodes;

                var _FingerAreaRepository = new FingerAreaRepository(ConnectionString, CurrentLanguage);
                foreach (var fingerAreaCode in fingerAreaCodes)
                {
                    // An empty or null employee list adds nothing for that area but still reports
                    // success. A null FingerAreaCodes list throws in the foreach and is reported
                    // as the general error.
                    if(employeeCodes != null && employeeCodes.Count > 0)
                    {
                        var lstFingerAreaEmployee = employeeCodes.Select(x => new FingerAreaEmployeeModel()
                        {
                            EmployeeCode = x,
                            FingerAreaCode = fingerAreaCode
                        }).ToList();
                        _FingerAreaRepository.SaveFingerAreaForEmployeeLst(lstFingerAreaEmployee);
                    }


                }
            }
            catch (Exception)
            {
                // The exception is not logged. Any failure gives the general error reply, even if
                // some areas were saved before it happened.
                success = false;
            }

            if (!success)
                return Json(new { success, message = ValidationMessageRes.GeneralError });

            return Json(new { success = true, message = ValidationMessageRes.SaveSuccess });
        }

        /// <summary>
        /// Sends the blank Excel template from the site's Template folder. The download is named
        /// FingerAreaTemplate_ followed by the server's local time in yyyyMMddHHmmss form.
        /// </summary>
        public ActionResult DownloadFile()
        {
            var filename = Server.MapPath("~/Template/Attendance/FingerAreaTemplate.xlsx");
            var date = DateTime.Now.ToString("yyyyMMddHHmmss");

            var fileName = "FingerAreaTemplate_" + date + ".xlsx";
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
            return File(filename, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        }

        /// <summary>
        /// Returns only the upload dialog markup. UploadFile later receives just a file name, so
        /// the file must already be in the user's temp archive folder by then.
        /// </summary>
        public ActionResult FingerAreasTemplateUpload()
        {
            return PartialView();
        }

        /// <summary>
        /// Imports areas from an .xlsx file that is already in the current user's temp archive
        /// folder, given only its name. An empty name or any other extension falls through to the
        /// general error reply.
        /// </summary>
        [HttpPost]
        public ActionResult UploadFile(string fileName)
        {
            try
            {
                if (!string.IsNullOrEmpty(fileName) && Path.GetExtension(fileName).Equals(".xlsx", StringComparison.OrdinalIgnoreCase))
                {
                    // The name is combined with the user's folder and both paths are made
                    // absolute. The result must start with the folder path plus a trailing
                    // separator, so a name containing .. or a rooted path that resolves outside
                    // the folder is refused. The added separator also stops a sibling folder whose
                    // name merely begins with the same text from passing.
                    var uploadFolder = Path.GetFullPath(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName));
                    var path = Path.GetFullPath(Path.Combine(uploadFolder, fileName));
                    var uploadFolderRoot = uploadFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    if (!path.StartsWith(uploadFolderRoot, StringComparison.OrdinalIgnoreCase))
                        return Json(new { success = false, message = ValidationMessageRes.GeneralError });

                    // The whole file is read into memory and EPPlus opens it from a MemoryStream;
                    // only the first worksheet is used.
                    byte[] fileByteArray = System.IO.File.ReadAllBytes(path);

                    using (ExcelPackage package = new ExcelPackage(new MemoryStream(fileByteArray)))
                    {
                        ExcelWorksheet worksheet = package.Workbook.Worksheets[0];

                        List<FingerAreasTemplateExcelDataUpload> excelDataList = new List<FingerAreasTemplateExcelDataUpload>();
                        string errorMessage = string.Empty;

                        // Validation stops at the first bad row and returns that row's message.
                        // Nothing is saved unless every row passes, and after a failed validation
                        // the uploaded file stays in the folder.
                        if (!ValidateUploadFile(worksheet, excelDataList, out errorMessage))
                            return Json(new { success = false, message = errorMessage });

                        var saveResult = SaveUpload(excelDataList);

                        bool success;
                        string returnedMessage;

                        // SaveUpload returns the repository's OperationResult, which is mapped to
                        // messages the same way as in the single-area Save.
                        if (saveResult >= 0)
                        {
                            success = true;
                            returnedMessage = ValidationMessageRes.SaveSuccess;
                        }
                        else if (saveResult == -1)
                        {
                            success = false;
                            returnedMessage = AttendanceRes.LessThan3PointsAreNotAllowedMsg;
                        }
                        else
                        {
                            success = false;
                            returnedMessage = ValidationMessageRes.SaveFailed;
                        }

                        // The uploaded file is removed only after a save has been attempted,
                        // whether or not it succeeded.
                        if (System.IO.File.Exists(path))
                            System.IO.File.Delete(path);

                        return Json(new { success, message = returnedMessage });
                    }
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Finger Area Upload File Error",false);
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Reads the first worksheet from row 2 (row 1 is the header) to the last used row and
        /// checks each row against stored areas, projects and cost centres, adding parsed rows to
        /// excelDataList. It returns false with a localized message at the first failing row, so
        /// earlier rows may already be in the list; the caller ignores the list in that case.
        /// </summary>
        bool ValidateUploadFile(ExcelWorksheet worksheet, List<FingerAreasTemplateExcelDataUpload> excelDataList, out string errorMessage)
        {
            errorMessage = string.Empty;
            // Validation Logic
            BLL.WorkFlow.LookupRepository _LookupRepository = new BLL.WorkFlow.LookupRepository(ConnectionString, CurrentLanguage);
            var lstCostCenters = _LookupRepository.GetCostCenter();

            FingerAreaRepository _FingerareaRepository = new FingerAreaRepository(ConnectionString, CurrentLanguage);
            var lstFingerAreas = _FingerareaRepository.GetAll();

            var _FingerAreaProject = new FingerAreaProjectRepository(ConnectionString, CurrentLanguage);
            var lstFingerAreaProject = _FingerAreaProject.GetAll();

            for (int row = 2; row <= worksheet.Dimension.End.Row; row++)
            {
                // Column layout: 1 serial number, 2 cost centre, 3 and 4 English and Arabic names,
                // 5 to 14 longitude/latitude pairs for points one to five, 15 project code, 16
                // area code, 17 short name.
                var SerialNO = worksheet.Cells[row, 1].Text;
                var costCenter = worksheet.Cells[row, 2].Text;
                var fingerAreaNameEn = worksheet.Cells[row, 3].Text;
                var fingerAreaNameAr = worksheet.Cells[row, 4].Text;
                var pointlongitude1 = worksheet.Cells[row, 5].Text;
                var pointlatitude1 = worksheet.Cells[row, 6].Text;
                var pointlongitude2 = worksheet.Cells[row, 7].Text;
                var pointlatitude2 = worksheet.Cells[row, 8].Text;
                var pointlongitude3 = worksheet.Cells[row, 9].Text;
                var pointlatitude3 = worksheet.Cells[row, 10].Text;
                var pointlongitude4 = worksheet.Cells[row, 11].Text;
                var pointlatitude4 = worksheet.Cells[row, 12].Text;
                var pointlongitude5 = worksheet.Cells[row, 13].Text;
                var pointlatitude5 = worksheet.Cells[row, 14].Text;
                var projectCode = worksheet.Cells[row, 15].Text;
                var areaCode = worksheet.Cells[row, 16].Text;
                var shortName = worksheet.Cells[row, 17].Text;

                // The checks run in this order, so a row with several problems reports only the
                // first one found.
                if (string.IsNullOrEmpty(SerialNO))
                {
                    errorMessage = AttendanceRes.SerialNoRequired;
                    return false;
                }

                if (string.IsNullOrEmpty(fingerAreaNameEn) || string.IsNullOrEmpty(fingerAreaNameAr))
                {
                    errorMessage = string.Format(AttendanceRes.FingerprintSpaceNameEmptyMsg, SerialNO);
                    return false;
                }

                // Names and area codes are compared only with areas already stored, not with other
                // rows of the same file. Rows in the file that repeat an area code are instead
                // merged into one area by SaveUpload.
                if (lstFingerAreas.Any(x => x.Arabic_Name == fingerAreaNameAr))
                {
                    errorMessage = string.Format(AttendanceRes.FingerAreaNameArIsExist, SerialNO);
                    return false;
                }

                if (lstFingerAreas.Any(x => x.Name == fingerAreaNameEn))
                {
                    errorMessage = string.Format(AttendanceRes.FingerAreaNameEnIsExist, SerialNO);
                    return false;
                }

                if (lstFingerAreas.Any(x => x.AreaCode == areaCode))
                {
                    errorMessage = string.Format(AttendanceRes.AreaCodeIsExist, areaCode);
                    return false;
                }

                // The project code is required and must match a stored finger-area project. That
                // project's key is carried into the row for SaveUpload.
                if (string.IsNullOrEmpty(projectCode))
                {
                    errorMessage = AttendanceRes.ProjectCodeRequired;
                    return false;
                }

                var project = lstFingerAreaProject.FirstOrDefault(x => x.ProjectCode == projectCode);
                if (project == null)
                {
                    errorMessage = string.Format(AttendanceRes.ProjectCodeNotFoundFingerAreaProjectMsg, projectCode);
                    return false;
                }

                // The first three points are required, which is the minimum of three; points four
                // and five are optional.
                if (string.IsNullOrEmpty(pointlongitude1)
                    || string.IsNullOrEmpty(pointlatitude1)
                    || string.IsNullOrEmpty(pointlongitude2)
                    || string.IsNullOrEmpty(pointlatitude2)
                    || string.IsNullOrEmpty(pointlongitude3)
                    || string.IsNullOrEmpty(pointlatitude3))
                {
                    errorMessage = string.Format(AttendanceRes.ThereBlankNumberInTheLatitudeORlongitudePointMsg, SerialNO);
                    return false;
                }

                foreach (var exists in lstFingerAreas)
                {
                    var points = exists.FingerAreaPoints.Where(x => x.Latitude == Double.Parse(pointlatitude1)
                                                                    & x.Latitude == Double.Parse(pointlatitude2)
                                                                    & x.Latitude == Double.Parse(pointlatitude3)
                                                                    || x.Longitude == Double.Parse(pointlongitude1)
                                                                    & x.Longitude == Double.Parse(pointlongitude2)
                                                                    & x.Longitude == Double.Parse(pointlongitude3));

                    if (points.Any())
                    {
                        errorMessage = string.Format(AttendanceRes.PointsForSerialAlreadyExistInArea, SerialNO, exists.Arabic_Name);
                        return false;
                    }

                }

                // The cost centre is optional. When it is filled, it must equal the LookUpCodeStr
                // of a known cost centre.
                if (!string.IsNullOrEmpty(costCenter))
                {
                    if (!lstCostCenters.Any(x => x.LookUpCodeStr == costCenter))
                    {
                        errorMessage = string.Format(AttendanceRes.NotExistsCostCenterMsg, costCenter, SerialNO);
                        return false;
                    }
                }




                // A serial number or coordinate that is not numeric throws during parsing instead
                // of producing a message, and UploadFile reports it as the general error. Blank or
                // whitespace cells for points four and five become null.
                var excelDataModel = new FingerAreasTemplateExcelDataUpload()
                {
                    SerialNo = Int32.Parse(SerialNO),
                    CostCenter = costCenter,
                    FingerAreaNameEn = fingerAreaNameEn,
                    FingerAreaNameAr = fingerAreaNameAr,
                    Pointlongitude1 = Double.Parse(pointlongitude1),
                    Pointlatitude1 = Double.Parse(pointlatitude1),
                    Pointlongitude2 = Double.Parse(pointlongitude2),
                    Pointlatitude2 = Double.Parse(pointlatitude2),
                    Pointlongitude3 = Double.Parse(pointlongitude3),
                    Pointlatitude3 = Double.Parse(pointlatitude3),
                    Pointlongitude4 = string.IsNullOrWhiteSpace(pointlongitude4) ? null : Double.Parse(pointlongitude4),
                    Pointlatitude4 = string.IsNullOrWhiteSpace(pointlatitude4) ? null : Double.Parse(pointlatitude4),
                    Pointlongitude5 = string.IsNullOrWhiteSpace(pointlongitude5) ? null : Double.Parse(pointlongitude5),
                    Pointlatitude5 = string.IsNullOrWhiteSpace(pointlatitude5) ? null : Double.Parse(pointlatitude5),
                    FingerAreaProjectsCode = project.FingerAreaProjectsCode,
                    AreaCode = areaCode,
                    ShortName = shortName

                };
                excelDataList.Add(excelDataModel);
            }
            return true;


        }

        /// <summary>
        /// Turns validated rows into new areas and saves them all in one AddList call, returning
        /// the repository's OperationResult. Serial numbers continue from GetLastSerialNo: if the
        /// last stored serial is 40, the first new area gets 41, the next 42, and so on. Areas with
        /// an area code are numbered first, then rows without one.
        /// </summary>
        public int SaveUpload(List<FingerAreasTemplateExcelDataUpload> excelDataList)
        {


            //utc
            var currentDateTime = GetClientDateTime(DateTime.UtcNow);

            using (var _FingerAreaRepository = new FingerAreaRepository(ConnectionString, CurrentLanguage))
            {
                // The last serial is read once and then incremented locally for each new area.
                var lastSerialNumber = _FingerAreaRepository.GetLastSerialNo() + 1;

                List<FingerAreaModel> FingerAreaModel = new List<FingerAreaModel>();

                // Rows that share an area code become one area. For example, rows with codes A, A
                // and B plus one row with no code give three areas: A (serial 41) with project
                // details from both A rows, B (42), and the row without a code (43).
                var result = excelDataList
                .Where(x => x.AreaCode != null) // Filter out items where AreaCode is null
                .GroupBy(x => x.AreaCode)
                .Select(group => new
                {
                    Key = group.Key,
                    Items = group.ToList()
                }).ToList();

                if (result.Count > 0)
                {

                    foreach (var item in result)
                    {
                        // The name, cost centre, short name and all points of a grouped area come
                        // from its first row only; the other rows of the group contribute only
                        // their project codes.
                        var fingerAreaModels = new FingerAreaModel()
                        {
                            CostCenter = item.Items.FirstOrDefault().CostCenter,
                            SerialNo = lastSerialNumber++,
                            Name = item.Items.FirstOrDefault().FingerAreaNameEn,
                            Arabic_Name = item.Items.FirstOrDefault().FingerAreaNameAr,
                            AreaCode = item.Items.FirstOrDefault().AreaCode,
                            CreatedBy = CurrentUser.UserCode,
                            CreationDate = currentDateTime,
                            IsVisible = true,
                            ShortName = item.Items.FirstOrDefault().ShortName,
                        };

                        fingerAreaModels.FingerAreaPoints = new List<FingerAreaPointModel>();

                        var fingerAreaPointModel1 = new FingerAreaPointModel()
                        {
                            Longitude = item.Items.FirstOrDefault().Pointlongitude1,
                            Latitude = item.Items.FirstOrDefault().Pointlatitude1
                        };
                        fingerAreaModels.FingerAreaPoints.Add(fingerAreaPointModel1);

                        var fingerAreaPointModel2 = new FingerAreaPointModel()
                        {
                            Longitude = item.Items.FirstOrDefault().Pointlongitude2,
                            Latitude = item.Items.FirstOrDefault().Pointlatitude2
                        };
                        fingerAreaModels.FingerAreaPoints.Add(fingerAreaPointModel2);

                        var fingerAreaPointModel3 = new FingerAreaPointModel()
                        {
                            Longitude = item.Items.FirstOrDefault().Pointlongitude3,
                            Latitude = item.Items.FirstOrDefault().Pointlatitude3
                        };
                        fingerAreaModels.FingerAreaPoints.Add(fingerAreaPointModel3);

                        // An optional point is added only when both its longitude and latitude are
                        // present; a pair with only one value filled is dropped.
                        if (item.Items.FirstOrDefault().Pointlongitude4.HasValue && item.Items.FirstOrDefault().Pointlatitude4.HasValue)
                        {
                            var fingerAreaPointModel4 = new FingerAreaPointModel()
                            {
                                Longitude = item.Items.FirstOrDefault().Pointlongitude4.GetValueOrDefault(),
                                Latitude = item.Items.FirstOrDefault().Pointlatitude4.GetValueOrDefault()
                            };
                            fingerAreaModels.FingerAreaPoints.Add(fingerAreaPointModel4);
                        }
                        if (item.Items.FirstOrDefault().Pointlongitude5.HasValue && item.Items.FirstOrDefault().Pointlatitude5.HasValue)
                        {
                            var fingerAreaPointModel5 = new FingerAreaPointModel()
                            {
                                Longitude = item.Items.FirstOrDefault().Pointlongitude5.GetValueOrDefault(),
                                Latitude = item.Items.FirstOrDefault().Pointlatitude5.GetValueOrDefault()
                            };
                            fingerAreaModels.FingerAreaPoints.Add(fingerAreaPointModel5);
                        }
                        FingerAreaModel.Add(fingerAreaModels);

                        fingerAreaModels.FingerAreaProjectDetails = new List<FingerAreaProjectDetailModel>();
                        // Each row of the group adds one project detail, so a project named on two
                        // rows appears twice in the list.
                        var projects = item.Items.Select(x => x.FingerAreaProjectsCode).ToList();
                        foreach (var i in projects)
                        {
                            if (i.HasValue)
                            {
                                var FingerAreaProjectDetailModel = new FingerAreaProjectDetailModel()
                                {
                                    FingerAreaProjectsCode = i,
                                };
                                fingerAreaModels.FingerAreaProjectDetails.Add(FingerAreaProjectDetailModel);
                            }
                        }


                    }

                }


                // Rows without an area code are never merged; each one becomes its own area with
                // its own serial number and at most one project detail.
                var rowsWithoutAreaCode = excelDataList.Where(x => x.AreaCode == null).ToList();
                if (rowsWithoutAreaCode.Count > 0)
                {

                    foreach (var item in rowsWithoutAreaCode)
                    {
                        var fingerAreaModels = new FingerAreaModel()
                        {
                            CostCenter = item.CostCenter,
                            SerialNo = lastSerialNumber++,
                            Name = item.FingerAreaNameEn,
                            Arabic_Name = item.FingerAreaNameAr,
                            AreaCode = item.AreaCode,
                            CreatedBy = CurrentUser.UserCode,
                            CreationDate = currentDateTime,
                            IsVisible = true,
                            ShortName = item.ShortName,
                        };

                        fingerAreaModels.FingerAreaPoints = new List<FingerAreaPointModel>();

                        var fingerAreaPointModel1 = new FingerAreaPointModel()
                        {
                            Longitude = item.Pointlongitude1,
                            Latitude = item.Pointlatitude1
                        };
                        fingerAreaModels.FingerAreaPoints.Add(fingerAreaPointModel1);

                        var fingerAreaPointModel2 = new FingerAreaPointModel()
                        {
                            Longitude = item.Pointlongitude2,
                            Latitude = item.Pointlatitude2
                        };
                        fingerAreaModels.FingerAreaPoints.Add(fingerAreaPointModel2);

                        var fingerAreaPointModel3 = new FingerAreaPointModel()
                        {
                            Longitude = item.Pointlongitude3,
                            Latitude = item.Pointlatitude3
                        };
                        fingerAreaModels.FingerAreaPoints.Add(fingerAreaPointModel3);

                        if (item.Pointlongitude4.HasValue && item.Pointlatitude4.HasValue)
                        {
                            var fingerAreaPointModel4 = new FingerAreaPointModel()
                            {
                                Longitude = item.Pointlongitude4.GetValueOrDefault(),
                                Latitude = item.Pointlatitude4.GetValueOrDefault()
                            };
                            fingerAreaModels.FingerAreaPoints.Add(fingerAreaPointModel4);
                        }
                        if (item.Pointlongitude5.HasValue && item.Pointlatitude5.HasValue)
                        {
                            var fingerAreaPointModel5 = new FingerAreaPointModel()
                            {
                                Longitude = item.Pointlongitude5.GetValueOrDefault(),
                                Latitude = item.Pointlatitude5.GetValueOrDefault()
                            };
                            fingerAreaModels.FingerAreaPoints.Add(fingerAreaPointModel5);
                        }
                        FingerAreaModel.Add(fingerAreaModels);

                        fingerAreaModels.FingerAreaProjectDetails = new List<FingerAreaProjectDetailModel>();
                        if (item.FingerAreaProjectsCode.HasValue)
                        {
                            var FingerAreaProjectDetailModel = new FingerAreaProjectDetailModel()
                            {
                                FingerAreaProjectsCode = item.FingerAreaProjectsCode.Value,
                            };
                            fingerAreaModels.FingerAreaProjectDetails.Add(FingerAreaProjectDetailModel);
                        }


                    }

                }

                // All new areas go to the repository in one AddList call; UploadFile reads
                // success, or the -1 point-count failure, from the returned OperationResult.
                _FingerAreaRepository.AddList(FingerAreaModel);
                return _FingerAreaRepository.OperationResult;
            }


        }

        /// <summary>
        /// Fills the grid of staged employees by loading their records by ID from the staged
        /// TempData list; with nothing staged it returns an empty grid.
        /// </summary>
        public ActionResult GridSelectedEmployeesToSave_Read([DataSourceRequest] DataSourceRequest request)
        {
            EmployeeRepository _EmployeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
            var employees = new List<EmployeeModel>();

            var lstSelectedEmployeeToSave = TempData.Peek("lstSelectedEmployeeToSave") as List<int>;
            if (lstSelectedEmployeeToSave != null && lstSelectedEmployeeToSave.Any())
            {
                employees = _EmployeeRepository.GetEmployeesByIDs(lstSelectedEmployeeToSave);
            }

            return Json(employees.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Adds the posted employee codes to the staged list. The posted list is extended with the
        /// codes already staged and then stored as the new staged list. Each staged code is then
        /// removed from lstDeletedSelectedEmployee, the list of codes shown in the search grid.
        /// </summary>
        [HttpPost]
        [JsonFilter(Param = "lstSelectedEmployeeToSave", JsonDataType = typeof(List<int>))]
        public ActionResult SaveSelectedEmployeeToSave(List<int> lstSelectedEmployeeToSave)
        {
            try
            {
                var lstSelectedEmployeeToSaveForRemove = TempData.Peek("lstSelectedEmployeeToSave") as List<int>;
                if (lstSelectedEmployeeToSaveForRemove != null)
                    lstSelectedEmployeeToSave.AddRange(lstSelectedEmployeeToSaveForRemove);

                TempData["lstSelectedEmployeeToSave"] = lstSelectedEmployeeToSave;

                foreach (var item in lstSelectedEmployeeToSave)
                {
                    // The list returned by Peek is changed in place, so it does not need to be
                    // stored back into TempData.
                    var lstDeletedSelectedEmployee = TempData.Peek("lstDeletedSelectedEmployee") as List<int>;
                    if (lstDeletedSelectedEmployee != null && lstDeletedSelectedEmployee.Contains(item))
                        lstDeletedSelectedEmployee.Remove(lstDeletedSelectedEmployee.FirstOrDefault(x => x == item));
                }

                return Json(new { success = true, message = ValidationMessageRes.SaveSuccess });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save To Selected Employee Error",false);
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Unstages one employee: removes the code from the staged list and adds it to
        /// lstDeletedSelectedEmployee, creating that list if it is missing. List.Remove drops only
        /// the first occurrence of the code.
        /// </summary>
        [HttpPost]
        public ActionResult DeleteSelectedEmployee(int employeeCode)
        {
            try
            {
                var lstSelectedEmployeeToSave = TempData.Peek("lstSelectedEmployeeToSave") as List<int>;
                if (lstSelectedEmployeeToSave != null && lstSelectedEmployeeToSave.Contains(employeeCode))
                {
                    lstSelectedEmployeeToSave.Remove(employeeCode);
                    TempData["lstSelectedEmployeeToSave"] = lstSelectedEmployeeToSave;
                }

                var lstDeletedSelectedEmployee = TempData.Peek("lstDeletedSelectedEmployee") as List<int>;
                if (lstDeletedSelectedEmployee != null)
                {
                    lstDeletedSelectedEmployee.Add(employeeCode);
                    TempData["lstDeletedSelectedEmployee"] = lstDeletedSelectedEmployee;
                }
                else
                    TempData["lstDeletedSelectedEmployee"] = new List<int> { employeeCode };

                return Json(new { success = true, message = ValidationMessageRes.DeleteSuccess });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Specific Employee",false);
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        #endregion

        #region FingerArea/Employee Edit mode

        /// <summary>
        /// Counterpart of FingerAreaEmployee_Read. It answers only when the status filter is 1,
        /// loading employees through the edit query; any other status gets the no-data message.
        /// </summary>
        public ActionResult FingerAreaEmployeeEdit_Read([DataSourceRequest] DataSourceRequest request, EmployeeSearch employeeSearch)
        {
            if (employeeSearch.SrchFingerAreaStatus == 1)
            {
                var _FingerAreaRepository = new FingerAreaRepository(ConnectionString, CurrentLanguage);
                var allEmployees = _FingerAreaRepository.GetEmployeesFilteresForEdit(employeeSearch);
                return Json(allEmployees.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            }

            return Json(CommonRes.MsgNoDataAvailable);
        }

        /// <summary>
        /// Passes the posted list straight to the repository. Any exception gives the general error
        /// reply and is not logged.
        /// </summary>
        [HttpPost]
        public ActionResult FingerAreaEmployeeEdit(List<FingerAreaEmployeesPostModel> fingerAreaEmployees)
        {
            var success = true;
            try
            {
                var _FingerAreaRepository = new FingerAreaRepository(ConnectionString, CurrentLanguage);
                _FingerAreaRepository.EditFingerAreaForEmployeeLst(fingerAreaEmployees);
            }
            catch (Exception)
            {
                success = false;
            }

            if (!success)
                return Json(new { success, message = ValidationMessageRes.GeneralError });

            return Json(new { success = true, message = ValidationMessageRes.SaveSuccess });
        }


        #endregion
    }
}
