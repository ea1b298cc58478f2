/*
 * Serves a user's file archive over MVC actions: a tree of folders, the files inside them,
 * per-folder group and user privileges, and a folder download as a zip. Every write action first
 * changes the database through the folder, file or tag service inside a `TransactionScope`. It
 * then mirrors the change in physical storage and commits only when both steps succeed. Storage is
 * either Azure or a local directory, chosen once in the constructor and used through
 * `_isAzureWorked`. Folders are stored flat, one directory per folder code, so files live at
 * folder code plus file name. When auditing is enabled, audit records are written on background
 * threads after the commit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using System.Web;
using System.Web.Mvc;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using BLL.Archive; 
using BLL.Archive.Services;
using BLL.Base;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Archive;
using Models.Base;
using SSTArchitectureBase.ExtensionMethods;
using re = Models.Archive.Resources.UsersFilesArchiveRes;
using rv = Models.Base.Resources.ValidationMessageRes;

namespace ERPWeb.Areas.Archive.Controllers
{
    using Models = global::Models;
    public class UsersFilesArchiveController : BaseController
    {
        #region Fields and Constructors

        /// <summary>
        /// Service for folder records, also read for the storage mode and for `OperationResult`
        /// after `Save`, `Remove` and `ChangeFolderParent`.
        /// </summary>
        private readonly IFolderService _folderService;
        /// <summary>
        /// Service for file records. Its `OperationResult` after `Save` or `Remove` is positive on
        /// success; zero or negative values are the failure codes mapped in `SaveFile`.
        /// </summary>
        private readonly IFileService _fileService;
        private readonly ITageService _tageService;
        /// <summary>
        /// Only one of the two storage managers is created, depending on `_isAzureWorked`. Every
        /// storage helper below picks its variant with the same flag, so the other manager is never
        /// touched.
        /// </summary>
        private readonly AzureStorageManagement _azureStorageManagement;
        private readonly LocalStorageManagement _localStorageManagement;
        /// <summary>
        /// Copied once from the folder service, so the storage mode stays fixed for the lifetime of
        /// this controller instance.
        /// </summary>
        private readonly bool _isAzureWorked;

        public UsersFilesArchiveController(IFolderService folderService, IFileService fileService, ITageService tageService)
        {
            _folderService = folderService;
            _fileService = fileService;
            _tageService = tageService;
            _isAzureWorked = _folderService.IsAzureWorked;

            // The Azure manager gets the second-to-last '/' segment of the branch archive folder
            // and the formatted user code. For example, "~/Archive/Branch1/" splits into "~",
            // "Archive", "Branch1" and "", and index 4 − 2 = 2 yields "Branch1". A path without a
            // trailing slash would yield its second-to-last segment instead.
            if (_isAzureWorked)
                _azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, CommonHelper.CurrentUser.SelectedBranch.ArchiveFolder.Split('/')[CommonHelper.CurrentUser.SelectedBranch.ArchiveFolder.Split('/').Length - 2], CommonHelper.CurrentUser.UserCode.ToString(CommonHelper.UserCodeStringFormat));
            else
                _localStorageManagement = new LocalStorageManagement();
        }

        #endregion

        #region Users Folders Archive

        [Audit]
        public ActionResult Index()
        {
            // The archive page needs the `ArchivePage` privilege. Without it, the unauthorized
            // view is rendered instead.
            if (!CheckAuthorization((int)ArchivePrivileges.ArchivePage))
                return View(UnAuthorized);

            // Called only for the `ViewBag` values it sets for this view; the JSON result it
            // returns is discarded here.
            ProgressDetails();

            return View();
        }

        /// <summary>
        /// Fills `ViewBag.Ratio` with the user's used storage as a percentage of their maximum,
        /// rounded to two decimals. Also sets `UserDontHaveMaxStorage` when no maximum is
        /// configured.
        /// </summary>
        public ActionResult ProgressDetails()
        {
            var userCode = base.CurrentUser.UserCode;
            var maxStorageLimit = _fileService.GetMaxStorageForUser(userCode);

            // A zero maximum only flags the view. The division below then throws
            // `DivideByZeroException` for a decimal divisor, and the catch sets the ratio to 0.
            if (maxStorageLimit == 0)
                ViewBag.UserDontHaveMaxStorage = 0;

            try
            {
                decimal totalUserFileSize = _fileService.GetFileSizeForEachUser(userCode);
                // Example: 5,242,880 used against a 10,485,760 maximum gives 0.5 × 100 = 50.00.
                // Multiplying after dividing keeps decimal precision before the rounding below.
                decimal ratio = (totalUserFileSize / maxStorageLimit) * 100;
                ratio = Math.Round(ratio, 2);
                ViewBag.Ratio = ratio;
            }
            catch (Exception)
            {
                ViewBag.Ratio = 0;
            }

            return Json(new { Status = true }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the folder nodes for the tree as JSON. Missing user and creator codes fall back
        /// to the current user, and the config flag `ArcFolderPrivilege` tells the service whether
        /// to filter by folder privileges.
        /// </summary>
        public ActionResult UserFolders_Read([DataSourceRequest] DataSourceRequest request, int? userCode, int? createdByUserId, int? id, int? sortFoldersBy)
        {
            var isPrivilegeEnabled = Convert.ToBoolean(CommonHelper.GetConfigParameter("ArcFolderPrivilege").ConfigValue);
            userCode = userCode ?? CurrentUser.UserCode;
            createdByUserId = createdByUserId ?? CurrentUser.UserCode;
            var allNodes = _folderService.GetAll(userCode.Value, createdByUserId.Value, id, sortFoldersBy, isPrivilegeEnabled);

            // The set of expanded node ids is kept per user code in the application cache by
            // `SaveTreeViewState`. It is restored here so a reloaded tree reopens the same
            // branches.
            var expandedNodes = HttpContext.Cache.Get($"ArchiveTree{userCode}") as List<int>;

            if (expandedNodes != null)
            {
                // Nodes whose id is not in the cached list keep whatever `expanded` value the
                // service returned.
                foreach (var node in allNodes.Where(node => expandedNodes.Any(p => p == node.id)))
                {
                    node.expanded = true;
                }
            }

            return Json(allNodes, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Records that one tree node was expanded or collapsed, under the cache key "ArchiveTree"
        /// plus the user code. The list never holds duplicates, and removing an id that is absent
        /// does nothing.
        /// </summary>
        public ActionResult SaveTreeViewState(int? userCode, int id, bool isExpand)
        {
            userCode = userCode ?? CurrentUser.UserCode;

            string key = $"ArchiveTree{userCode}";
            var expandedNodes = HttpContext.Cache.Get(key) as List<int> ?? new List<int>();

            if (isExpand)
            {
                if (!expandedNodes.Contains(id))
                {
                    expandedNodes.Add(id);
                }
            }
            else
            {
                if (expandedNodes.Contains(id))
                {
                    expandedNodes.Remove(id);
                }
            }

            // Re-inserting replaces the entry and resets its absolute expiry to one day from now,
            // with no sliding renewal. An idle user's tree state is therefore dropped after a day.
            HttpContext.Cache.Remove(key);
            HttpContext.Cache.Insert(key, expandedNodes, null, DateTime.UtcNow.AddDays(1), System.Web.Caching.Cache.NoSlidingExpiration);

            return Json(new { Status = true }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the add or edit form for a folder. A null id means add, which needs `AddFolder`;
        /// otherwise `EditFolder` is needed. Dates are stamped in the client's time zone, with a
        /// Hijri copy alongside.
        /// </summary>
        public ActionResult SaveFolder(int? id, int? parentId)
        {
            var privilegeCode = id == null ? ArchivePrivileges.AddFolder : ArchivePrivileges.EditFolder;
            if (!CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);

            var clientDateTime = GetClientDateTime(DateTime.UtcNow);

            FolderModel model;
            if (id != null)
            {
                model = _folderService.GetById(id.Value, CurrentLanguage);
                model.ModificationDate = clientDateTime;
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
            }
            else
            {
                model = new FolderModel();
                model.CreatedBy = CurrentUser.UserCode;
                model.ParentID = parentId;
                model.CreationDate = clientDateTime;
                model.CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
            }

            // AJAX callers get the form as a partial for a popup; others get the full view.
            return (Request.IsAjaxRequest()) ? PartialView(model) : View(model);
        }

        [HttpPost]
        public async Task<ActionResult> SaveFolder(FolderModel model)
        {
            if (!CheckAuthorization((int)ArchivePrivileges.SaveFolder))
                return View(UnAuthorized);

            if (!ModelState.IsValid)
                return Json(new { Status = false, Message = GetModelError() });

            try
            {
                bool status = false;
                bool isExistPrivilegeGroup = false;
                string message = string.Empty;
                FolderModel oldFolder = null;
                var oldPrivilage = new List<FolderPrivilegeModel>();
                if (model.FolderCode != null)
                    oldFolder = _folderService.GetById(model.FolderCode.Value, CurrentLanguage);

                // Privilege data is processed only when at least one group is posted. The folder's
                // current privileges are loaded first so the audit log can record them as removed.
                if (model.privilegeGroupLst.Count > 0)
                {
                    isExistPrivilegeGroup = true;
                    if (model.FolderCode != null)
                        oldPrivilage = _folderService.GetFolderPrivilegeByFolderCode(model.FolderCode.Value);
                    // Every group not marked for all users must have at least one selected user
                    // with its group code. One failing group sets the message, and the save is
                    // refused before anything is written.
                    model.privilegeGroupLst.Where(x => !x.AllUsers).ToList().ForEach(item =>
                    {
                        var entity = model.privilegeUserLst.Any(x => x.UserGroupCode == item.UserGroupCode);
                        if (!entity)
                            message = re.MsgSelectAtLeatOneUserForGroupsNotAllUsers;
                    });
                    if (!string.IsNullOrEmpty(message))
                        return Json(new { Status = false, Message = message });

                    DateTime clientDateTime = GetClientDateTime(DateTime.UtcNow);
                    // Rows that already have a privilege code are stamped as modified, and new
                    // rows as created, all with the same client time.
                    model.privilegeGroupLst.ForEach(x => 
                    {
                        if (x.FolderPrivilegeCode != null)
                        {
                            x.ModifiedBy = CurrentUser.UserCode;
                            x.ModificationDate = clientDateTime;
                        }
                        else {
                            x.CreatedBy = CurrentUser.UserCode;
                            x.CreationDate = clientDateTime;
                        }
                    }
                    );
                }

                var folderPrivilege = Convert.ToBoolean(CommonHelper.GetConfigParameter("ArcFolderPrivilege").ConfigValue);
                var canAddFolderPrivile = CurrentUser.UserPrivileges.Any(p => p == (int)ArchivePrivileges.AddFolderPrivilege);
                // Privileges are stored only when the archive privilege config flag is on and the
                // current user holds `AddFolderPrivilege`. Both conditions are decided here on the
                // server rather than by the posted model.
                model.AddFolderPrivilege = folderPrivilege && canAddFolderPrivile;

                var transactionOptions = new TransactionOptions()
                {
                    IsolationLevel = IsolationLevel.ReadCommitted,
                    Timeout = TransactionManager.MaximumTimeout
                };
                // Async flow is enabled so the ambient transaction follows the awaited Azure call.
                // Without it, the scope would not be current after the await.
                using (var scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions, TransactionScopeAsyncFlowOption.Enabled))
                {
                    _folderService.Save(model);

                    // A positive result means the folder row was saved. `model.FolderCode` is then
                    // read for the storage directory, so a new folder is expected to carry its
                    // generated code by this point.
                    if (_folderService.OperationResult > 0)
                    {
                        if (_isAzureWorked)
                            await SaveFolderDirectoryAzure(model.FolderCode.GetValueOrDefault());
                        else
                            SaveFolderDirectoryNotAzure(model.FolderCode.GetValueOrDefault());

                        status = true;
                        message = rv.SaveSuccess;
                    }
                    else
                    {
                        // `OperationResult` −1 means a folder with that name already exists; any
                        // other non-positive value is reported as a plain save failure.
                        switch (_folderService.OperationResult)
                        {
                            case -1: message = re.FolderNameAlreadyExist; break;
                            default: message = rv.SaveFailed; break;
                        }
                    }

                    if (status)
                    {
                        // The scope completes only on success. Otherwise disposing it rolls back
                        // the folder save, and the same happens if the storage call throws before
                        // this point.
                        scope.Complete();
                    }
                }

                if (status && AppSettings.AuditingDataEnabled)
                {
                    // Auditing runs only after the commit, so rolled-back saves are never logged.
                    LogDataSaveFolder(model.FolderCode.GetValueOrDefault(), oldFolder);
                }
                 
                if (isExistPrivilegeGroup && status && AppSettings.AuditingDataEnabled)
                {
                    // The privileges are reread after the commit so the log records exactly what
                    // was stored, paired with the list loaded before the save.
                    var newPrivilage = _folderService.GetFolderPrivilegeByFolderCode(model.FolderCode.GetValueOrDefault());
                    LogDataFolderPrivilege(newPrivilage, oldPrivilage);
                }

                return Json(new { Status = status, Message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save Folder Error");
            }

            return Json(new { Status = false, Message = rv.GeneralError });
        }

        /// <summary>
        /// Logs every new privilege row as added and every previous row as deleted, so a privilege
        /// edit appears as a full replacement. The request, user code and connection strings are
        /// captured into locals on the request thread, and the background thread uses only those
        /// copies.
        /// </summary>
        private void LogDataFolderPrivilege(List<FolderPrivilegeModel> newEntityLst, List<FolderPrivilegeModel> oldEntityLst)
        {
            var request = HttpContext.Request;
            var UserCode = CurrentUser.UserCode;
            var ConnectionString = base.ConnectionString;
            var LoggingConnectionString = base.LoggingConnectionString;

            List<Models.Base.LoggingModel> logs = new List<Models.Base.LoggingModel>();

            var thread = new Thread(t =>
            {
                foreach (var entity in newEntityLst)
                {
                    logs.Add(new Models.Base.LoggingModel
                    {
                        NewEntity = entity,
                        Remarks = "Inserting Folder Privilege",
                        RemarksAr = "إضافة صلاحيات المجلد   ",
                        AuditType = Models.Base.AuditTypes.AddNew
                    });
                }

                foreach (var entity in oldEntityLst)
                {
                    logs.Add(new Models.Base.LoggingModel
                    {
                        OldEntity = entity,
                        Remarks = "Deleting Folder Privilege",
                        RemarksAr = "حذف صلاحيات المجلد",
                        AuditType = Models.Base.AuditTypes.Delete
                    });
                }

                LogAsync(request, UserCode, Models.Base.SystemMenus.UsersFilesArchive, logs, ConnectionString, LoggingConnectionString);
            });
            // A background thread does not keep the process alive, so logging never blocks
            // shutdown or the response.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Logs a folder save as an insert when there was no previous record and as an update
        /// otherwise. The new state is read on the request thread, before the thread starts,
        /// because it needs the service and the current language.
        /// </summary>
        private void LogDataSaveFolder(int folderCode, FolderModel oldEntity)
        {
            var request = HttpContext.Request;
            var UserCode = CurrentUser.UserCode;
            var ConnectionString = base.ConnectionString;
            var LoggingConnectionString = base.LoggingConnectionString;
            var newEntity = _folderService.GetById(folderCode, CurrentLanguage);

            var thread = new Thread(t =>
            {
                var loginHistory = new Models.Base.LoggingModel
                {
                    OldEntity = oldEntity,
                    NewEntity = newEntity,
                    Remarks = oldEntity == null ? "Inserting new Folder" : "Updating Folder",
                    RemarksAr = oldEntity == null ? "إضافة مجلد جديد" : "تعديل مجلد",
                    AuditType = oldEntity == null ? Models.Base.AuditTypes.AddNew : Models.Base.AuditTypes.Update,
                };

                LogAsync(request, UserCode, Models.Base.SystemMenus.UsersFilesArchive, new List<Models.Base.LoggingModel>() { loginHistory }, ConnectionString, LoggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Creates the storage folder named by the folder code. `ChangeFolderParent` also calls
        /// this, because folders are stored flat by code.
        /// </summary>
        private async Task SaveFolderDirectoryAzure(int folderCode)
        {
            await _azureStorageManagement.CreateFolder(folderCode.ToString());
        }

        private void SaveFolderDirectoryNotAzure(int folderCode)
        {
            // The local root is the branch archive folder mapped to a physical path, and each
            // folder is a subdirectory named by its code.
            _localStorageManagement.CreateFolder(Server.MapPath(CommonHelper.CurrentUser.SelectedBranch.ArchiveFolder), folderCode.ToString());
        }

        [HttpPost]
        public async Task<ActionResult> DeleteFolder(int id)
        {
            if (!CheckAuthorization((int)ArchivePrivileges.DeleteFolder))
                return View(UnAuthorized);

            try
            {
                bool status = false;

                List<FolderModel> oldFolders = new List<FolderModel>();
                List<FileModel> oldFiles = new List<FileModel>();
                // The folders and files of the subtree are collected before removal, because they
                // can no longer be read afterwards. This happens only when auditing is on.
                if (AppSettings.AuditingDataEnabled)
                    _folderService.GetFolderWithSubFoldersAndSubFiles(id, ref oldFolders, ref oldFiles);

                var transactionOptions = new TransactionOptions()
                {
                    IsolationLevel = IsolationLevel.ReadCommitted,
                    Timeout = TransactionManager.MaximumTimeout
                };
                string message;
                using (var scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions, TransactionScopeAsyncFlowOption.Enabled))
                {
                    var folderFullPath = _folderService.GetFolderCodeFullPath(id);
                    // The child folder codes must also be read before `Remove`, since the storage
                    // directories of all descendants are deleted after the records are gone.
                    var allfolders = _folderService.GetFolderCodeChildren(id);
                    _folderService.Remove(id);

                    if (_folderService.OperationResult > 0)
                    {
                        if (_isAzureWorked)
                            await DeleteFolderDirectoryAzure(id, allfolders);
                        else
                            DeleteFolderDirectoryNotAzure(id, allfolders);

                        status = true;
                        message = rv.DeleteSuccess;
                    }
                    else
                        message = rv.DeleteFailed;

                    // If storage deletion throws, the scope is disposed without completing and the
                    // record removal rolls back. Storage directories already deleted by then stay
                    // deleted.
                    if (status)
                        scope.Complete();
                }

                if (status && AppSettings.AuditingDataEnabled)
                    LogDataDeleteFolder(oldFolders, oldFiles);

                return Json(new { Status = status, Message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Folder Error");
            }

            return Json(new { Status = false, Message = rv.GeneralError });
        }

        /// <summary>
        /// Writes one delete audit entry for every folder and every file in the removed subtree,
        /// all with the same remarks.
        /// </summary>
        private void LogDataDeleteFolder(List<FolderModel> oldFolders, List<FileModel> oldFiles)
        {
            var request = HttpContext.Request;
            var UserCode = CurrentUser.UserCode;
            var ConnectionString = base.ConnectionString;
            var LoggingConnectionString = base.LoggingConnectionString;

            var thread = new Thread(t =>
            {
                var remarks = "Removing Folder";
                var remarksAr = "حذف مجلد";
                var loginHistoryLst = new List<Models.Base.LoggingModel>();
                foreach (var folder in oldFolders)
                {
                    loginHistoryLst.Add(new Models.Base.LoggingModel()
                    {
                        OldEntity = folder,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = Models.Base.AuditTypes.Delete
                    });
                }

                foreach (var file in oldFiles)
                {
                    loginHistoryLst.Add(new Models.Base.LoggingModel()
                    {
                        OldEntity = file,
                        Remarks = remarks,
                        RemarksAr = remarksAr,
                        AuditType = Models.Base.AuditTypes.Delete
                    });
                }

                LogAsync(request, UserCode, Models.Base.SystemMenus.UsersFilesArchive, loginHistoryLst, ConnectionString, LoggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Deletes each descendant's storage folder first and the target folder last. Because the
        /// folders are flat by code, every level must be deleted explicitly.
        /// </summary>
        private async Task DeleteFolderDirectoryAzure(int folderCode, List<int> allfolders)
        {
            foreach (var folder in allfolders)
            {
                await _azureStorageManagement.DeleteFolder(folder.ToString());
            }
            await _azureStorageManagement.DeleteFolder(folderCode.ToString());
        }

        private void DeleteFolderDirectoryNotAzure(int folderCode, List<int> allfolders)
        {
            foreach (var folder in allfolders)
            {
                _localStorageManagement.DeleteFolder(Server.MapPath(CommonHelper.CurrentUser.SelectedBranch.ArchiveFolder), folder.ToString());
            }

            _localStorageManagement.DeleteFolder(Server.MapPath(CommonHelper.CurrentUser.SelectedBranch.ArchiveFolder), folderCode.ToString());
        }

        #endregion

        #region Users Files Archive - Folder Files

        /// <summary>
        /// Lists files of one folder for the grid. Without a folder code it returns an empty list
        /// without calling the service, so the grid is empty until a folder is selected.
        /// </summary>
        public ActionResult FolderFiles_Read([DataSourceRequest] DataSourceRequest request, FileSearch fileSearch)
        {
            var isPrivilegeEnabled = Convert.ToBoolean(CommonHelper.GetConfigParameter("ArcFolderPrivilege").ConfigValue);
            fileSearch.WorkByFolderPrivilege = isPrivilegeEnabled;
            // A creator from the request overrides the current user, letting one user's folders be
            // browsed through another creator code.
            fileSearch.CreatedBy = fileSearch.createdByUserId ?? CurrentUser.UserCode;
            var files = fileSearch.FolderCode == null ? new List<FileModel>() : _fileService.GetFolderFiles(fileSearch);
            return Json(files.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Search grid: it returns results only when `isSearch` is true, so the initial load stays
        /// empty. Unlike `FolderFiles_Read`, the creator here is always the current user.
        /// </summary>
        public ActionResult FolderFilesSearch_Read([DataSourceRequest] DataSourceRequest request, FileSearch fileSearch, bool? isSearch)
        {
            var isPrivilegeEnabled = Convert.ToBoolean(CommonHelper.GetConfigParameter("ArcFolderPrivilege").ConfigValue);
            fileSearch.WorkByFolderPrivilege = isPrivilegeEnabled;
            fileSearch.CreatedBy = CurrentUser.UserCode;

            var files = isSearch != null && isSearch.GetValueOrDefault() ? _fileService.GetFolderFiles(fileSearch) : new List<FileModel>();
            return Json(files.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds a new file model for scanning into a folder, with today's client date as the file
        /// date.
        /// </summary>
        public ActionResult ScanFile(int folderCode)
        {
            if (!CheckAuthorization((int)ArchivePrivileges.ScanFile))
                return View(UnAuthorized);

            var clientDateTime = GetClientDateTime(DateTime.UtcNow);

            var model = new FileModel();
            model.FileDate = clientDateTime.Date;
            model.FolderCode = folderCode;
            model.CreationDate = clientDateTime;
            model.CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);

            return Request.IsAjaxRequest() ? PartialView(model) : View(model);
        }

        /// <summary>
        /// Builds the add or edit form for a file. Add needs `ScanFile` and edit needs `EditFile`.
        /// `isDirectory` and `srcType` only pass through to the view via `ViewBag`.
        /// </summary>
        public ActionResult SaveFile(int? id, int folderCode, bool isDirectory, int srcType)
        {
            var privilegeCode = id == null ? ArchivePrivileges.ScanFile : ArchivePrivileges.EditFile;
            if (!CheckAuthorization((int)privilegeCode))
                return View(UnAuthorized);

            ViewBag.IsDirectory = isDirectory;
            ViewBag.SrcType = srcType;
            FileModel model;
            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
            if (id != null)
            {
                model = _fileService.GetById(id.Value, CurrentLanguage);
                model.ModificationDate = clientDateTime;
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
            }
            else
            {
                model = new FileModel();
                model.FileDate = clientDateTime.Date;
                model.FolderCode = folderCode;
                model.CreationDate = clientDateTime;
                model.CreationDateHijri = DateUtilities.ConvertDateToHijri(clientDateTime);
            }

            return (Request.IsAjaxRequest()) ? PartialView(model) : View(model);
        }

        [HttpPost]
        [JsonFilter(Param = "lstFiles", JsonDataType = typeof(List<FileModel>))]
        public async Task<ActionResult> SaveFile(List<FileModel> lstFiles, List<TageModel> lstTages)
        {
            if (!CheckAuthorization((int)ArchivePrivileges.SaveFile))
                return View(UnAuthorized);

            try
            {
                #region CalculateFileSize

                foreach (var file in lstFiles)
                {
                    // A name that is empty or contains invalid file-name characters rejects the
                    // whole request before anything is written, because the name is later combined
                    // into storage paths.
                    if (!IsPlainFileName(file.FileName))
                        return Json(new { Status = false, Message = rv.SaveFailed });

                    // A size of zero or less is taken from the uploaded temp file. If no such file
                    // exists, the size stays as it was.
                    if (file.FileSize <= 0)
                        GetFileSize(file);

                    // 26,214,400 bytes is 25 × 1024 × 1024. One oversized file rejects the whole
                    // batch.
                    if (file.FileSize > 26214400) return Json(new { Status = false, Message = rv.MsgInvalidFileSize });

                }
                #endregion

                bool status = true;
                string message = string.Empty;
                // Add mode holds only when every file lacks a code; a list mixing new and existing
                // files is handled as an edit. Note that `All` is true for an empty list.
                bool isAddMode = lstFiles.All(p => p.FileCode == null);
                var filesCodes = new List<int?>();
                List<FileModel> oldFiles = null;
                // In edit mode with auditing, the existing records are read before saving so the
                // log can show the before and after state.
                if (!isAddMode && AppSettings.AuditingDataEnabled)
                {
                    filesCodes.AddRange(lstFiles.Select(p => p.FileCode));
                    oldFiles = _fileService.GetFiles(filesCodes);
                }

                var clientDateTime = GetClientDateTime(DateTime.UtcNow);

                var tageCodes = new List<int>();

                var transactionOptions = new TransactionOptions()
                {
                    IsolationLevel = IsolationLevel.ReadCommitted,
                    Timeout = TransactionManager.MaximumTimeout
                };
                using (var scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions, TransactionScopeAsyncFlowOption.Enabled))
                {
                    // New tags are checked against existing tag names using the lower-cased new
                    // name. The first clash stops the loop and blocks the whole save, so none of
                    // the tags are added.
                    if (lstTages != null && lstTages.Count > 0)
                    {
                        var foldersName = _tageService.GetAllTagsName();
                        foreach (var tag in lstTages)
                        {
                            tag.CreatedBy = CurrentUser.UserCode;
                            tag.CreationDate = clientDateTime;

                            if (foldersName.Contains(tag.Name.ToLower()))
                            {
                                status = false;
                                message = re.OneOfNameUsedBeforeValidation;
                                break;
                            }
                        }

                        if (status)
                        {
                            // The codes of the added tags are attached below to every file in this
                            // request.
                            tageCodes = _tageService.AddRangeTages(lstTages);
                        }
                    }

                    if (status)
                    {
                        foreach (var file in lstFiles)
                        {
                            // For edits, the stored record gives the folder the file currently
                            // sits in, which decides whether the physical file must move.
                            var oldFile = file.FileCode == null ? null : _fileService.GetById(file.FileCode.Value, CurrentLanguage);
                            var sourceFolderCode = file.FileCode == null ? null : oldFile?.FolderCode;

                            if (tageCodes != null && tageCodes.Count > 0)
                            {
                                foreach (var tageCode in tageCodes)
                                {
                                    file.Arc_FileTages.Add(new Models.Archive.FileTageModel { TageCode = tageCode });
                                }
                            }

                            // Each file is saved in turn. The first failure ends the loop, and
                            // because the scope is then not completed, files saved before it roll
                            // back too.
                            _fileService.Save(file);

                            if (_fileService.OperationResult <= 0)
                            {
                                // Codes: −1 duplicate file name, −2 the user has no storage
                                // allowance, −3 the allowance is used up, −4 duplicate serial. Any
                                // other non-positive value is a generic failure.
                                switch (_fileService.OperationResult)
                                {
                                    case -1: message = re.FileNameAlreadyExist; break;
                                    case -2: message = re.UserHaveNotAnyStorageSize; break;
                                    case -3: message = re.UserReachedMaxStorageSize; break;
                                    case -4: message = re.FileSerialAlreadyExist; break;
                                    default: message = rv.SaveFailed; break;
                                }

                                status = false;
                                break;
                            }

                            // In add mode the codes are collected after `Save`, so the audit step
                            // can reread the stored records.
                            if (isAddMode && AppSettings.AuditingDataEnabled)
                                filesCodes.Add(file.FileCode);


                            // Edited files are moved or renamed in storage right away, one by one,
                            // inside the transaction.
                            if (!isAddMode)
                            {
                                if (_isAzureWorked)
                                    await SaveFileToFolderAzure(file, sourceFolderCode.GetValueOrDefault(), oldFile);
                                else
                                    SaveFileToFolderNotAzure(file, sourceFolderCode.GetValueOrDefault(), oldFile);
                            }
                        }

                        if (status)
                        {
                            // New files are copied from temp to storage only after every record
                            // has saved. A failed batch therefore leaves its temp uploads in
                            // place.
                            if (isAddMode)
                            {
                                if (_isAzureWorked)
                                    await SaveFileToFolderAzure(lstFiles);
                                else
                                    SaveFileToFolderNotAzure(lstFiles);
                            }

                            message = rv.SaveSuccess;
                        }
                    }

                    if (status)
                        scope.Complete();
                }

                if (status && AppSettings.AuditingDataEnabled)
                    LogDataSaveFile(filesCodes, oldFiles);

                return Json(new { Status = status, Message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Save File Error");
            }

            return Json(new { Status = false, Message = rv.GeneralError });
        }

        /// <summary>
        /// Builds the save audit entries. In edit mode each file code is matched to exactly one old
        /// and one new record and logged as an update; otherwise every reread file is logged as an
        /// insert. The new records are read on the request thread before the background thread
        /// starts.
        /// </summary>
        private void LogDataSaveFile(List<int?> filesCodes, List<FileModel> oldFiles)
        {
            var request = HttpContext.Request;
            var UserCode = CurrentUser.UserCode;
            var ConnectionString = base.ConnectionString;
            var LoggingConnectionString = base.LoggingConnectionString;
            var newFiles = _fileService.GetFiles(filesCodes);

            var thread = new Thread(t =>
            {
                var loginHistoryLst = new List<Models.Base.LoggingModel>();
                if (oldFiles != null)
                {
                    foreach (var fileCode in filesCodes)
                    {
                        var oldEntity = oldFiles.Single(p => p.FileCode == fileCode);
                        var newEntity = newFiles.Single(p => p.FileCode == fileCode);
                        var loginHistory = new Models.Base.LoggingModel
                        {
                            OldEntity = oldEntity,
                            NewEntity = newEntity,
                            Remarks = "Updating File",
                            RemarksAr = "تعديل ملف",
                            AuditType = Models.Base.AuditTypes.Update
                        };
                        loginHistoryLst.Add(loginHistory);
                    }
                }
                else
                {
                    foreach (var file in newFiles)
                    {
                        var loginHistory = new Models.Base.LoggingModel
                        {
                            NewEntity = file,
                            Remarks = "Inserting new File",
                            RemarksAr = "إضافة ملف جديد",
                            AuditType = Models.Base.AuditTypes.AddNew
                        };
                        loginHistoryLst.Add(loginHistory);
                    }
                }


                LogAsync(request, UserCode, Models.Base.SystemMenus.UsersFilesArchive, loginHistoryLst, ConnectionString, LoggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Sets the model's size from the temp upload, at the temp archive folder plus the current
        /// user's folder name plus the file name. `Convert.ToInt32` throws for lengths above
        /// `int.MaxValue`, and that ends the request with the general error.
        /// </summary>
        private void GetFileSize(FileModel model)
        {
            var path = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName), model.FileName);

            if (System.IO.File.Exists(path))
            {
                FileInfo fi = new FileInfo(path);
                model.FileSize = Convert.ToInt32(fi.Length);
            }
        }

        /// <summary>
        /// Copies each temp upload into the local folder named by its folder code and then deletes
        /// the temp file. The upload is consumed, so retrying the same save finds no source.
        /// </summary>
        private void SaveFileToFolderNotAzure(List<FileModel> lstFiles)
        {
            lstFiles.ForEach(model =>
            {
                var sourceFile = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName), model.FileName);
                // The stream is closed before the delete, because Windows refuses to delete a file
                // that is still open.
                var stream = new FileStream(sourceFile, FileMode.Open);
                _localStorageManagement.CreateFile(Server.MapPath(CommonHelper.CurrentUser.SelectedBranch.ArchiveFolder), model.FolderCode.ToString(), model.FileName, stream);
                stream.Close();

                System.IO.File.Delete(sourceFile);
            });
        }

        /// <summary>
        /// Azure counterpart of the local copy: it uploads each temp file under its folder code,
        /// closes it, then deletes it, one file at a time.
        /// </summary>
        private async Task SaveFileToFolderAzure(List<FileModel> lstFiles)
        {
            foreach (var model in lstFiles)
            {
                var sourceFile = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName), model.FileName);
                var stream = new FileStream(sourceFile, FileMode.Open);
                await _azureStorageManagement.CreateFile(model.FolderCode.ToString(), model.FileName, stream);
                stream.Close();

                System.IO.File.Delete(sourceFile);
            }
        }

        /// <summary>
        /// Aligns stored files with an edited record. First it moves the file, under its old name,
        /// when the folder changed. Then it renames the file when the name differs other than by
        /// letter case. For example, old "a.pdf" in folder 5 saved as "b.pdf" in folder 7 moves
        /// 5/a.pdf to 7, then renames it in 7 to b.pdf. "A.pdf" to "a.pdf" renames nothing.
        /// </summary>
        private void SaveFileToFolderNotAzure(FileModel file, int sourceFolderCode, FileModel oldFile = null)
        {
            if (sourceFolderCode != file.FolderCode)
                _localStorageManagement.MoveFile(Server.MapPath(CommonHelper.CurrentUser.SelectedBranch.ArchiveFolder), sourceFolderCode.ToString(), oldFile?.FileName ?? file.FileName, file.FolderCode.ToString());

            // After a move the file sits in the new folder. When the folder did not change, both
            // codes are equal, so either way the rename targets `file.FolderCode`.
            if (oldFile != null && file.FileName.ToLower() != oldFile.FileName.ToLower())
                _localStorageManagement.RenameFile(Server.MapPath(CommonHelper.CurrentUser.SelectedBranch.ArchiveFolder), sourceFolderCode == file.FolderCode ? sourceFolderCode.ToString() : file.FolderCode.ToString(), oldFile.FileName, file.FileName);
        }

        /// <summary>
        /// Same move-then-rename steps as the local variant, against Azure, with the rename in the
        /// file's current folder.
        /// </summary>
        private async Task SaveFileToFolderAzure(FileModel file, int sourceFolderCode, FileModel oldFile = null)
        {
            if (sourceFolderCode != file.FolderCode)
                await _azureStorageManagement.MoveFile(sourceFolderCode.ToString(), oldFile?.FileName ?? file.FileName, file.FolderCode.ToString());

            if (oldFile != null && file.FileName.ToLower() != oldFile.FileName.ToLower())
                await _azureStorageManagement.RenameFile(file.FolderCode.ToString(), oldFile.FileName, file.FileName);
        }

        [HttpPost]
        public async Task<ActionResult> DeleteFile(int id)
        {
            if (!CheckAuthorization((int)ArchivePrivileges.DeleteFile))
            {
                return View(UnAuthorized);
            }

            try
            {
                bool status = false;
                var oldFile = _fileService.GetById(id, CurrentLanguage);

                var transactionOptions = new TransactionOptions()
                {
                    IsolationLevel = IsolationLevel.ReadCommitted,
                    Timeout = TransactionManager.MaximumTimeout
                };
                string message;
                using (var scope = new TransactionScope(TransactionScopeOption.Required, transactionOptions, TransactionScopeAsyncFlowOption.Enabled))
                {
                    _fileService.Remove(id);

                    // A positive result means the row was removed. If the storage delete then
                    // throws, the scope is left incomplete and the removal rolls back.
                    if (_fileService.OperationResult > 0)
                    {
                        if (_isAzureWorked)
                            await DeleteFileFromFolderAzure(oldFile.FolderCode, oldFile.FileName);
                        else
                            DeleteFileFromFolderNotAzure(oldFile.FolderCode, oldFile.FileName);

                        status = true;
                        message = rv.DeleteSuccess;
                    }
                    else
                    {
                        message = rv.DeleteFailed;
                    }

                    if (status)
                    {
                        scope.Complete();
                    }
                }

                if (status && AppSettings.AuditingDataEnabled)
                {
                    LogDataDeleteFile(oldFile);
                }

                return Json(new { Status = status, Message = message });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete File Error");
            }

            return Json(new { Status = false, Message = rv.GeneralError });
        }

        /// <summary>
        /// Logs a single delete entry holding the file record as it was before removal.
        /// </summary>
        private void LogDataDeleteFile(FileModel oldEntity)
        {
            var request = HttpContext.Request;
            var UserCode = CurrentUser.UserCode;
            var ConnectionString = base.ConnectionString;
            var LoggingConnectionString = base.LoggingConnectionString;

            var thread = new Thread(t =>
            {
                var remarks = "Removing File";
                var remarksAr = "حذف ملف";
                var loginHistoryLst = new List<Models.Base.LoggingModel>();
                loginHistoryLst.Add(new Models.Base.LoggingModel()
                {
                    OldEntity = oldEntity,
                    Remarks = remarks,
                    RemarksAr = remarksAr,
                    AuditType = Models.Base.AuditTypes.Delete
                });

                LogAsync(request, UserCode, Models.Base.SystemMenus.UsersFilesArchive, loginHistoryLst, ConnectionString, LoggingConnectionString);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        private async Task DeleteFileFromFolderAzure(int folderCode, string fileName)
        {
            await _azureStorageManagement.DeleteFile(folderCode.ToString(), fileName);
        }

        private void DeleteFileFromFolderNotAzure(int folderCode, string fileName)
        {
            _localStorageManagement.DeleteFile(Server.MapPath(CommonHelper.CurrentUser.SelectedBranch.ArchiveFolder), folderCode.ToString(), fileName);
        }

        /// <summary>
        /// Streams a stored file inline, with a MIME type taken from its extension. An invalid name
        /// or any failure returns empty content, and failures are written to the error log.
        /// </summary>
        public async Task<ActionResult> ShowArchiveFile(int userCode, int folderCode, string fileName)
        {
            try
            {
                if (!IsPlainFileName(fileName))
                    return Content(string.Empty);

                var content = _isAzureWorked ? await ReadArchiveFileAzure(folderCode, fileName) : ReadArchiveFileNotAzure(folderCode, fileName);

                Response.AppendHeader("content-disposition", "inline; filename=" + fileName);
                return new FileContentResult(content, MimeMapping.GetMimeMapping(fileName));
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Show Archive File Error");
            }

            return Content(string.Empty);
        }

        /// <summary>
        /// Accepts only a bare file name: not blank, free of invalid file-name characters (which
        /// include the path separators on Windows), and not "." or "..". For example, "report.pdf"
        /// passes while "../report.pdf" and "a\b.pdf" fail.
        /// </summary>
        private static bool IsPlainFileName(string fileName)
        {
            return !string.IsNullOrWhiteSpace(fileName)
                && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && fileName != "."
                && fileName != "..";
        }

        /// <summary>
        /// Reads the file's bytes from Azure storage under the folder code.
        /// </summary>
        private async Task<byte[]> ReadArchiveFileAzure(int folderCode, string fileName)
        {
            var res = await _azureStorageManagement.ReadFile(folderCode.ToString(), fileName);
            return res;
        }

        /// <summary>
        /// Reads the file's bytes from the local archive root under the folder-code subdirectory.
        /// </summary>
        private byte[] ReadArchiveFileNotAzure(int folderCode, string fileName)
        {
            var res = _localStorageManagement.ReadFile(Server.MapPath(CommonHelper.CurrentUser.SelectedBranch.ArchiveFolder), folderCode.ToString(), fileName);
            return res;
        }

        /// <summary>
        /// Returns the folder's name path from the service, for display beside its files.
        /// </summary>
        public ActionResult FileDetails(int folderCode)
        {
            var detail = _folderService.GetFolderNameFullPath(folderCode);
            return Json(new { Detail = detail }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Moves a folder under a new parent. A folder cannot be its own parent. Because storage is
        /// keyed by folder code and not by path, only the folder's directory is ensured to exist
        /// and no files are moved. This runs without a transaction scope.
        /// </summary>
        public async Task<ActionResult> ChangeFolderParent(int folderCode, int newParentCode)
        {
            if (!CheckAuthorization((int)ArchivePrivileges.EditFolder))
                return View(UnAuthorized);

            if (folderCode == newParentCode)
                return Json(new { Status = false, Message = re.MsgParentProblem }, JsonRequestBehavior.AllowGet);

            var oldFolder = _folderService.GetById(folderCode, CurrentLanguage);
            _folderService.ChangeFolderParent(folderCode, newParentCode);

            if (_folderService.OperationResult <= 0)
                return Json(new { Status = false, Message = rv.SaveFailed }, JsonRequestBehavior.AllowGet);

            if (_isAzureWorked)
                await SaveFolderDirectoryAzure(folderCode);
            else
                SaveFolderDirectoryNotAzure(folderCode);

            // `oldFolder` is never null here, so the save log records this as an update.
            if (_folderService.OperationResult > 0 && AppSettings.AuditingDataEnabled)
                LogDataSaveFolder(folderCode, oldFolder);

            return Json(new { Status = true }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Recursively copies a folder subtree into the user's compress area, recreating folder
        /// names as nested directories. `destPath` grows by one name per level: a "Docs" folder
        /// gets "\Docs", and its child "2020" gets "\Docs\2020". Files come from Azure or from the
        /// local archive at user code, folder code and file name.
        /// </summary>
        private void CopyFolder(int folderCode, string destPath = "")
        {
            var archiveDir = Server.MapPath(CommonHelper.CurrentUser.SelectedBranch.ArchiveFolder) + "\\" + CommonHelper.CurrentUser.UserCode.ToString(CommonHelper.UserCodeStringFormat);
            var archiveCompressDir = Server.MapPath(CommonHelper.CurrentUser.SelectedBranch.ArchiveCompressFolder) + "\\" + CommonHelper.CurrentUser.UserCode.ToString(CommonHelper.UserCodeStringFormat);
            var folder = _folderService.GetById(folderCode);

            destPath = destPath + "\\" + folder.FolderName;
            var directory = new DirectoryInfo(archiveCompressDir + "\\" + destPath);
            // `CreateDirectory` also creates any missing parents, including the user's compress
            // root.
            Directory.CreateDirectory(directory.FullName);
            var files = _fileService.GetByFolderCode(folder.FolderCode.GetValueOrDefault());

            if (_isAzureWorked)
                files.ForEach(p =>
                {
                    // The Azure read is awaited synchronously on a pool thread, because this
                    // recursive method is not async.
                    var fileContent = Task.Run(() => ReadArchiveFileAzure(folderCode, p.FileName)).GetAwaiter().GetResult();
                    var fileStream = new FileStream(directory.FullName + "\\" + p.FileName, FileMode.Create);
                    fileStream.Write(fileContent, 0, fileContent.Length);
                    fileStream.Close();
                });
            else
                files.ForEach(p =>
                {
                    var sourceFile = new FileInfo(string.Format("{0}\\{1}\\{2}", archiveDir, folder.FolderCode, p.FileName));
                    // `CopyTo` without overwrite throws if the target exists. `CompressDirectory`
                    // clears the compress area first so a repeat download does not collide with
                    // earlier copies.
                    sourceFile.CopyTo(directory.FullName + "\\" + p.FileName); 
                });

            var childs = _folderService.GetByParentID(folder.FolderCode.GetValueOrDefault());

            childs.ForEach(p =>
            {
                CopyFolder(p.FolderCode.GetValueOrDefault(), destPath);
            });
        }

        /// <summary>
        /// Recursively empties and removes a directory: files first, then subdirectories, then the
        /// directory itself, which must be empty to be deleted. An empty argument targets the
        /// user's compress root; otherwise the argument is a full path. A missing directory is
        /// skipped.
        /// </summary>
        private void DeleteOldCompressedFolder(string destPath = "")
        {
            var archiveCompressDir = Server.MapPath(CommonHelper.CurrentUser.SelectedBranch.ArchiveCompressFolder) + "\\" + CommonHelper.CurrentUser.UserCode.ToString(CommonHelper.UserCodeStringFormat);

            var directory = new DirectoryInfo(string.IsNullOrEmpty(destPath) ? archiveCompressDir + "\\" + destPath : destPath);
            if (!directory.Exists)
                return;

            var files = directory.GetFiles().ToList();
            files.ForEach(p => p.Delete());

            var childs = directory.GetDirectories().ToList();

            childs.ForEach(p =>
            {
                DeleteOldCompressedFolder(p.FullName);
            });

            directory.Delete();
        }

        /// <summary>
        /// Builds and returns a zip of a folder subtree. It clears the user's compress area, copies
        /// the subtree there by folder names, zips the top folder to a sibling ".zip", and sends
        /// the bytes inline. Any failure is logged and answered with empty content.
        /// </summary>
        public ActionResult CompressDirectory(int folderCode)
        {
            try
            {
                var archiveCompressDir = Server.MapPath(CommonHelper.CurrentUser.SelectedBranch.ArchiveCompressFolder) + "\\" + CommonHelper.CurrentUser.UserCode.ToString(CommonHelper.UserCodeStringFormat);
                var selectedFolder = _folderService.GetById(folderCode);

                // The old copy and the old zip are removed first, because both the file copies and
                // `ZipFile.CreateFromDirectory` throw when their targets already exist.
                DeleteOldCompressedFolder("");
                CopyFolder(folderCode, "");

                // `CopyFolder` places the selected folder directly under the compress root by its
                // name, so this path matches the directory it created.
                var selectedFolderFullSourcePath = archiveCompressDir + "\\" + selectedFolder.FolderName;

                ZipFile.CreateFromDirectory(selectedFolderFullSourcePath, selectedFolderFullSourcePath + ".zip");

                var file = new FileInfo(selectedFolderFullSourcePath + ".zip");
                var stream = new FileStream(file.FullName, FileMode.Open);
                // The whole zip is read into memory before it is returned, so the stream can be
                // closed before the response is written.
                var content = stream.ToArray();
                stream.Close();

                Response.AppendHeader("content-disposition", "inline; filename=" + file.Name);
                return new FileContentResult(content, MimeMapping.GetMimeMapping(file.Name));
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Download Archive Folder Error");
            }

            return Content(string.Empty);
        }

        /// <summary>
        /// Returns the privilege groups of a folder only when the archive privilege flag is on and
        /// the current user holds `AddFolderPrivilege`; otherwise it returns an empty grid.
        /// </summary>
        public ActionResult FolderPrivilegeGroup_Read([DataSourceRequest] DataSourceRequest request, int? folderCode)
        {
            var isPrivilegeEnabled = Convert.ToBoolean(CommonHelper.GetConfigParameter("ArcFolderPrivilege").ConfigValue);
            var canAddFolderPrivile = CurrentUser.UserPrivileges.Any(p => p == (int)ArchivePrivileges.AddFolderPrivilege);
            if (!isPrivilegeEnabled || !canAddFolderPrivile)
                return Json(new List<FolderPrivilegeModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            var groups = _fileService.GetFolderPrivilegeGroup(folderCode, CurrentLanguage);
            return Json(groups.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns users for the selected groups of a folder. It gives an empty grid when no group
        /// is selected or under the same flag and privilege conditions as the group grid.
        /// </summary>
        public ActionResult FolderPrivilegeUser_Read([DataSourceRequest] DataSourceRequest request, List<int> groupCodeLst, int? folderCode)
        {
            if (groupCodeLst == null || groupCodeLst.Count == 0)
                return Json(new List<FolderPrivilegeDetailModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            var isPrivilegeEnabled = Convert.ToBoolean(CommonHelper.GetConfigParameter("ArcFolderPrivilege").ConfigValue);
            var canAddFolderPrivile = CurrentUser.UserPrivileges.Any(p => p == (int)ArchivePrivileges.AddFolderPrivilege);
            if (!isPrivilegeEnabled || !canAddFolderPrivile)
                return Json(new List<FolderPrivilegeDetailModel>().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
            var users = _fileService.GetFolderPrivilegeUser(groupCodeLst, folderCode, CurrentLanguage);
            return Json(users.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        #endregion
    }
}
