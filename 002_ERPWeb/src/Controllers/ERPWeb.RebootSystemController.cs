/*
 * Serves admin endpoints that wipe one module's data and its branch upload folders, plus repair
 * routines that renumber vacation request units and move or rename attachment folders on disk.
 * RebootModule picks a deletion path from the module code inside one transaction scope, deletes
 * folders only after the repository reports rows removed, and commits only when a result flag is
 * set. The repair routines read rows through repositories and build source and target paths with
 * Server.MapPath and zero-padded numbers. They then copy, move or delete files and write new
 * numbers or flags back. Folder roots come from the selected branch on the shared helper.
 */
using BLL.AdminComm;
using BLL.Appraisal.AppServices;
using BLL.Archive.Services;
using BLL.Common;
using BLL.Recruitment.Services;
using BLL.WorkFlow;
using Models.Archive;
using Models.Base.Resources;
using Models.Common;
using Models.WorkFlow;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Transactions;
using System.Web.Mvc;
using static BLL.Base.LogInterface;

namespace ERPWeb.Controllers
{
    using Models = global::Models;
    public class RebootSystemController : BaseController
    {
        #region Fields
        /// <summary>
        /// Used only by RebootModule's Recruitment path, which reads its OperationResult after
        /// DeleteAllRecruitJobs.
        /// </summary>
        private readonly BLL.Recruitment.Services.IRecruitJobService _recruitJobervice;
        /// <summary>
        /// Used by RebootModule's Appraisal path, which treats a return value above zero as
        /// success.
        /// </summary>
        private readonly DeleteAppraisalDomainService _DeleteAppraisalDomainService;
        /// <summary>
        /// Supplies the folder codes that RenameFolderArchiveRec uses as new directory names.
        /// </summary>
        private readonly IFolderService _folderService;
        /// <summary>
        /// Reset to zero for each top-level archive folder in ReallocateArchiveFileSystem and
        /// raised once per directory handled. After the run it holds the count for the last folder
        /// processed.
        /// </summary>
        int counterBig;
        #endregion

        #region Constructors
        /// <summary>
        /// Only jobService is checked for null. The appraisal and folder services are stored as
        /// given.
        /// </summary>
        public RebootSystemController(
            BLL.Recruitment.Services.IRecruitJobService jobService, DeleteAppraisalDomainService deleteAppraisalDomainService, IFolderService folderService)
        {
            if (jobService == null)
            {
                throw new ArgumentNullException("jobService");
            }
            _recruitJobervice = jobService;
            _DeleteAppraisalDomainService = deleteAppraisalDomainService;
            _folderService = folderService;
        }
        #endregion

        /// <summary>
        /// Passes the current user from the shared helper as the view model.
        /// </summary>
        public ActionResult GetToken()
        {
            return View(ERPWeb.Helper.CommonHelper.CurrentUser);
        }

        #region Action Methods
        [Audit]
        public ActionResult Index()
        {
            // Unauthorized callers get the UnAuthorized view instead of the module list.
            if (!this.CheckAuthorization(
                 (int)App_Authorization.RebootSystem))
                return View(this.UnAuthorized);

            AppModuleRepository appModuleRepository
                = new AppModuleRepository(this.ConnectionString, this.CurrentLanguage);

            // The full module list is put in ViewBag so the view can offer one module per reboot.
            List<AppModuleModel> AppModules = appModuleRepository.GetAll();

            ViewBag.AppModules = AppModules;
            return View();
        }

        /// <summary>
        /// Returns JSON of the form { result, message }. An unknown appModuleCode matches no
        /// branch, so result stays false and SaveFailed is returned unless deleteUsers is set.
        /// </summary>
        [HttpPost]
        public ActionResult RebootModule(int appModuleCode, bool deleteUsers)
        {
            // This action checks a literal permission code, while Index checks the RebootSystem
            // enum value.
            if (!this.CheckAuthorization(1057))
            {
                return View(this.UnAuthorized);
            }
            string message;
            bool result = false;
            // Shared by the branches below. Each branch adds only its own folders and then walks
            // the whole list.
            ArrayList folderToDelete = new ArrayList();
            // A null or empty branch folder is skipped, since an empty path would make MapPath
            // resolve to the application root.
            void AddBranchFolder(string folder)
            {
                if (!string.IsNullOrWhiteSpace(folder))
                    folderToDelete.Add(Server.MapPath(folder));
            }
            string operationMessage = "";

            try
            {
                // The 60-minute timeout allows long bulk deletes. If Complete is never called, for
                // example on an exception, the database work in the scope rolls back. Directory
                // deletions are file system calls and are not part of the transaction.
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption.Required, new TimeSpan(0, 60, 0)))
                {
                    BLL.Common.RebootApiDatatRepository rebootApiDatatRepository = new BLL.Common.RebootApiDatatRepository(ConnectionString);
                    if (appModuleCode == (int)Models.Base.AppModule.AdminComm)
                    {
                        TransactionRepository transactionService =
                       new TransactionRepository(
                           this.ConnectionString,
                           this.CurrentLanguage);
                        transactionService.DeleteAllTransactions();

                        // The four AdminComm folders are removed only when rows were actually
                        // deleted. A zero result leaves files in place and result false.
                        if (transactionService.OperationResult > 0)
                        {
                            AddBranchFolder(ERPWeb.Helper.CommonHelper.SelectedBranch.AdminCommDecisionFolder);
                            AddBranchFolder(ERPWeb.Helper.CommonHelper.SelectedBranch.AdminCommEmpTransactionFolder);
                            AddBranchFolder(ERPWeb.Helper.CommonHelper.SelectedBranch.AdminCommTransactionFolder);
                            AddBranchFolder(ERPWeb.Helper.CommonHelper.SelectedBranch.AdminCommTransactionReplyFolder);

                            foreach (var folderpath in folderToDelete)
                            {
                                // Missing folders are skipped, so a branch folder that was never
                                // created does not raise an error.
                                if (Directory.Exists(folderpath.ToString()))
                                {
                                    Directory.Delete(folderpath.ToString(), true);
                                }
                            }
                            result = true;
                        }

                    }
                    else if (appModuleCode == (int)Models.Base.AppModule.Recruitment)
                    {
                        this._recruitJobervice.DeleteAllRecruitJobs();
                        if (this._recruitJobervice.OperationResult > 0)
                        {
                            // This path is fixed rather than taken from the branch settings, so it
                            // is deleted regardless of the selected branch.
                            folderToDelete.Add(Server.MapPath("~/Archive/RecruitEmployee/"));
                            foreach (var folderpath in folderToDelete)
                            {
                                if (Directory.Exists(folderpath.ToString()))
                                {
                                    Directory.Delete(folderpath.ToString(), true);
                                }
                            }
                            result = true;
                        }
                    }
                    else if (appModuleCode == (int)Models.Base.AppModule.WorkFlow)
                    {
                        RebootWorkflowDatatRepository rebootWorkflowDatatRepository = new RebootWorkflowDatatRepository(
                           this.ConnectionString, this.CurrentLanguage);
                        // operationMessage is filled through ref. Whenever it is not empty it
                        // replaces the standard success text in the final message.
                        rebootWorkflowDatatRepository.DeleteAllWorkflowData(ref operationMessage);

                        if (rebootWorkflowDatatRepository.OperationResult > 0)
                        {
                            AddBranchFolder(ERPWeb.Helper.CommonHelper.SelectedBranch.WorkFlowFolder);

                            foreach (var folderpath in folderToDelete)
                            {
                                if (Directory.Exists(folderpath.ToString()))
                                {
                                    Directory.Delete(folderpath.ToString(), true);
                                }
                            }

                            // OperationResult 2 counts as success here, since any value above zero
                            // enters this block.
                            if (rebootWorkflowDatatRepository.OperationResult == 2)
                            {
                                message = operationMessage;
                            }
                            result = true;
                        }
                    }
                    else if (appModuleCode == (int)Models.Base.AppModule.Appraisal)
                    {
                        var appraisalDeleted = _DeleteAppraisalDomainService.DeleteAllAppraisal();
                        if (appraisalDeleted > 0)
                        {
                            AddBranchFolder(ERPWeb.Helper.CommonHelper.SelectedBranch.AppraisalFolder);
                            foreach (var folderpath in folderToDelete)
                            {
                                if (Directory.Exists(folderpath.ToString()))
                                {
                                    Directory.Delete(folderpath.ToString(), true);
                                }
                            }
                            result = true;
                        }

                    }
                    else if (appModuleCode == (int)Models.Base.AppModule.Inventory)
                    {
                        // Inventory and Budget remove only database rows. No folders are added for
                        // them.
                        var inventoryDataDeleted = rebootApiDatatRepository.DeleteApiInventoryData();
                        if (inventoryDataDeleted > 0)
                        {
                            result = true;
                        }
                    }

                    else if (appModuleCode == (int)Models.Base.AppModule.Budget)
                    {
                        var rowsDeleted = rebootApiDatatRepository.DeleteApiBudgetData();
                        if (rowsDeleted > 0)
                        {
                            result = true;
                        }
                    }
                    // Setting result here makes the scope commit even when the module delete above
                    // removed nothing. Module and user deletions then commit together.
                    if (deleteUsers)
                    {
                        SecurityUserRepository securityUserRepository =
                        new SecurityUserRepository(this.ConnectionString,
                            this.CurrentLanguage);
                        securityUserRepository.DeleteAllSecurityUser();
                        result = true;
                    }

                    if (result)
                    {
                        transactionScope.Complete();
                        // The repository message takes priority over the generic success text when
                        // one was produced.
                        message = string.IsNullOrEmpty(operationMessage) ? ValidationMessageRes.RebootSystemSavedSuccess : operationMessage;
                    }
                    else
                    {
                        message = ValidationMessageRes.SaveFailed;
                    }
                    return Json(new { result, message });
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed. The caller gets GeneralError, and the
                // undisposed-complete scope has already rolled back database changes.
                WriteLog(ex.ToString(), LogCategory.Exception, "Reboot System Error", false);
            }
            return Json(new { result = false, message = ValidationMessageRes.GeneralError });
        }

        public ActionResult FixIssues()
        {
            // Both repair endpoints are gated on IsSST rather than a permission code.
            if (!CurrentUser.IsSST)
            {
                return View(this.UnAuthorized);
            }
            return View();
        }

        [HttpPost]
        public ActionResult TryFixIssues()
        {
            if (!CurrentUser.IsSST)
            {
                return View(this.UnAuthorized);
            }


            try
            {
                // Runs only the unit-number repair. No transaction scope wraps it, so rows and
                // files handled before an exception stay changed.
                FixUnitNumberIssues();


                return Json(new { result = true, message = ValidationMessageRes.SaveSuccess });
            }
            catch (Exception ex)
            {
                WriteLog(ex.ToString(), LogCategory.Exception, "Fix Issues Error", false);
            }
            return Json(new { result = false, message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Searches only the immediate subdirectories of targetDirectory, not deeper levels and not
        /// the directory itself. It returns the first exact full-path match, or an empty string
        /// when none is found. The match is a plain string comparison, so the file name's casing
        /// must match the file on disk.
        /// </summary>
        public string ProcessDirectory(string targetDirectory, string vacationFileNmae)
        {
            string[] subdirectoryEntries = Directory.GetDirectories(targetDirectory);

            foreach (string subdirectory in subdirectoryEntries)
            {
                // Building the expected path the same way Directory.GetFiles reports entries lets
                // the comparison below work on whole paths.
                var file = Path.Combine(subdirectory, vacationFileNmae);
                string[] fileEntries = Directory.GetFiles(subdirectory);
                foreach (string fileName in fileEntries)
                {
                    if (file == fileName)
                        return fileName;
                }
            }
            return "";
        }

        /// <summary>
        /// Uses the config parameter of the same name as a one-shot switch. When it reads true, it
        /// is set to false first and a batch renumbering runs. Later calls then take the
        /// FixUnitNumberIssues path. Convert.ToBoolean accepts only "true" or "false" in any casing
        /// and throws otherwise.
        /// </summary>
        private void FixVacationUnitNoAndFiles()
        {
            ConfigParameterRepository cpRepo = new ConfigParameterRepository(ConnectionString, CurrentLanguage);
            var neededToBeChecked = cpRepo.GetById("FixVacationUnitNoAndFiles");
            if (!Convert.ToBoolean(neededToBeChecked.ConfigValue))
                FixUnitNumberIssues();
            else
            {
                neededToBeChecked.ConfigValue = "false";
                // The flag is saved before the work starts and outside any scope, so it stays
                // false even if the renumbering below fails.
                cpRepo.Edit(neededToBeChecked);
                try
                {
                    CombinedVacationsRequestRepository cvrep = new CombinedVacationsRequestRepository(this.ConnectionString, this.CurrentLanguage);
                    // Distinct ascending unit numbers. For example, [1, 2, 5, 9] keeps 1 and 2,
                    // while 5 becomes 3 and 9 becomes 4.
                    List<double> allUnitNumber = cvrep.GetAll().OrderBy(x => x.UnitNumber).Select(x => x.UnitNumber).Distinct().ToList();
                    double loppNo = 1;
                    string wf = ERPWeb.Helper.CommonHelper.SelectedBranch.WorkFlowFolder;
                    // Loads all rows for every unit in one call. The loop then filters this list
                    // in memory instead of querying per unit.
                    var allUnitVacations = cvrep.GetVacationsByUnitNumberLst(allUnitNumber);
                    foreach (var unitNumber in allUnitNumber)
                    {
                        if (unitNumber == loppNo)
                        {
                            loppNo++;
                            continue;
                        }


                        // Each renumbered unit gets its own scope, so one unit's row edits commit
                        // or roll back independently of the others.
                        using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required))
                        {

                            var requestDetails = allUnitVacations.Where(x => x.UnitNumber == unitNumber).ToList();
                            // Every row of the unit gets the same new number before any of them is
                            // saved.
                            requestDetails.ForEach(x => x.UnitNumber = loppNo);
                            requestDetails.ForEach(x => cvrep.Edit(x));
                            bool sentRequet = false;
                            try
                            {
                                // Only units that have some file name take the copy path. Their
                                // scope completes inside the try, so an exception while copying
                                // leaves that unit's edits uncommitted.
                                if (requestDetails.Any(x => !string.IsNullOrEmpty(x.FileName)))
                                {
                                    sentRequet = true;
                                    // Only the first row's file name is copied, even if other rows
                                    // in the unit name different files.
                                    var requestFileName = requestDetails.FirstOrDefault().FileName;
                                    // Copies of the file are kept under OldFiles in a folder named
                                    // by the old unit number, padded to seven digits, for example
                                    // 5 becomes "0000005".
                                    var srcDirBeforeOldFiles = Path.Combine(Server.MapPath($"{wf}/{(int)AttachedModule.WorkFlow:000}/OldFiles/"), unitNumber.ToString("0000000"));
                                    var srcDir = Path.Combine(Server.MapPath($"{wf}/{(int)AttachedModule.WorkFlow:000}/"), unitNumber.ToString("0000000"));
                                    var destDir = Path.Combine(Server.MapPath($"{wf}/{(int)AttachedModule.WorkFlow:000}/"), loppNo.ToString("0000000"));
                                    var destFilePath = Path.Combine(destDir, requestFileName);
                                    var destFilePathAfterOldFiles = Path.Combine(srcDirBeforeOldFiles, requestFileName);
                                    var srcFilePath = Path.Combine(srcDir, requestFileName);
                                    if (System.IO.File.Exists(srcFilePath))
                                    {

                                        if (!Directory.Exists(destDir))
                                            Directory.CreateDirectory(destDir);
                                        // The source file is copied with overwrite, not moved, so
                                        // the old unit folder keeps its file on this path.
                                        System.IO.File.Copy(srcFilePath, destFilePath, true);
                                        if (!Directory.Exists(srcDirBeforeOldFiles))
                                            Directory.CreateDirectory(srcDirBeforeOldFiles);
                                        System.IO.File.Copy(srcFilePath, destFilePathAfterOldFiles, true);
                                    }
                                    ts.Complete();
                                }
                            }
                            catch (Exception)
                            {
                            }
                            // Units without any file name complete here, since the try block never
                            // reached Complete for them.
                            if (!sentRequet)
                                ts.Complete();
                            // The counter advances even when the unit's scope was not completed.
                            loppNo++;
                        }
                    }
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Renumbers vacation request units to a gap-free sequence starting at 1, moving each
        /// unit's attachment files to the folder of its new number. Because the list is ascending
        /// and distinct, loppNo never exceeds the current unit number. Each target number was
        /// already vacated by an earlier unit, so no two units end up sharing one. For example, [1,
        /// 3, 4] leaves 1, turns 3 into 2 and then 4 into 3. A fractional unit such as 2.5 never
        /// equals the counter and is always renumbered.
        /// </summary>
        private void FixUnitNumberIssues()
        {
            string wf = ERPWeb.Helper.CommonHelper.SelectedBranch.WorkFlowFolder;
            CombinedVacationsRequestRepository cvrep = new CombinedVacationsRequestRepository(this.ConnectionString, this.CurrentLanguage);
            List<double> allUnitNumber = cvrep.GetAll().OrderBy(x => x.UnitNumber).Select(x => x.UnitNumber).Distinct().ToList();
            double loppNo = 1;
            // An empty table leaves nothing to do and loppNo is unused.
            if (allUnitNumber.Count > 0)
            {
                foreach (var unitNumber in allUnitNumber)
                {
                    // Rows are reloaded per unit, so numbers written in earlier iterations are
                    // already in the database.
                    var requestDetails = cvrep.GetVacationsByUnitNumber(unitNumber).ToList();
                    // This check runs per unit, so all rows of a unit share one new number.
                    if (unitNumber == loppNo)
                    {
                        loppNo++;
                        continue;
                    }
                    foreach (var deatil in requestDetails)
                    {

                        if (!string.IsNullOrEmpty(deatil.FileName))
                        {
                            var requestFileName = deatil.FileName;
                            // Besides the new folder, each file is also copied under OldFiles in
                            // the old-number folder before the source is deleted. The padded
                            // folder names use seven digits, and the module segment three digits.
                            var srcDirBeforeOldFiles = Path.Combine(Server.MapPath($"{wf}/{(int)AttachedModule.WorkFlow:000}/OldFiles/"), unitNumber.ToString("0000000"));
                            var srcDir = Path.Combine(Server.MapPath($"{wf}/{(int)AttachedModule.WorkFlow:000}/"), unitNumber.ToString("0000000"));
                            var destDir = Path.Combine(Server.MapPath($"{wf}/{(int)AttachedModule.WorkFlow:000}/"), loppNo.ToString("0000000"));
                            var destFilePath = Path.Combine(destDir, requestFileName);
                            var srcFilePath = Path.Combine(srcDir, requestFileName);
                            var destFilePathAfterOldFiles = Path.Combine(srcDirBeforeOldFiles, requestFileName);
                            if (System.IO.File.Exists(srcFilePath))
                            {

                                if (!Directory.Exists(destDir))
                                    Directory.CreateDirectory(destDir);
                                // Overwrite is allowed, since the target folder may already hold a
                                // file of the same name from an earlier unit or run.
                                System.IO.File.Copy(srcFilePath, destFilePath, true);
                                if (!Directory.Exists(srcDirBeforeOldFiles))
                                    Directory.CreateDirectory(srcDirBeforeOldFiles);
                                System.IO.File.Copy(srcFilePath, destFilePathAfterOldFiles, true);
                                System.IO.File.Delete(srcFilePath);
                                // The old folder is removed only once no other files remain in it.
                                if (!Directory.EnumerateFileSystemEntries(srcDir).Any())
                                    Directory.Delete(srcDir);
                            }

                        }
                        // Rows without a file name are still renumbered. Only the file steps are
                        // skipped for them.
                        deatil.UnitNumber = loppNo;
                        cvrep.Edit(deatil);
                    }
                    loppNo++;
                }
            }
        }
        /// <summary>
        /// For each unit that has any file, looks for each row's file one folder level below the
        /// workflow module folder. It copies the first match into the folder named by the row's
        /// unit number, overwriting any existing copy.
        /// </summary>
        private void FixPathVacationRequestsFiles()
        {
            CombinedVacationsRequestRepository cvrep = new CombinedVacationsRequestRepository(this.ConnectionString, this.CurrentLanguage);

            var requestDetails = cvrep.GetAll();
            // Units are chosen by having at least one file name, but the loop below visits every
            // row of such a unit.
            var unitNumber = requestDetails.Where(p => !string.IsNullOrWhiteSpace(p.FileName)).Select(p => p.UnitNumber).Distinct().ToList();

            foreach (var item in unitNumber)
            {
                var _fileDetails = requestDetails.Where(p => p.UnitNumber == item);
                foreach (var file in _fileDetails)
                {
                    // An empty result from ProcessDirectory makes File.Exists false, so rows whose
                    // file is not found are skipped.
                    var filePath = ProcessDirectory(Server.MapPath(
                                    string.Format("{0}/{1:000}/", ERPWeb.Helper.CommonHelper.SelectedBranch.WorkFlowFolder, (int)AttachedModule.WorkFlow)),
                                    file.FileName); ;

                    var srcDir = Path.Combine(Server.MapPath(
                                     string.Format("{0}/{1:000}/", ERPWeb.Helper.CommonHelper.SelectedBranch.WorkFlowFolder, (int)AttachedModule.WorkFlow)),
                                     item.ToString("0000000"));
                    var destFilePath
                        = Path.Combine(
                            srcDir, file.FileName);

                    if (System.IO.File.Exists(filePath))
                    {
                        if (!Directory.Exists(srcDir))
                        {
                            Directory.CreateDirectory(srcDir);
                        }
                        System.IO.File.Copy(filePath, destFilePath, true);
                    }
                }
            }
        }

        /// <summary>
        /// Copies vacation attachments from per-employee folders under ~/RequestFile/, with the id
        /// padded to eight digits, into per-unit folders under the branch workflow folder plus
        /// VacationRequest. It then deletes ~/RequestFile/ entirely, so the unit folders hold the
        /// only remaining copies.
        /// </summary>
        private void TryOrganizeVacationRequestsFiles()
        {
            CombinedVacationsRequestRepository cvrep = new CombinedVacationsRequestRepository(this.ConnectionString, this.CurrentLanguage);
            var requestDetails = cvrep.GetAll();
            var details = requestDetails.Where(p => !string.IsNullOrWhiteSpace(p.FileName)).Select(p => p.UnitNumber).Distinct();

            foreach (var item in details)
            {
                var requestDetail = requestDetails.Where(p => p.UnitNumber == item);
                bool toUpdate = true;
                foreach (var request in requestDetail)
                {
                    var filePath
                        = Path.Combine(
                            Server.MapPath("~/RequestFile/"),
                            request.EmployeeId.ToString("00000000"), request.FileName);
                    // The branch folder is joined to VacationRequest/ by plain concatenation, so
                    // the resulting virtual path depends on whether the branch value ends with a
                    // slash.
                    var srcDir = Path.Combine(
                            Server.MapPath(ERPWeb.Helper.CommonHelper.SelectedBranch.WorkFlowFolder + $"VacationRequest/"),
                            item.ToString("0000000"));
                    var destFilePath
                        = Path.Combine(
                            srcDir, request.FileName);

                    if (System.IO.File.Exists(filePath))
                    {
                        if (!Directory.Exists(srcDir))
                        {
                            Directory.CreateDirectory(srcDir);
                        }
                        System.IO.File.Copy(filePath, destFilePath, true);
                    }
                    // One file present at its destination is enough to mark the whole unit as not
                    // needing the update.
                    if (System.IO.File.Exists(destFilePath))
                    {
                        toUpdate = false;
                    }
                }

                if (toUpdate)
                {
                    // Runs only for units where no row's file reached the new location, whether it
                    // was copied now or already there.
                    cvrep.TempUpdateToFixIssues(item);
                }
            }

            // Path.Combine with a single argument returns it unchanged. The whole source tree is
            // removed recursively after the loop, including files that were not copied.
            string archivePath = Path.Combine(Server.MapPath("~/RequestFile/"));
            if (Directory.Exists(archivePath))
            {
                Directory.Delete(archivePath, true);
            }
        }

        /// <summary>
        /// Same flow as the vacation version, but per request rather than per unit, keyed by
        /// NewHireRequestCode. It moves files instead of copying them.
        /// </summary>
        private void TryOrganizeNewHireRequestsFiles()
        {
            NewHireRequestRepository newHireRepo = new NewHireRequestRepository(this.ConnectionString, this.CurrentLanguage);
            var requestDetails = newHireRepo.GetAll();
            var detailsWithFiles
                = requestDetails.Where(
                    p => !string.IsNullOrWhiteSpace(p.FileName));

            foreach (var request in detailsWithFiles)
            {
                bool toUpdate = true;

                var filePath
                    = Path.Combine(
                        Server.MapPath("~/Archive/NewHireRequest/"),
                        request.EmployeeCode.GetValueOrDefault().ToString("00000000"), request.FileName);
                var srcDir
                    = Path.Combine(
                        Server.MapPath(ERPWeb.Helper.CommonHelper.SelectedBranch.WorkFlowFolder + $"NewHireRequest/"),
                        request.NewHireRequestCode.GetValueOrDefault().ToString("0000000"));
                var destFilePath
                    = Path.Combine(
                        srcDir, request.FileName);

                if (System.IO.File.Exists(filePath))
                {
                    if (!Directory.Exists(srcDir))
                    {
                        Directory.CreateDirectory(srcDir);
                    }
                    // File.Move throws if the destination file already exists. Such an exception
                    // ends the method before the source archive folder is deleted.
                    System.IO.File.Move(filePath, destFilePath);
                }
                if (System.IO.File.Exists(destFilePath))
                {
                    toUpdate = false;
                }

                // Each request without a file at its destination is passed to
                // TempUpdateToFixIssues by its code.
                if (toUpdate)
                {
                    newHireRepo.TempUpdateToFixIssues(request.NewHireRequestCode.GetValueOrDefault());
                }
            }
            string archivePath = Path.Combine(Server.MapPath("~/Archive/NewHireRequest/"));
            if (Directory.Exists(archivePath))
            {
                // Deleted recursively after the loop, which also removes any source files that
                // were not moved.
                Directory.Delete(archivePath, true);
            }
        }

        /// <summary>
        /// Copies overtime attachments from per-employee archive folders into per-request folders
        /// under the branch workflow folder. It flags requests whose file is not at the
        /// destination, then deletes the old archive folder.
        /// </summary>
        private void TryOrganizeOvertimeRequestsFiles()
        {
            OverTimeRequestRepository overTimeRequestRepo = new OverTimeRequestRepository(this.ConnectionString, this.CurrentLanguage);
            var requestDetails = overTimeRequestRepo.GetAll();
            var detailsWithFiles
                = requestDetails.Where(
                    p => !string.IsNullOrWhiteSpace(p.FileName));

            foreach (var request in detailsWithFiles)
            {
                bool toUpdate = true;

                var filePath
                    = Path.Combine(
                        Server.MapPath("~/Archive/OverTimeRequest/"),
                        request.EmployeeId.ToString("00000000"), request.FileName);
                var srcDir
                    = Path.Combine(
                        Server.MapPath(ERPWeb.Helper.CommonHelper.SelectedBranch.WorkFlowFolder + $"OverTimeRequest/"),
                        request.OverTimeRequestId.GetValueOrDefault().ToString("0000000"));
                var destFilePath
                    = Path.Combine(
                        srcDir, request.FileName);

                if (System.IO.File.Exists(filePath))
                {
                    if (!Directory.Exists(srcDir))
                    {
                        Directory.CreateDirectory(srcDir);
                    }
                    System.IO.File.Copy(filePath, destFilePath, true);
                }
                if (System.IO.File.Exists(destFilePath))
                {
                    toUpdate = false;
                }

                if (toUpdate)
                {
                    // A null request id is passed as 0.
                    overTimeRequestRepo.TempUpdateToFixIssues(request.OverTimeRequestId.GetValueOrDefault());
                }
            }

            string archivePath = Path.Combine(Server.MapPath("~/Archive/OverTimeRequest/"));
            if (Directory.Exists(archivePath))
            {
                Directory.Delete(archivePath, true);
            }
        }

        /// <summary>
        /// Same steps as the overtime version, except the source folder is keyed by RecordAddBy,
        /// padded to eight digits, instead of an employee id.
        /// </summary>
        private void TryOrganizeOvertimeSymphonyRequestsFiles()
        {
            OverTimeSymphonyRequestRepository overTimeRequestRepo = new OverTimeSymphonyRequestRepository(this.ConnectionString, this.CurrentLanguage);
            var requestDetails = overTimeRequestRepo.GetAll();
            var detailsWithFiles
                = requestDetails.Where(
                    p => !string.IsNullOrWhiteSpace(p.FileName));

            foreach (var request in detailsWithFiles)
            {
                bool toUpdate = true;

                var filePath
                    = Path.Combine(
                        Server.MapPath("~/Archive/OverTimeSymphonyRequest/"),
                        request.RecordAddBy.ToString("00000000"), request.FileName);
                var srcDir
                    = Path.Combine(
                        Server.MapPath(ERPWeb.Helper.CommonHelper.SelectedBranch.WorkFlowFolder + $"OverTimeSymphonyRequest/"),
                        request.OverTimeRequestId.GetValueOrDefault().ToString("0000000"));
                var destFilePath
                    = Path.Combine(
                        srcDir, request.FileName);

                if (System.IO.File.Exists(filePath))
                {
                    if (!Directory.Exists(srcDir))
                    {
                        Directory.CreateDirectory(srcDir);
                    }
                    System.IO.File.Copy(filePath, destFilePath, true);
                }
                if (System.IO.File.Exists(destFilePath))
                {
                    toUpdate = false;
                }

                if (toUpdate)
                {
                    overTimeRequestRepo.TempUpdateToFixIssues(request.OverTimeRequestId.GetValueOrDefault());
                }
            }

            string archivePath = Path.Combine(Server.MapPath("~/Archive/OverTimeSymphonyRequest/"));
            if (Directory.Exists(archivePath))
            {
                Directory.Delete(archivePath, true);
            }
        }
        /// <summary>
        /// Delegates entirely to the penalty repository.
        /// </summary>
        private void FixPenaltyRepeatRequest()
        {
            PenaltyRequestRepository PenaltyRepo = new PenaltyRequestRepository(this.ConnectionString, this.CurrentLanguage);
            PenaltyRepo.SolvePenaltyRepeatRequest();
        }
        #endregion
        /// <summary>
        /// Flattens every folder tree under the branch archive folder, so that all nested
        /// directories become direct children of their top-level folder. Directories are handled
        /// deepest first; moving a parent before its children would invalidate the children's
        /// collected paths. For example, A\B\C moves to A\C, while A\B already sits directly under
        /// A and is left alone. Paths are split on backslashes, which assumes Windows separators.
        /// </summary>
        private void ReallocateArchiveFileSystem()
        {
            var path = Server.MapPath(ERPWeb.Helper.CommonHelper.SelectedBranch.ArchiveFolder);
            var directories = Directory.GetDirectories(path).ToList();
            directories.ForEach(p =>
            {
                var allDirectories = new List<string>();
                allDirectories = GetALLDirectories(p, allDirectories);
                counterBig = 0;
                // Sorting by separator count puts the deepest directories first.
                allDirectories = allDirectories.OrderByDescending(x => x.Split('\\').Length).ToList();

                // Records each directory's name, full path, file count and subdirectory count
                // before any move takes place.
                var listOfDir = allDirectories.Select(x => new
                {
                    Name = x.Split('\\')[x.Split('\\').Length - 1],
                    FullPath = x,
                    FilesLength = Directory.GetFiles(x).Length,
                    DirectoriesLength = Directory.GetDirectories(x).Length
                }).ToList();

                allDirectories.ForEach(y =>
                {
                    DirectoryInfo sourceDir = new DirectoryInfo(y);
                    // The destination is always a direct child of the top-level folder p, with the
                    // source folder's own name.
                    string destinationPath = p + @"\" + sourceDir.Name;
                    if (y != destinationPath)
                    {
                        if (!Directory.Exists(destinationPath))
                            sourceDir.MoveTo(destinationPath);
                        else
                        {
                            // A folder with no files is deleted when a folder with its name
                            // already exists. Its subfolders have already been moved out, since
                            // deeper paths were handled first.
                            if (!sourceDir.GetFiles().Any())
                                sourceDir.Delete();
                            else
                            {
                                List<FileInfo> lstFiles = sourceDir.GetFiles().ToList();
                                lstFiles.ForEach(f =>
                                {
                                    // When a same-named file already exists at the destination,
                                    // the source file is deleted rather than moved, so the
                                    // existing file is kept.
                                    var fiile = new FileInfo(destinationPath + "\\" + f.Name);
                                    if (fiile.Exists)
                                        f.Delete();
                                    else
                                        System.IO.File.Move(f.FullName, destinationPath + "\\" + f.Name);
                                });
                                sourceDir.Delete();
                            }
                        }
                    }
                    counterBig++;
                });
            });
        }

        /// <summary>
        /// Collects every descendant directory of root into the given list and returns that same
        /// list instance. Each child's subtree is added before the child itself, so descendants
        /// precede their ancestors within a branch.
        /// </summary>
        private List<string> GetALLDirectories(string root, List<string> list)
        {
            var directories = Directory.GetDirectories(root).ToList();
            directories.ForEach(p =>
            {
                var dirs = Directory.GetDirectories(p).ToList();
                list = GetALLDirectories(p, list);
            });
            list.AddRange(directories);
            return list;

        }

        /// <summary>
        /// Each top-level folder under ~/Archive/ must be named by an integer user id, since
        /// Convert.ToInt32 throws on any other name. The folder for id 1 is skipped.
        /// </summary>
        private void RenameFolderArchive()
        {
            string path = Path.Combine(Server.MapPath("~/Archive/"));
            string[] directories = Directory.GetDirectories(path);
            foreach (var directoryName in directories)
            {
                var userId = Convert.ToInt32(directoryName.Split('\\').LastOrDefault());
                if (userId == 1) continue;
                RenameFolderArchiveRec(userId, directoryName);
            }
        }

        /// <summary>
        /// Renames each folder under directoryName to the numeric folder code the folder service
        /// returns for this user, folder name and parent code. Children are processed first, with
        /// their parent's code, while the parent still has its old path. The parent is renamed only
        /// after that.
        /// </summary>
        private void RenameFolderArchiveRec(int userId, string directoryName, int? parentCode = null)
        {
            string[] directories = Directory.GetDirectories(directoryName);

            foreach (var directory in directories)
            {
                var subDirs = Directory.GetDirectories(directory);

                var currentDirectory = new DirectoryInfo(directory);
                // The lookup is first scoped to the parent code, then retried without a parent
                // when it returns 0. A folder still unmatched after the retry is renamed "0".
                int folderCode = _folderService.GetFolderCodeForRenaming(userId, currentDirectory.Name, parentCode);

                if (folderCode == 0)
                    folderCode = _folderService.GetFolderCodeForRenaming(userId, currentDirectory.Name, null);
                // For example, Archive\7\Docs\Sub: Docs resolves to code 12, and Sub is then
                // looked up with parent 12 and renamed. Only after that is Docs renamed to "12".
                if (subDirs.Length != 0)
                    RenameFolderArchiveRec(userId, directory, folderCode);
                // Folders already named by their code are left in place. Directory.Move throws if
                // a sibling already has the target name.
                if (currentDirectory.Name != folderCode.ToString())
                    Directory.Move(currentDirectory.Parent.FullName + "\\" + currentDirectory.Name, currentDirectory.Parent.FullName + "\\" + folderCode.ToString());
            }
        }
    }
}
