/*
 * Maintains employee picture folders and moves archive documents into this application, and every
 * action is limited to user code 1. The convert actions turn each employee folder's .osj file into
 * a 200x280 "0.png" and a 40x55 "1.png", then delete the source. CopyEmpPicture fills in a missing
 * small picture from an existing 0.png. DownloadUsersPictureInFolder writes a 50x50 PNG for each
 * active user of the current location, either to Azure storage or to the branch folder.
 * CopyArchive checks that the archive tables exist, copies document types from the payroll
 * database, and hands the payroll documents and attachments not yet archived to background
 * threads, which copy each file under a GUID name and insert a row for it.
 */
using Models.Common;
using SSTArchitectureBase.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web.Mvc;

namespace ERPWeb.Areas.Recruitment.Controllers
{
    /// <summary>
    /// Relies on inherited members (CurrentUser, ConnectionString, CurrentLanguage, UnAuthorized)
    /// that every action below uses for its permission check, its queries and its repositories.
    /// </summary>
    public class DownloadUsersPictureController : ERPWeb.Controllers.BaseController
    {
        [Audit]
        public ActionResult Index()
        {
            // Only the user whose UserCode is 1 gets the page; everyone else gets the UnAuthorized
            // view. Every action in this controller repeats the same check.
            if (CurrentUser.UserCode != 1)
                return View(UnAuthorized);

            return View();
        }
        public static Image ResizeImage(Image imgToResize, Size size)
        {
            // The Bitmap constructor stretches the whole source to exactly the given size without
            // keeping the aspect ratio. The caller owns the new bitmap and must dispose it.
            return new Bitmap(imgToResize, size);
        }
        public ActionResult ConvertPictureInFolder()
        {
            if (CurrentUser.UserCode != 1)
                return View(UnAuthorized);

            try
            {
                // The root is the EmployeesImage folder under the selected branch folder. Each
                // subfolder is named after an employee code, for example EmployeesImage/42.
                string OriginalUsersPictureTargetPath = Server.MapPath(Helper.CommonHelper.SelectedBranch.BranchFolder + "/EmployeesImage");

                if (!Directory.Exists(OriginalUsersPictureTargetPath))
                {
                    // Creating a missing root means a branch with no pictures yields an empty
                    // directory list and still reports success.
                    Directory.CreateDirectory(OriginalUsersPictureTargetPath);
                }
                var directory = Directory.GetDirectories(OriginalUsersPictureTargetPath);

                foreach (var root in directory)
                {
                    // The try sits inside the loop, so one unreadable image or locked file skips
                    // only that employee's folder, and the remaining folders are still converted.
                    try
                    {
                        string empCode = new DirectoryInfo(root).Name;

                        foreach (var file in Directory.GetFiles(root))
                        {
                            string extenstion = Path.GetExtension(file).ToLower();

                            // The extension is lowercased before the comparison, so ".OSJ" and
                            // ".osj" both match.
                            if (extenstion == ".osj")
                            {
                                string filename = Path.GetFileNameWithoutExtension(file);
                                string sanpshotFileName = Path.GetDirectoryName(file);
                                // Image.FromFile keeps the source file locked until it is
                                // disposed. That is why img is disposed before the Delete below;
                                // otherwise the delete throws and the per-folder catch skips the
                                // rest of that folder.
                                Image img = Image.FromFile(file);
                                Image bigImg = ResizeImage(img, new Size(200, 280));
                                // Overwrites any existing 0.png. Both sizes are cut from the same
                                // source image, so the large and small pictures always match.
                                bigImg.Save(root + "/0.png", ImageFormat.Png);
                                bigImg.Dispose();
                                Image smallImg = ResizeImage(img, new Size(40, 55));
                                smallImg.Save(root + "/1.png", ImageFormat.Png);
                                img.Dispose();
                                smallImg.Dispose();
                                // Removing the source makes the action repeatable: a second run
                                // finds no .osj file and leaves the PNGs alone. If a folder holds
                                // several .osj files, each one overwrites 0.png and 1.png, so the
                                // last file enumerated wins.
                                System.IO.File.Delete(file);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        continue;
                    }
                }
                return Json(new { result = true, msg = global::Models.BasicData.Resources.OrganisationChartRes.ConvertImageSuccess }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // Only failures outside the per-folder loop reach this point, such as mapping or
                // listing the root folder. They are logged, and the generic error reply below is
                // returned.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Convert Users Image Error", false);
            }
            return Json(new { result = false, msg = global::Models.Base.Resources.ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Runs the same conversion as ConvertPictureInFolder, but only on folders whose numeric
        /// name is an employee code that the repository returns as male.
        /// </summary>
        public ActionResult ConvertPictureInFolderWithoutFemale()
        {
            if (CurrentUser.UserCode != 1)
                return View(UnAuthorized);

            try
            {
                string OriginalUsersPictureTargetPath = Server.MapPath(Helper.CommonHelper.SelectedBranch.BranchFolder + "/EmployeesImage");

                if (!Directory.Exists(OriginalUsersPictureTargetPath))
                {
                    Directory.CreateDirectory(OriginalUsersPictureTargetPath);
                }
                var directory = Directory.GetDirectories(OriginalUsersPictureTargetPath);
                var employeeCodes = new List<int>();
                var maleEmployeeCodes = new List<int>();

                foreach (var root in directory)
                {
                    string folderName = new DirectoryInfo(root).Name;
                    // Only folders with integer names go into the lookup list: "42" is added and
                    // "temp" is not.
                    if (int.TryParse(folderName, out int empCode))
                    {
                        employeeCodes.Add(empCode);
                    }
                }

                if (employeeCodes.Count > 0)
                {
                    var repo = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);
                    // A single repository call checks all collected codes at once instead of
                    // querying once per folder.
                    maleEmployeeCodes = repo.GetMalesEmployeesCode(employeeCodes);
                }

                // When no numeric folders are found, or none of them belong to a male employee,
                // nothing is converted, but the action still returns success.
                if (maleEmployeeCodes.Count > 0) 
                {
                    foreach (var root in directory)
                    {
                        try
                        {
                            string empFolderName = new DirectoryInfo(root).Name;
                            // A folder with a non-numeric name leaves empCode at 0, so it is
                            // converted only if 0 is among the returned male codes.
                            int.TryParse(empFolderName, out int empCode);

                            if (!maleEmployeeCodes.Contains(empCode))
                                continue;

                            foreach (var file in Directory.GetFiles(root))
                            {
                                string extenstion = Path.GetExtension(file).ToLower();

                                if (extenstion == ".osj")
                                {
                                    string filename = Path.GetFileNameWithoutExtension(file);
                                    string sanpshotFileName = Path.GetDirectoryName(file);
                                    Image img = Image.FromFile(file);
                                    Image bigImg = ResizeImage(img, new Size(200, 280));
                                    bigImg.Save(root + "/0.png", ImageFormat.Png);
                                    bigImg.Dispose();
                                    Image smallImg = ResizeImage(img, new Size(40, 55));
                                    smallImg.Save(root + "/1.png", ImageFormat.Png);
                                    img.Dispose();
                                    smallImg.Dispose();
                                    System.IO.File.Delete(file);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            continue;
                        }
                    }
                }

                
                return Json(new { result = true, msg = global::Models.BasicData.Resources.OrganisationChartRes.ConvertImageSuccess }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Convert Users Image Error", false);
            }
            return Json(new { result = false, msg = global::Models.Base.Resources.ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Rebuilds every active user's picture at 50x50 and stores it under that user's employee
        /// code, in Azure storage or in the branch folder depending on configuration.
        /// </summary>
        public ActionResult DownloadUsersPictureInFolder()
        {
            if (CurrentUser.UserCode != 1)
                return View(UnAuthorized);

            try
            {
                var repo = new BLL.Common.SecurityUserRepository(ConnectionString, CurrentLanguage);
                SecurityUserSearch search = new SecurityUserSearch();
                search.SrchLocationCode = CurrentUser.LocationCode;
                search.SrchIsActive = 1;
                // The search is limited to active users of the current user's location.
                List<SecurityUserModel> users = repo.GetAllImageForUser(search);
                bool isAzure = Convert.ToBoolean(Helper.CommonHelper.GetConfigParameter("WFWorkedAzure").ConfigValue);

                foreach (var user in users)
                {
                    // Users without an employee code are skipped, because both the folder and the
                    // blob path are keyed by that code.
                    if (user.EmployeeCode != null)
                    {
                        string source = user.UserImage;
                        if (string.IsNullOrEmpty(user.UserImage))
                        {
                            // When the user has no stored image, a stock picture is chosen by sex:
                            // true gives ManEmployee.png, false gives WomanEmployee.png and null
                            // gives anymnousImage.png.
                            bool? sex = repo.GetSex(user.EmployeeCode.GetValueOrDefault());
                            string relativePath = sex == true ? "~/Content/ManEmployee.png" : (sex == false ? "~/Content/WomanEmployee.png" : "~/Content/anymnousImage.png");
                            var imagePath = Url.Content(relativePath);
                            byte[] imageBytes = System.IO.File.ReadAllBytes(Server.MapPath(imagePath));
                            // The stock bytes are wrapped in the same data-URI form as stored
                            // images, so the decoding below handles both cases the same way.
                            source = "data:image/gif;base64," +
                            Convert.ToBase64String(imageBytes);
                        }
                        byte[] converted = null;
                        // Everything after the first comma is treated as base64, which strips a
                        // "data:...;base64," prefix. With no comma, IndexOf returns -1 and the
                        // whole string is decoded.
                        var base64Image = source.Substring(source.IndexOf(',') + 1);
                        var imageBase64 = Convert.FromBase64String(base64Image);
                        var msIMG = new MemoryStream(imageBase64);
                        Image image = System.Drawing.Image.FromStream(msIMG);
                        Size myNewSize = new Size(50, 50);
                        // Scales to exactly 50x50 whatever the source proportions are.
                        Bitmap resized = new Bitmap(image, myNewSize);
                        resized.Save(msIMG, System.Drawing.Imaging.ImageFormat.Png);
                        ImageConverter converter = new ImageConverter();
                        // The bytes produced by ImageConverter are the only output written to
                        // storage, in both the Azure branch and the local branch.
                        converted = (byte[])converter.ConvertTo(resized, typeof(byte[]));
                        resized.Dispose();
                        msIMG.Close();

                        // The WFWorkedAzure configuration parameter decides the destination. If
                        // the value is not a valid boolean string, Convert.ToBoolean throws and
                        // the whole action ends in the logged error.
                        if (isAzure)
                        {
                            string empCode = user.EmployeeCode.ToString();
                            string folder = "EmployeesImage";
                            var azure = new Helper.AzureStorageManagement(Helper.AzureServicePlanEnum.Plan1, folder, empCode);
                            // Uploads to the EmployeesImage area under the employee code, and only
                            // as "0.Png".
                            using (MemoryStream fileContent = new MemoryStream(converted)) { azure.UploadFile(directoryName: "", "0.Png", fileContent); }
                        }
                        else
                        {
                            string directoryInfo = Server.MapPath(Helper.CommonHelper.SelectedBranch.BranchFolder + "/EmployeesImage");

                            if (!Directory.Exists(directoryInfo))
                            {
                                Directory.CreateDirectory(directoryInfo);
                            }

                            // The per-employee folder is created on demand; for example, employee
                            // 42 maps to .../EmployeesImage/42.
                            directoryInfo = Server.MapPath(Helper.CommonHelper.SelectedBranch.BranchFolder + "/EmployeesImage/" + user.EmployeeCode.ToString());

                            if (!Directory.Exists(directoryInfo))
                            {
                                Directory.CreateDirectory(directoryInfo);
                            }

                            string fileName1 = "0.Png";
                            string patnName1 = Path.Combine(directoryInfo, fileName1);

                            // Any existing file is deleted first, so each run replaces the
                            // previous picture.
                            if (System.IO.File.Exists(patnName1)) { System.IO.File.Delete(patnName1); }

                            System.IO.File.WriteAllBytes(patnName1, converted);

                            string fileName2 = "1.Png";
                            string patnName2 = Path.Combine(directoryInfo, fileName2);

                            if (System.IO.File.Exists(patnName2)) { System.IO.File.Delete(patnName2); }

                            // The same 50x50 bytes are written to both 0.Png and 1.Png, so locally
                            // the two names hold identical images.
                            System.IO.File.WriteAllBytes(patnName2, converted);
                        }
                    }
                }
                // There is no per-user try in this loop, so an exception for one user ends the
                // whole run. Users processed before it keep their new files.
                return Json(new { result = true, msg = global::Models.BasicData.Resources.OrganisationChartRes.DownloadUsersImageSuccess }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Download Users Image Error", false);
            }
            return Json(new { result = false, msg = global::Models.Base.Resources.ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Creates the 40x55 1.png from an existing 0.png in every employee folder that lacks one.
        /// The 0.png itself is never changed.
        /// </summary>
        public ActionResult CopyEmpPicture()
        {
            if (CurrentUser.UserCode != 1)
                return View(UnAuthorized);

            try
            {
                string OriginalUsersPictureTargetPath = Server.MapPath(Helper.CommonHelper.SelectedBranch.BranchFolder + "/EmployeesImage");

                if (!Directory.Exists(OriginalUsersPictureTargetPath))
                {
                    Directory.CreateDirectory(OriginalUsersPictureTargetPath);
                }
                var directory = Directory.GetDirectories(OriginalUsersPictureTargetPath);

                foreach (var root in directory)
                {
                    try
                    {                     
                        foreach (var file in Directory.GetFiles(root))
                        {
                            string destSmallImgPath = root + "/1.png";                           
                            string fileName = Path.GetFileName(file);
                            // The file-name match ignores case. Folders that already contain 1.png
                            // are skipped, so small pictures that already exist are never
                            // overwritten.
                            if (fileName.ToLower() == "0.Png".ToLower() && !System.IO.File.Exists(destSmallImgPath))
                            {
                               string filename = Path.GetFileNameWithoutExtension(file);
                                string sanpshotFileName = Path.GetDirectoryName(file);
                                Image img = Image.FromFile(file);
                                Image smallImg = ResizeImage(img, new Size(40, 55));
                                smallImg.Save(root + "/1.png", ImageFormat.Png);
                                img.Dispose();
                                smallImg.Dispose();                              
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        continue;
                    }
                }
                return Json(new { result = true, msg = global::Models.Base.Resources.ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Convert Users Image Error", false);
            }
            return Json(new { result = false, msg = global::Models.Base.Resources.ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Copies payroll archive data into this application's ArcEmp tables. It checks the tables,
        /// copies document types, then starts the file copies and returns without waiting for them.
        /// </summary>
        public ActionResult CopyArchive()
        {
            if (CurrentUser.UserCode != 1)
                return View(UnAuthorized);

            try
            {
                // Asks the catalog whether dbo.ArcEmp_DocumentTypes exists. FirstOrDefault yields
                // null when no row comes back, which is treated as missing.
                var tblDocumentTypes = DAL.Base45.DapperDataLayer.Query<int?>(ConnectionString, $" SELECT 1 FROM sys.tables t JOIN sys.schemas s ON t.schema_id = s.schema_id WHERE t.name = 'ArcEmp_DocumentTypes' AND s.name = 'dbo'", null).FirstOrDefault();
                if (tblDocumentTypes == null || tblDocumentTypes == 0)
                {
                    return Json(new { result = false, msg = $"Table dbo.ArcEmp_DocumentTypes does not exist Please Run API Archive" }, JsonRequestBehavior.AllowGet);
                }

                var tblDocument = DAL.Base45.DapperDataLayer.Query<int?>(ConnectionString, $" SELECT 1 FROM sys.tables t JOIN sys.schemas s ON t.schema_id = s.schema_id WHERE t.name = 'ArcEmp_Documents' AND s.name = 'dbo'", null).FirstOrDefault();
                if (tblDocument == null || tblDocument == 0)
                {
                    return Json(new { result = false, msg = $"Table dbo.ArcEmp_Documents does not exist Please Run API Archive" }, JsonRequestBehavior.AllowGet);
                }

                System.Text.StringBuilder sqlQuery = new System.Text.StringBuilder();

                // IDENTITY_INSERT lets the copied rows keep the payroll DocumentTypeCode values,
                // so the type codes carried by copied documents still match their types.
                sqlQuery.AppendLine(" SET IDENTITY_INSERT dbo.ArcEmp_DocumentTypes ON ");
                sqlQuery.AppendLine(" insert into ArcEmp_DocumentTypes (DocumentTypeCode,[Name],Arabic_Name,ShortName,IsAvailableToEmployee,Audit_CreatedBy,Audit_CreationDate) ");
                // ShortName is the first word of Name: "Passport Copy" becomes "Passport". The
                // appended space lets CHARINDEX find a space even in one-word names, so "Visa"
                // stays "Visa".
                sqlQuery.AppendLine(" select DocumentTypeCode,[Name],Arabic_Name,  LEFT([Name], CHARINDEX(' ', [Name] + ' ') - 1) as ShortName,1,1,GETDATE() ");
                sqlQuery.AppendLine($" from [{Helper.CommonHelper.PayrollDataBaseName}].dbo.[DocumentsTypes] ");
                sqlQuery.AppendLine(" SET IDENTITY_INSERT dbo.ArcEmp_DocumentTypes OFF ");

                // Any failure of this insert is ignored, so the folder checks and file copies
                // below still run.
                try { var result = DAL.Base45.DapperDataLayer.Query(ConnectionString, sqlQuery.ToString(), null).FirstOrDefault(); } catch (Exception ex) { };

                string currentPathAttachedFiles = Server.MapPath(Helper.CommonHelper.SelectedBranch.BranchFolder + "/AttachedFiles");
                string currentPathDocument = Server.MapPath(Helper.CommonHelper.SelectedBranch.BranchFolder + "/Documents");
                // The action fails only when both source folders are missing; either folder on its
                // own is enough to continue.
                if (!Directory.Exists(currentPathAttachedFiles) && !Directory.Exists(currentPathDocument))
                {
                    return Json(new { result = false, msg = $" ArchiveFiles folder does not exist in {Helper.CommonHelper.SelectedBranch.BranchFolder} Copy Folder From  Payroll" }, JsonRequestBehavior.AllowGet);
                }

                string appPath = Helper.CommonHelper.SelectedBranch.BranchFolder ?? "";

                // Both lists are loaded once and shared by the two background copies for employee
                // filtering and duplicate checks.
                var existingDocumentLst = GetExistingDocuments();
                var empLst = GetEmployeeLst();
                if (Directory.Exists(currentPathAttachedFiles))
                    SaveAttachedFiles(currentPathAttachedFiles, appPath, existingDocumentLst, empLst);

                if (Directory.Exists(currentPathDocument))
                    SaveDocument(currentPathDocument, appPath, existingDocumentLst, empLst);

                // Success is returned as soon as the threads have started. Files may still be
                // copying after the response is sent.
                return Json(new { result = true, msg = global::Models.Base.Resources.ValidationMessageRes.SaveSuccess }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Copy Archive Error", false);
            }
            return Json(new { result = false, msg = global::Models.Base.Resources.ValidationMessageRes.GeneralError }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns every employee code in this application's Employees table. Payroll rows for
        /// employees missing here are dropped by the list builders.
        /// </summary>
        private List<int> GetEmployeeLst()
        {
            System.Text.StringBuilder sqlQuery = new System.Text.StringBuilder();

            sqlQuery.AppendLine(" select EmployeeCode from dbo.[Employees] ");
            return DAL.Base45.DapperDataLayer.Query<int>(ConnectionString, sqlQuery.ToString(), null).ToList();
        }
        /// <summary>
        /// Loads the rows already archived. Their employee, description and type form the key used
        /// to skip documents copied on an earlier run.
        /// </summary>
        private List<DocumentDto> GetExistingDocuments()
        {
            System.Text.StringBuilder sqlQuery = new System.Text.StringBuilder();

            sqlQuery.AppendLine(" select DocumentTypeCode,EmployeeCode,FileDescription,FileName,FileExtension From ArcEmp_Documents");
            return DAL.Base45.DapperDataLayer.Query<DocumentDto>(ConnectionString, sqlQuery.ToString(), null).ToList();
        }
        /// <summary>
        /// Copies scanned payroll documents into ArchiveEmployee on a separate thread and inserts
        /// one ArcEmp_Documents row per copied file.
        /// </summary>
        private void SaveDocument(string currentPathDocument, string appPath, List<DocumentDto> existingDocumentLst, List<int> empLst)
        {
            var documentLst = GetDocumentLst(existingDocumentLst, empLst);

            string conn = ConnectionString;
            // The target path is mapped here on the request thread, before the worker thread
            // starts, and the lambda only reads the resulting string.
            string directoryInfo = Server.MapPath(Helper.CommonHelper.SelectedBranch.BranchFolder + "/ArchiveEmployee/");

            // The loop runs on a new thread that nothing joins. Errors inside it are skipped per
            // file and never reach the response.
            Thread thread = new Thread(() =>
            {
                foreach (var file in documentLst)
                {
                    try
                    {
                        string empFolderDir = currentPathDocument + "/" + file.EmployeeCode.ToString();
                        if (!Directory.Exists(empFolderDir))
                        {
                            continue;
                        }

                        // The source file is the row's Serial, which was aliased to FileName, with
                        // ".OSJ" added, inside the employee's Documents subfolder. Rows whose file
                        // is missing are skipped.
                        string SourceDestName = empFolderDir + "/" + file.FileName + ".OSJ";
                        if (!System.IO.File.Exists(SourceDestName)) continue;


                        // A page number is appended to the description, so "Passport" with page 2
                        // becomes "Passport_2". This matches FileDesc, which GetDocumentLst
                        // compares against existing rows, so pages already copied are skipped on a
                        // rerun.
                        if (file.PageNumber.HasValue)
                            file.FileDescription = file.FileDescription + "_" + file.PageNumber.ToString();

                        // Each copy gets a fresh GUID name, so files cannot collide inside the
                        // archive folder. The original name is not kept.
                        string newFileName = Guid.NewGuid().ToString();
                        byte[] contents = System.IO.File.ReadAllBytes(SourceDestName);
                        MemoryStream fileContentStream = new MemoryStream(contents);

                        // The employee code is padded to seven digits, so 42 becomes "0000042".
                        string directory = directoryInfo + file.EmployeeCode.ToString("0000000");

                        CreateFile(directory, newFileName, fileContentStream);
                        fileContentStream.Close();
                        // The row records ".png" as the extension, while the file on disk is
                        // written under the bare GUID with no extension.
                        file.FileExtension = ".png";
                        file.FileName = newFileName;
                        var sqlQuery = new System.Text.StringBuilder();
                        sqlQuery.AppendLine(" insert into ArcEmp_Documents (DocumentTypeCode,EmployeeCode,FileDescription,FileName,FileExtension,Audit_CreatedBy,Audit_CreationDate) ");
                        sqlQuery.AppendLine(" Values (@DocumentTypeCode,@EmployeeCode,@FileDescription,@FileName,@FileExtension,1,GETDATE() ) ");
                        var parameters = new Dictionary<string, object>
                        {
                            { "@DocumentTypeCode", file.DocumentTypeCode },
                            { "@EmployeeCode", file.EmployeeCode },
                            { "@FileDescription", file.FileDescription },
                            { "@FileName", file.FileName },
                            { "@FileExtension", file.FileExtension }
                        };
                        // If the insert fails after the file was written, the catch moves on and
                        // the copied file stays on disk without a row.
                        var result = DAL.Base45.DapperDataLayer.Query(ConnectionString, sqlQuery.ToString(), parameters).FirstOrDefault();
                    }
                    catch (Exception ex)
                    {
                        continue;
                    }
                }

            });
            thread.Start();
        }
        /// <summary>
        /// Copies payroll attachments the same way SaveDocument copies documents. The difference is
        /// that the source keeps its own name and the stored row records the original file
        /// extension.
        /// </summary>
        private void SaveAttachedFiles(string currentPathAttachedFiles, string appPath, List<DocumentDto> existingDocumentLst, List<int> empLst)
        {
            var attachedFilesLst = GeAtattachedFilesLst(existingDocumentLst, empLst);

            string conn = ConnectionString;
            string directoryInfo = Server.MapPath(Helper.CommonHelper.SelectedBranch.BranchFolder + "/ArchiveEmployee/");

            Thread thread = new Thread(() =>
            {
                foreach (var file in attachedFilesLst)
                {
                    try
                    {
                        string empFolderDir = currentPathAttachedFiles + "/" + file.EmployeeCode.ToString();
                        if (!Directory.Exists(empFolderDir))
                        {
                            continue;
                        }

                        string SourceDestName = empFolderDir + "/" + file.FileName;
                        if (!System.IO.File.Exists(SourceDestName)) continue;



                        string newFileName = Guid.NewGuid().ToString();
                        byte[] contents = System.IO.File.ReadAllBytes(SourceDestName);
                        MemoryStream fileContentStream = new MemoryStream(contents);

                        string directory = directoryInfo + file.EmployeeCode.ToString("0000000");

                        CreateFile(directory, newFileName, fileContentStream);
                        fileContentStream.Close();
                        // The extension must be read before FileName is overwritten with the GUID;
                        // reversing these two lines would record an empty extension.
                        file.FileExtension = System.IO.Path.GetExtension(file.FileName);
                        file.FileName = newFileName;
                        var sqlQuery = new System.Text.StringBuilder();

                        sqlQuery.AppendLine(" insert into ArcEmp_Documents (DocumentTypeCode,EmployeeCode,FileDescription,FileName,FileExtension,Audit_CreatedBy,Audit_CreationDate) ");
                        sqlQuery.AppendLine(" Values (@DocumentTypeCode,@EmployeeCode,@FileDescription,@FileName,@FileExtension,1,GETDATE() ) ");
                        var parameters = new Dictionary<string, object>
                        {
                            { "@DocumentTypeCode", file.DocumentTypeCode },
                            { "@EmployeeCode", file.EmployeeCode },
                            { "@FileDescription", file.FileDescription },
                            { "@FileName", file.FileName },
                            { "@FileExtension", file.FileExtension }
                        };
                        var result = DAL.Base45.DapperDataLayer.Query(conn, sqlQuery.ToString(), parameters).FirstOrDefault();
                    }
                    catch (Exception ex)
                    {
                        continue;
                    }
                }
            });
            thread.Start();
        }

        /// <summary>
        /// Lists payroll attachments with a nonzero type and a dotted file name, for employees who
        /// exist here, minus those already archived.
        /// </summary>
        private List<DocumentDto> GeAtattachedFilesLst(List<DocumentDto> existingDocumentLst, List<int> empLst)
        {
            var sqlQuery = new System.Text.StringBuilder();

            sqlQuery.AppendLine("  select DocumentTypeCode,EmployeeCode,FileDescription, [FileName] from [" + Helper.CommonHelper.PayrollDataBaseName + "].dbo.[AttachedFiles]  where DocumentTypeCode!=0  and [FileName] IS NOT NULL AND [FileName] LIKE '%.%'");
            // This query runs on the payroll connection, not on this application's
            // ConnectionString.
            var files = DAL.Base45.DapperDataLayer.Query<DocumentDto>(Helper.CommonHelper.PayrollAppConnection, sqlQuery.ToString(), null).ToList();

            // Filter files by the employee list
            files = files.Where(file => empLst.Contains(file.EmployeeCode)).ToList();

            // Filter out existing documents from the new file list
            if (existingDocumentLst.Count > 0)
            {
                // Builds keys in the form "code|description|type", for example "42|Passport|3".
                // The HashSet makes each lookup constant-time instead of scanning the existing
                // list.
                var existingDocuments = new HashSet<string>(
                    existingDocumentLst.Select(d => $"{d.EmployeeCode}|{d.FileDescription}|{d.DocumentTypeCode}")
                );

                files = files.Where(file => !existingDocuments.Contains($"{file.EmployeeCode}|{file.FileDescription}|{file.DocumentTypeCode}")).ToList();
            }
            return files;
        }

        /// <summary>
        /// Lists payroll documents to copy and returns an empty list straight away when there are
        /// no employees to match.
        /// </summary>
        private static List<DocumentDto> GetDocumentLst(List<DocumentDto> existingDocumentLst, List<int> empLst)
        {
            if (empLst == null || !empLst.Any())
                return new List<DocumentDto>();
            var sqlQuery = new System.Text.StringBuilder();
            // Comment and Serial are aliased to FileDescription and FileName so the rows bind to
            // DocumentDto, and PageNumber fills the optional page.
            sqlQuery.AppendLine("SELECT DocumentTypeCode, EmployeeCode, Comment AS FileDescription, Serial AS [FileName], PageNumber ");
            // In SQL, the WHERE clause cannot see SELECT aliases, so [FileName] here is the
            // Documents table's own column, not the aliased Serial.
            sqlQuery.AppendLine("FROM [" + Helper.CommonHelper.PayrollDataBaseName + "].dbo.[Documents] where DocumentTypeCode!=0   and [FileName] IS NOT NULL AND [FileName] LIKE '%.%' ");

            var files = DAL.Base45.DapperDataLayer.Query<DocumentDto>(Helper.CommonHelper.PayrollAppConnection, sqlQuery.ToString(), null).ToList();

            // Filter files by the employee list
            files = files.Where(file => empLst.Contains(file.EmployeeCode)).ToList();

            // Filter out existing documents from the new file list
            if (existingDocumentLst.Count > 0)
            {
                var existingDocuments = new HashSet<string>(
                    existingDocumentLst.Select(d => $"{d.EmployeeCode}|{d.FileDescription}|{d.DocumentTypeCode}")
                );

                // Uses FileDesc rather than FileDescription, because copied pages were stored with
                // the "_page" suffix; for example "Passport_2" matches the existing row.
                files = files.Where(file => !existingDocuments.Contains($"{file.EmployeeCode}|{file.FileDesc}|{file.DocumentTypeCode}")).ToList();
            }
            return files;
        }
        /// <summary>
        /// Makes sure the folder exists, then writes the stream's bytes to directory\fileName.
        /// FileMode.Create replaces any file already at that path.
        /// </summary>
        public void CreateFile(string directoryInfo, string fileName, Stream stream)
        {
            CreateFolder(directoryInfo);
            FileStream file = new FileStream(directoryInfo + "\\" + fileName, FileMode.Create);
            file.Write(stream.ToArray(), 0, stream.ToArray().Length);
            file.Close();
        }
        /// <summary>
        /// Does nothing when the folder already exists; otherwise it creates the folder along with
        /// any missing parent folders.
        /// </summary>
        public void CreateFolder(string directoryInfo)
        {
            DirectoryInfo info = new DirectoryInfo(directoryInfo);
            if (info.Exists) return;
            Directory.CreateDirectory(info.FullName);
        }
    }
    /// <summary>
    /// Holds one row from the archive and payroll queries. FileExtension and PageNumber stay unset
    /// when a query does not select them.
    /// </summary>
    public class DocumentDto
    {
        public int DocumentTypeCode { get; set; }
        public int EmployeeCode { get; set; }
        public string FileDescription { get; set; }
        public string FileName { get; set; }
        public string FileExtension { get; set; }
        public int? PageNumber { get; set; } 
        /// <summary>
        /// Returns the description with a page suffix when a page is set, so "Passport" with page 2
        /// gives "Passport_2"; with no page the description is returned unchanged.
        /// </summary>
        public string FileDesc
        {
            get
            {
                if (PageNumber.HasValue)
                    return FileDescription + "_" + PageNumber.ToString();
                return FileDescription;
            }

        }
    }
}
