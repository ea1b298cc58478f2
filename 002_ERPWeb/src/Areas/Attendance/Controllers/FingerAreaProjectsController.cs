/*
 * Manages finger area projects through the attendance API service instead of a local database:
 * every action calls one `_apiAttendanceService` method and turns the result into a view, a Kendo
 * grid result or a `{ success, message }` JSON object. Each service call returns a response whose
 * `IsSucceded` flag decides between the returned data and `ResponseFailedMessage`, which carries
 * the service's message and status code. Bulk loading is a three-step flow. The user downloads an
 * Excel template, the file lands in a per-user temp folder, and an upload action reads it by name,
 * sends its bytes to the service and deletes it only when the service accepts it. The per-user
 * folder is built from `CommonHelper.SelectedBranch.TempArchiveFolder` plus
 * `CurrentUserFolderName`.
 */
using BLL.Base;
using BLL.WorkFlow;
using ERPWeb.Areas.Attendance.IServices;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.WorkFlow;
using Models.WorkFlow.Resources;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.Attendance.Controllers
{
    public class FingerAreaProjectsController : BaseController
    {
        /// <summary>
        /// The only dependency, supplied through the constructor; every data operation in this
        /// controller goes through it.
        /// </summary>
        private readonly IApiAttendanceService _apiAttendanceService;

        public FingerAreaProjectsController(IApiAttendanceService apiAttendanceService)
        {
            _apiAttendanceService = apiAttendanceService;
        }

        [Audit]
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityPrivileges.FingerAreaFingerAreaProjectView })]
        public ActionResult Index()
        {
            return View();
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityPrivileges.FingerAreaFingerAreaProjectView })]
        public async Task<ActionResult> FingerAreaProjects_Read([DataSourceRequest] DataSourceRequest request, FingerAreaProjectsSerchModel searchModel)
        {
            // Filtering comes only from `searchModel`; the grid's `DataSourceRequest` is not
            // applied here, and the list is converted by `ConvertListResultToDataSourceResult`.
            var response = await _apiAttendanceService.GetFingerAreaProjects_Read(searchModel);
            if (!response.IsSucceded) return ResponseFailedMessage<WFCommonRes>(response.Message, response.StatusCode);
            return Json(ConvertListResultToDataSourceResult(response.Response), JsonRequestBehavior.AllowGet);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityPrivileges.FingerAreaFingerAreaProjectAdd, (int)SecurityPrivileges.FingerAreaFingerAreaProjectEdit })]
        public async Task<ActionResult> Save(int? id)
        {
            // An empty model is the create case; it stays empty if no id is given or if fetching
            // the existing project fails, so a failed fetch shows a blank form rather than an
            // error.
            FingerAreaProjectsModel fingerAreaProjects = new FingerAreaProjectsModel();
            if (id.HasValue)
            {
                var response = await _apiAttendanceService.GetFingerAreaProjects(id.Value);
                if (response.IsSucceded) fingerAreaProjects = response.Response;
            }
            // Ajax calls, such as opening the form in a popup, get only the partial markup; direct
            // navigation gets the full page.
            if (Request.IsAjaxRequest()) return PartialView(fingerAreaProjects);
            return View(fingerAreaProjects);
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityPrivileges.FingerAreaFingerAreaProjectAdd, (int)SecurityPrivileges.FingerAreaFingerAreaProjectEdit, (int)SecurityPrivileges.FingerAreaRegions })]
        [HttpPost]
        public async Task<ActionResult> Save(FingerAreaProjectsModel fingerAreaProject)
        {
            // Validation errors are returned as JSON before any service call is made.
            if (!ModelState.IsValid) return Json(new { success = false, message = GetModelError() });

            try
            {
                // A value in `FingerAreaProjectsCode` means the project already exists and is
                // edited; null means a new project is added.
                if (fingerAreaProject.FingerAreaProjectsCode.HasValue)
                {
                    var response = await _apiAttendanceService.EditFingerAreaProjects(fingerAreaProject, fingerAreaProject.FingerAreaProjectsCode);
                    return response.IsSucceded
                        ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<WFCommonRes>(response.Message, response.StatusCode);
                }
                else
                {
                    var response = await _apiAttendanceService.AddFingerAreaProjects(fingerAreaProject);
                    return response.IsSucceded
                        ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<WFCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged in full but the client only sees the general error
                // message.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Finger Area Project Error", false);
                return Json(new { success = false, message = ValidationMessageRes.GeneralError });
            }
        }

        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { (int)SecurityPrivileges.FingerAreaFingerAreaProjectDelete })]
        [HttpPost]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var response = await _apiAttendanceService.RemoveFingerAreaProjects(id);
                return response.IsSucceded
                        ? Json(new { success = true, message = ValidationMessageRes.DeleteSuccess })
                        : ResponseFailedMessage<WFCommonRes>(response.Message, response.StatusCode);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Finger Area Project Error", false);
                return Json(new { success = false, message = ValidationMessageRes.GeneralError });
            }
        }

        /// <summary>
        /// The list is cached for 60 seconds, so a project added or edited within that window may
        /// not appear yet.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetFingerAreaProjects()
        {
            var response = await _apiAttendanceService.GetFingerAreaProjectsList();
            // On failure this returns an empty list rather than an error, so dropdowns bound to it
            // simply show no items.
            return Json(response.IsSucceded ? response.Response : new List<FingerAreaProjectsModel>(), JsonRequestBehavior.AllowGet);
        }

        public ActionResult FingerAreaProjectUpload()
        {
            // Permission is checked inside the action rather than by attribute; without it the
            // `UnAuthorized` view is returned instead of the upload partial.
            if (!CheckAuthorization((int)SecurityPrivileges.FingerAreaFingerAreaProjectUpload)) return View(UnAuthorized);
            return PartialView();
        }

        public ActionResult DownloadFingerAreaProjectFile()
        {
            // The template file is served from the application's Template folder.
            var path = Server.MapPath("~/Template/Attendance/FingerAreaProjectTemplate.xlsx");
            string date = DateTime.Now.ToString("yyyyMMddHHmmss");
            // A 14-digit local timestamp in yyyyMMddHHmmss form is appended, so repeated downloads
            // get distinct file names.
            string fileName = $"FingerAreaProjectTemplate_{date}.xlsx";
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
            return File(path, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        }

        [HttpPost]
        public async Task<ActionResult> UploadProjectFile(string fileName)
        {
            try
            {
                // Only names with an .xlsx extension are accepted, compared case-insensitively so
                // ".XLSX" also passes; empty names and other extensions fall through to the
                // general error at the end.
                if (!string.IsNullOrEmpty(fileName) && Path.GetExtension(fileName).Equals(".xlsx", StringComparison.OrdinalIgnoreCase))
                {
                    // The file is looked up in the current user's temp folder, where the upload
                    // widget is expected to have stored it under `fileName`.
                    var folder = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);
                    // `GetFullPath` resolves segments such as ".." so the containment check below
                    // compares the real target path.
                    var sourceFile = System.IO.Path.GetFullPath(System.IO.Path.Combine(folder, fileName));
                    // Rejects any name that resolves outside the user's folder, for example
                    // "..\\other\\x.xlsx".
                    if (!IsInsideFolder(folder, sourceFile))
                        return Json(new { success = false, message = ValidationMessageRes.GeneralError });
                    // The whole workbook is read into memory and sent as raw bytes; parsing
                    // happens in the service.
                    byte[] bytes = System.IO.File.ReadAllBytes(sourceFile);

                    var response = await _apiAttendanceService.UploadProjectFile(bytes);
                    // The temp file is removed only after a successful upload, so a rejected file
                    // stays in place and can be submitted again.
                    if (response.IsSucceded && System.IO.File.Exists(sourceFile)) System.IO.File.Delete(sourceFile);

                    return response.IsSucceded
                        ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<WFCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Finger Area Projects Upload File Error", false);
            }
            // Reached when the file name is empty or not .xlsx, or when an exception was caught.
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        public ActionResult ProjectUnitUpload()
        {
            if (!CheckAuthorization((int)SecurityPrivileges.FingerAreaFingerAreaProjectUnitsUpload)) return View(UnAuthorized);
            return PartialView();
        }




        public ActionResult DownloadUploadProjectUnitFile()
        {
            var path = Server.MapPath("~/Template/Attendance/FingerAreaProjectsUnitTemplate.xlsx");
            string date = DateTime.Now.ToString("yyyyMMddHHmmss");
            string fileName = $"FingerAreaProjectsUnitTemplate_{date}.xlsx";
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
            return File(path, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        }

        [HttpPost]
        public async Task<ActionResult> UploadProjectUnitFile(string fileName)
        {
            try
            {
                // Same flow as `UploadProjectFile`, but the bytes go to the project-unit import
                // instead.
                if (!string.IsNullOrEmpty(fileName) && Path.GetExtension(fileName).Equals(".xlsx", StringComparison.OrdinalIgnoreCase))
                {
                    var folder = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);
                    var sourceFile = System.IO.Path.GetFullPath(System.IO.Path.Combine(folder, fileName));
                    if (!IsInsideFolder(folder, sourceFile))
                        return Json(new { success = false, message = ValidationMessageRes.GeneralError });
                    byte[] bytes = System.IO.File.ReadAllBytes(sourceFile);

                    var response = await _apiAttendanceService.UploadProjectUnitFile(bytes);
                    if (response.IsSucceded && System.IO.File.Exists(sourceFile)) System.IO.File.Delete(sourceFile);

                    return response.IsSucceded
                        ? Json(new { success = true, message = ValidationMessageRes.SaveSuccess })
                        : ResponseFailedMessage<WFCommonRes>(response.Message, response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Finger  Projects Unit Upload File Error", false);
            }
            return Json(new { success = false, message = ValidationMessageRes.GeneralError });
        }

        private static bool IsInsideFolder(string folder, string fullPath)
        {
            var basePath = System.IO.Path.GetFullPath(folder).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            // Comparison ignores case, matching how Windows file paths are matched.
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The cache varies by the `fingerAreaCode` parameter, so each area's project list is
        /// cached separately for 60 seconds.
        /// </summary>
        [OutputCache(Duration = 60)]
        public async Task<ActionResult> GetFingerAreaProjectsByFingerAreaCode(int fingerAreaCode)
        {
            var response = await _apiAttendanceService.GetAllFingerAreaProjectsByFingerAreaCode(fingerAreaCode);
            return Json(response.IsSucceded ? response.Response : new List<FingerAreaProjectsModel>(), JsonRequestBehavior.AllowGet);
        }
    }
}
