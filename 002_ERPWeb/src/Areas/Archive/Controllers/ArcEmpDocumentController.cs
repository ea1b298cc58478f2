/*
 * Serves the employee document archive screens: a paged grid of documents, adding or editing one
 * document, bulk import, viewing and downloading files, and per-type document lists. All reads and
 * writes go through IApiArchiveService, and most calls carry the current user's client code,
 * selected branch id and branch name. Uploaded files first sit in per-user temp folders under the
 * selected branch's TempArchiveFolder. Save and SaveImportEmployeefile read them into byte arrays
 * and delete them before calling the API. The bulk-import rows live in TempData between requests:
 * AddUploadedFileToGrid fills them, the grid actions read and edit them, and
 * SaveImportEmployeefile or ClearEmployeeUploadedFileDetail ends the batch.
 */
using BLL.Base;
using BLL.Common;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Archive;
using Models.Archive.Resources;
using Models.Attendance;
using Models.Base.Resources;
using Models.Common;
using SSTArchitectureBase.Paging;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.Archive.Controllers
{
    public class ArcEmpDocumentController : BaseController
    {
        #region Properties

        private readonly IApiArchiveService _apiArchiveService;

        /// <summary>
        /// Staged bulk-import rows, keyed by a running number that starts at 1. Peek reads the
        /// entry without marking it for removal, so it survives the grid's several requests. When
        /// the entry is absent or null, a new empty dictionary is returned, and it is kept only if
        /// assigned back through the setter.
        /// </summary>
        private Dictionary<int, EmpDocumentModel> EmpDocumentList
        {
            get { return (Dictionary<int, EmpDocumentModel>)(TempData.Peek("EmpDocumentList") ?? new Dictionary<int, EmpDocumentModel>()); }
            set { TempData["EmpDocumentList"] = value; }
        }

        #endregion Properties

        public ArcEmpDocumentController(IApiArchiveService apiArchiveService)
        {
            _apiArchiveService = apiArchiveService;
        }

        [Audit]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        #region Actions

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> EmployeeDocument_Read([DataSourceRequest] DataSourceRequest request, ArcEmpDocumentSearch search)
        {
            // The grid's page, size and sort are turned into the API's paging request, so the API
            // returns a single page.
            search.PagingRequest = ConvertDataSourceRequestToPagingRequest(request);
            // Documents not available to employees are included only when the user holds privilege
            // 009031.
            search.ShowDocumentNotAvailable = CommonHelper.CheckAuthorization(009031);
            // The search form's Srch fields are copied into the fields the API filters on.
            search.EmployeeCode = search.SrchEmployeeId;
            search.DocumentTypeCode = search.SrchDocumentTypeCode;
            var response = await _apiArchiveService.GetEmpDocument(search);
            // A null API response becomes an empty paging result, so the grid gets an empty answer
            // instead of an error.
            var result = response.Response != null ? response.Response : new PagingResult<ArcEmpDocumentGridModel> { };
            return Json(ToDataSourceResultPaging(result, request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Wraps a page the API has already cut into a Kendo result.
        /// </summary>
        public DataSourceResult ToDataSourceResultPaging(PagingResult<ArcEmpDocumentGridModel> pagingResult, DataSourceRequest request)
        {
            if (pagingResult.Items == null)
                return new DataSourceResult();
            var items = pagingResult.Items.ToList();
            // The items are already one page, so Kendo must not skip rows again. For example, on
            // page 3 with size 10, the API returns 10 rows; leaving Page at 3 would skip 20 of
            // them and show nothing.
            request.Page = 1;
            var dataSourceResult = items.ToDataSourceResult(request);
            // Total is the API's full count, not the number of rows on this page, so the grid's
            // pager shows every page.
            dataSourceResult.Total = pagingResult.Count;
            return dataSourceResult;
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(int? id)
        {
            var model = new EmpDocumentModel();
            // With an id, the stored document is loaded for editing. Without one, a blank model is
            // pre-filled with the current user's employee code.
            if (id != null)
            {
                var clientCode = CurrentUser.Client.ClientCode.GetValueOrDefault();
                var branchId = CurrentUser.SelectedBranchId;
                var branchName = CurrentUser.SelectedBranch.Name;
                var response = await _apiArchiveService.GetArcEmpDocument(id, clientCode, branchId, branchName);
                // If the load fails, the caller gets a JSON error instead of the form.
                if (!response.IsSucceded)
                    return Json(new { Result = false, ErrorMessage = response.Message });
                model = response.Response;
            }
            else
                model.EmployeeCode = CurrentUser.EmployeeCode.GetValueOrDefault();

            // Ajax calls get the form as a partial for a dialog, and normal navigation gets the
            // full view.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Save(EmpDocumentModel model)
        {
            if (!ModelState.IsValid)
                return Json(new { Result = false, ErrorMessage = GetModelError() });
            try
            {
                model.ClientCode = CurrentUser.Client.ClientCode.GetValueOrDefault();
                model.BranchId = CurrentUser.SelectedBranchId;
                model.BranchName = CurrentUser.SelectedBranch.Name;
                // A non-null DocumentCode means edit; otherwise the model is a new document
                // carrying its files in Attachments.
                if (model.DocumentCode != null)
                {
                    //جلوگیری سند خالی در ویرایش
                    if (!string.IsNullOrEmpty(model.FileName))
                    {
                        // The edit upload is read from the user's own temp folder under
                        // TempArchiveFolder, not the ArcUploadEmpFils folder that bulk import
                        // uses.
                        var sourceFile = CombineInFolder(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName), model.FileName);
                        System.IO.FileInfo file = new System.IO.FileInfo(sourceFile);
                        // The file is read into the model and then deleted, so a file name can be
                        // saved only once.
                        model.Content = System.IO.File.ReadAllBytes(sourceFile);
                        model.FileExtension = System.IO.Path.GetExtension(sourceFile);
                        System.IO.File.Delete(sourceFile);
                    }
                    var response = await _apiArchiveService.EditArcEmpDocument(model, model.DocumentCode);
                    return response.IsSucceded ? Json(new { Result = true, Message = ValidationMessageRes.SaveSuccess }) : Json(new { Result = false, ErrorMessage = response.Message });
                }
                else
                {
                    // Each attachment's FileName must exist in the user's temp folder. If one is
                    // missing, the read throws and the catch below returns the general error
                    // without calling the API.
                    foreach (var attachment in model.Attachments)
                    {
                        var sourceFile = CombineInFolder(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName), attachment.FileName);
                        attachment.Content = System.IO.File.ReadAllBytes(sourceFile);
                        attachment.FileExtension = System.IO.Path.GetExtension(sourceFile);
                        System.IO.File.Delete(sourceFile);

                    }
                    var response = await _apiArchiveService.AddArcEmpDocument(model);
                    return response.IsSucceded ? Json(new { Result = true, Message = ValidationMessageRes.SaveSuccess }) : Json(new { Result = false, ErrorMessage = response.Message });
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and then fall through to the general-error JSON below, so
                // the client always gets Result = false.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, @"Save Employee Document  Error");
            }
            return Json(new { Result = false, ErrorMessage = ValidationMessageRes.GeneralError.ToString() });
        }

        public async Task<ActionResult> SaveImportEmployeefile()
        {
            var model = new EmpDocumentModel();
            // The bulk import screen always targets the current user's employee code and offers
            // the document types returned by the API.
            model.EmployeeCode = CurrentUser.EmployeeCode.GetValueOrDefault();
            var empDocumentType = await _apiArchiveService.GetArcEmpDocumentType();
            ViewBag.EmpDocumentType = empDocumentType.Response != null ? empDocumentType.Response : new List<EmpDocumentTypeModel>();
            return View(model);
        }

        [HttpPost]
        public async Task<ActionResult> SaveImportEmployeefile(EmpDocumentModel model)
        {
            // The batch uses each row's own DocumentTypeCodeString, so the model-level
            // DocumentTypeCode key is dropped from ModelState.
            ModelState.Remove("DocumentTypeCode");
            try
            {
                // The whole batch is rejected if any row has no type chosen, either "0" or null.
                if (model.EmpDocumentModelList.Any(p => p.DocumentTypeCodeString == "0") || model.EmpDocumentModelList.Any(p => p.DocumentTypeCodeString == null))
                    return Json(new { Result = false, ErrorMessage = EmpDocumentRes.DocumentTypeCodeRequired });

                var empDocumentList = model.EmpDocumentModelList;
                int clientCode = CurrentUser.Client.ClientCode.GetValueOrDefault();
                var branchId = CurrentUser.SelectedBranchId;
                var branchName = CurrentUser.SelectedBranch.Name;
                // Each staged file is read and deleted, and its row is stamped with employee,
                // client and branch. The type string becomes an int only after the check above.
                foreach (var empDocument in empDocumentList)
                {
                    var sourceFile = CombineInFolder(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + "ArcUploadEmpFils/" + CurrentUserFolderName), empDocument.FileName);
                    System.IO.FileInfo file = new System.IO.FileInfo(sourceFile);
                    empDocument.Content = System.IO.File.ReadAllBytes(sourceFile);
                    empDocument.FileExtension = System.IO.Path.GetExtension(sourceFile);
                    System.IO.File.Delete(sourceFile);
                    empDocument.EmployeeCode = model.EmployeeCode;
                    empDocument.ClientCode = clientCode;
                    empDocument.BranchId = branchId;
                    empDocument.BranchName = branchName;
                    empDocument.DocumentTypeCode = Convert.ToInt32(empDocument.DocumentTypeCodeString);
                }
                // Path.Combine with an empty second part leaves the folder path unchanged. The
                // whole per-user folder goes, including files never added to the grid.
                var sourceFolder = System.IO.Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + "ArcUploadEmpFils/" + CurrentUserFolderName), "");
                if (System.IO.Directory.Exists(sourceFolder))
                    System.IO.Directory.Delete(sourceFolder, true);

                // The staged list is reset before the API call, so the batch is cleared whether or
                // not the save succeeds.
                EmpDocumentList = new Dictionary<int, EmpDocumentModel>();
                var response = await _apiArchiveService.AddArcEmpDocumentList(empDocumentList);
                return response.IsSucceded ? Json(new { Result = true, Message = ValidationMessageRes.SaveSuccess }) : Json(new { Result = false, ErrorMessage = response.Message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, @"Save Employee Document  Error");
            }
            return Json(new { Result = false, ErrorMessage = ValidationMessageRes.GeneralError.ToString() });
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> Delete(int id)
        {
            try
            {
                var clientCode = CurrentUser.Client.ClientCode.GetValueOrDefault();
                var branchId = CurrentUser.SelectedBranchId;
                var branchName = CurrentUser.SelectedBranch.Name;
                // The delete is sent with the user's client and branch. The API's message is
                // passed back when it refuses.
                var response = await _apiArchiveService.RemoveArcEmpDocument(id, clientCode, branchId, branchName);
                return response.IsSucceded ? Json(new { Result = true, Message = ValidationMessageRes.DeleteSuccess }) : Json(new { Result = false, ErrorMessage = response.Message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, @"Delete Employee Document  Error");
            }
            return Json(new { Result = false, ErrorMessage = ValidationMessageRes.GeneralError.ToString() });
        }

        public async Task<ActionResult> ShowArchiveFile(int documentCode)
        {
            try
            {
                var clientCode = CurrentUser.Client.ClientCode.GetValueOrDefault();
                var branchId = CurrentUser.SelectedBranchId;
                var branchName = CurrentUser.SelectedBranch.Name;
                // Used for in-browser viewing. The same lookup as editing returns the stored bytes
                // with the description and extension.
                var response = await _apiArchiveService.GetArcEmpDocument(documentCode, clientCode, branchId, branchName);
                if (!response.IsSucceded)
                    return Json(new { Result = false, ErrorMessage = response.Message });

                // The download name is the description plus the stored extension, e.g. "Contract"
                // + ".pdf" gives "Contract.pdf". The MIME type is looked up from that name.
                var fileName = response.Response.FileDescription + response.Response.FileExtension;
                // An "inline" disposition asks the browser to display the file rather than save
                // it.
                Response.AppendHeader("content-disposition", "inline; filename=" + fileName);
                return new FileContentResult(response.Response.Content, MimeMapping.GetMimeMapping(fileName));
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, @"Show  File Error");
            }
            // On an exception the response is an empty body, not JSON.
            return Content("");
        }

        public async Task<ActionResult> SaveFile(int documentCode)
        {
            try
            {
                var clientCode = CurrentUser.Client.ClientCode.GetValueOrDefault();
                var branchId = CurrentUser.SelectedBranchId;
                var branchName = CurrentUser.SelectedBranch.Name;
                var response = await _apiArchiveService.GetArcEmpDocument(documentCode, clientCode, branchId, branchName);
                // AllowGet is needed because this action answers GET requests. An empty API
                // message is replaced with a resource text.
                if (!response.IsSucceded)
                    return Json(new { Result = false, ErrorMessage = string.IsNullOrEmpty(response.Message) ? EmpDocumentRes.FailedShowingFile : response.Message }, JsonRequestBehavior.AllowGet);
                string fileName = response.Response.FileDescription + response.Response.FileExtension;
                byte[] fileBytes = response.Response.Content;
                string contentType = MimeMapping.GetMimeMapping(fileName);
                // This File overload sends the name as an attachment, so the browser downloads the
                // file instead of showing it.
                return File(fileBytes, contentType, fileName);
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, @"Show  File Error");
            }
            return Content("");
        }
        public ActionResult AddUploadedFileToGrid(int employeeDocumentType)
        {
            var path = System.IO.Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder ?? ""), "");
            // Bulk uploads land in ArcUploadEmpFils under the user's folder. Each file found there
            // that is not yet staged becomes a row with the chosen document type.
            var sourceFolder = System.IO.Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + "ArcUploadEmpFils/" + CurrentUserFolderName), "");
            if (System.IO.Directory.Exists(sourceFolder))
            {
                System.IO.DirectoryInfo myDirectory = new System.IO.DirectoryInfo(sourceFolder);
                System.IO.FileInfo[] myFileInfo = myDirectory.GetFiles();
                var empDocumentList = EmpDocumentList;
                foreach (var file in myFileInfo)
                {
                    // Rows are matched by file name, so calling this again after more uploads adds
                    // only the new files.
                    var isExist = EmpDocumentList.Where(p => p.Value.FileName == file.Name).Any();
                    if (!isExist)
                        empDocumentList.Add(empDocumentList.Count == 0 ? 1 : empDocumentList.Keys.Max() + 1, new EmpDocumentModel
                        {
                            FileName = file.Name,
                            FileDescription = file.Name.Split('.')[0],
                            DocumentTypeCode = employeeDocumentType,
                            DocumentTypeCodeString = Convert.ToString(employeeDocumentType),
                        });
                }
                // Writing back through the setter stores the list in TempData; without it, a newly
                // created dictionary would be lost.
                EmpDocumentList = empDocumentList;
            }

            return Json(true, JsonRequestBehavior.AllowGet);
        }

        public ActionResult UploadedFiles_Read([DataSourceRequest] DataSourceRequest request)
        {
            // Kendo does the paging, sorting and filtering in memory over all staged rows.
            var result = EmpDocumentList.Select(p => p.Value);
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public JsonResult RemoveUploadedFile(string id)
        {
            // The id is the file name. CombineInFolder keeps it inside the user's upload folder.
            var sourceFile = CombineInFolder(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + "ArcUploadEmpFils/" + CurrentUserFolderName), id);
            System.IO.File.Delete(sourceFile);
            // When no row matches, FirstOrDefault gives key 0. Keys start at 1, so nothing is
            // removed.
            var key = EmpDocumentList.ToList().Where(p => p.Value.FileName == id).Select(p => p.Key).FirstOrDefault();
            if (EmpDocumentList.ContainsKey(key))
                EmpDocumentList.Remove(key);
            return Json(new { success = true }, JsonRequestBehavior.AllowGet);
        }

        public JsonResult EditUploadedFileDescriptionAndType(string fileName, string fileDescription, int documentTypeCode)
        {
            // Expects fileName to match a staged row. The row's Value is changed in place, and the
            // type is stored both as an int and as the string the batch save checks.
            var itemToEdit = EmpDocumentList.ToList().Where(p => p.Value.FileName == fileName).FirstOrDefault();
            itemToEdit.Value.FileDescription = fileDescription;
            itemToEdit.Value.DocumentTypeCode = documentTypeCode;
            itemToEdit.Value.DocumentTypeCodeString = Convert.ToString(documentTypeCode);
            return Json(true, JsonRequestBehavior.AllowGet);
        }

        public JsonResult ClearEmployeeUploadedFileDetail()
        {
            var sourceFolder = System.IO.Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + "ArcUploadEmpFils/" + CurrentUserFolderName), "");
            if (System.IO.Directory.Exists(sourceFolder))
                System.IO.Directory.Delete(sourceFolder, true);
            // Setting null makes the getter return an empty dictionary on the next read.
            EmpDocumentList = null;
            return Json(true, JsonRequestBehavior.AllowGet);
        }
        [SSTPermissionAction(SecurityPrivilegeIDs = new[] { 001270 })]
        public async Task<ActionResult> ArcEmpDocumentTypes()
        {
            // Users without privilege 001270 get the UnAuthorized view.
            if (!CheckAuthorization(001270))
                return View(UnAuthorized);
            var response = await _apiArchiveService.GetArcEmpDocumentType();
            var showDocumentNotAvailable = CommonHelper.CheckAuthorization(009031);
            var result = response.Response;
            // Without privilege 009031, only types marked IsAvailableToEmployee are listed.
            if(!showDocumentNotAvailable)
            {
                result = response.Response.Where(x => x.IsAvailableToEmployee).ToList();
            }
            return PartialView("_ArcEmpDocumentTypes", result);
        }
        public async Task<ActionResult> ArcEmpDocumentsListView(int id)
        {
            if (!CheckAuthorization(001270))
                return View(UnAuthorized);
            var showDocumentNotAvailable = CommonHelper.CheckAuthorization(009031);
            // Lists the current user's own documents of type id. A null response becomes an empty
            // list so the partial always gets a model.
            var response = await _apiArchiveService.GetArcEmpDocument(CurrentUser.EmployeeCode, id, showDocumentNotAvailable);
            var documentsList = response.Response;
            if (documentsList == null)
            {
                documentsList = new List<EmpDocumentModel>();
            }
            return PartialView("_ArcEmpDocumentsListView", documentsList);
        }
        #endregion
        /// <summary>
        /// Resolves fileName under folder and throws if the result leaves it, e.g. "..\x.pdf"
        /// resolves to the parent and is rejected.
        /// </summary>
        private static string CombineInFolder(string folder, string fileName)
        {
            var baseFolder = System.IO.Path.GetFullPath(folder);
            var fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseFolder, fileName));
            // The trailing separator stops a sibling folder from matching, e.g. "C:\t\ab\f" starts
            // with "C:\t\a" but not with "C:\t\a\".
            var prefix = baseFolder.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? baseFolder : baseFolder + System.IO.Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException("File is outside the upload folder.");
            return fullPath;
        }
        public ActionResult UsersTermAndConditionContent()
        {
            return PartialView("_UsersTermAndCondition");
        }
        public ActionResult DetailTermAndCondition(int id)
        {
            // Term-and-condition details are read straight from the repository with the connection
            // string and current language, not through the archive API.
            var reop = new TermAndConditionRepository(ConnectionString, CurrentLanguage);
            TermAndConditionModel model = reop.GetById(id);
            return PartialView(model);
        }
    }


}
