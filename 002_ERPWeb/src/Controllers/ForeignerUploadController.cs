/*
 * Keeps a per-user temporary upload folder: posted files are saved into it, named files are
 * removed from it, and all its files can be cleared. All three actions build the folder path the
 * same way, from the current branch's temp archive folder plus the user's folder name, so a file
 * saved by AsyncSave is found again by its bare name. Each action returns empty content when it
 * finishes.
 */
using BLL.Base;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Transactions;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    public class ForeignerUploadController:BaseForeignerController
    {
        public ActionResult AsyncSave(List<HttpPostedFileBase> files)
        {
                var lstExtensions = CommonHelper.GetAllowedExtensions();
                if (files != null)
                {
                    foreach (HttpPostedFileBase file in files)
                    {
                        string fileName = Path.GetFileName(file.FileName);
                        // The extension is lowercased before lookup, so "Scan.PDF" is checked as
                        // ".pdf"; the first rejected file ends the loop, and files already saved
                        // earlier in the batch stay on disk.
                        if (!lstExtensions.Contains(Path.GetExtension(fileName).ToLower()))
                        {
                            return Content(ValidationMessageRes.MsgInvalidFileType);
                        }
                        // The two parts are joined by plain string concatenation, so no separator
                        // is added between them.
                        string directory=Server.MapPath(CurrentBranchModel.TempArchiveFolder + CurrentUserFolderName);
                        string physicalName = Path.Combine(directory, fileName);

                        if (!Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }

                        file.SaveAs(physicalName);
                    }
                }

                return Content("");
       
        }
        public ActionResult AsyncRemove(string[] fileNames)
        {
                if (fileNames != null)
                {
                    foreach (var fullName in fileNames)
                    {
                        // Only the last path segment is kept, so "C:\docs\a.txt" is looked up as
                        // "a.txt" in the user's temp folder.
                        var fileName = Path.GetFileName(fullName);
                        var directory = Server.MapPath(CurrentBranchModel.TempArchiveFolder + CurrentUserFolderName);
                        var physicalName = Path.Combine(directory, fileName);

                        // Names with no matching file are skipped.
                        if (System.IO.File.Exists(physicalName))
                        {
                            System.IO.File.Delete(physicalName);
                        }
                    }
                }
                return Content("");
        }
        /// <summary>
        /// Allow clear temp folder
        /// </summary>
        public ActionResult ClearTempArchive()
        {
                string path = Server.MapPath(CurrentBranchModel.TempArchiveFolder + CurrentUserFolderName);
                if (Directory.Exists(path))
                {
                    DirectoryInfo di = new DirectoryInfo(path);
                    // GetFiles lists only the top level, so subfolders and their contents are left
                    // in place.
                    FileInfo[] files = di.GetFiles();
                    foreach (FileInfo file in files)
                    {
                        file.Delete();
                    }
                }
                return Content("");
        }
       
    }
}
