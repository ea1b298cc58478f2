/*
 * Handles the upload widget's asynchronous save and remove calls, storing files in a per-user
 * temporary archive folder under the selected branch. Each file is checked in turn. A name holding
 * any of , + @ ? & or an extension missing from the allowed list stops the call with a message as
 * content, and files saved earlier in the loop stay on disk. Empty content means success. The Emp
 * variants append "_" and a code to the base name, and the ArcEmpDocument variants use an
 * ArcUploadEmpFils subfolder.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using ERPWeb.Helper;
using System.Web.Mvc;
using BLL.Common;
using BLL.Base;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using System.Web.Security;

namespace ERPWeb.Controllers
{
    public class UploadController : BaseController
    {
        [HttpPost]
        public ActionResult AsyncSaveEmp(IEnumerable<HttpPostedFileBase> files, int code = 0)
        {
            var stringArray = new Char[] { ',', '+', '@', '?', '&' };
            var lstExtensions = CommonHelper.GetAllowedExtensions();
            if (files != null)
            {
                foreach (var file in files)
                {
                    // Example: "cv.pdf" with code 15 becomes "cv_15.pdf". AsyncRemoveEmp rebuilds
                    // the same name from the original name and code.
                    var fileName = Path.GetFileNameWithoutExtension(file.FileName) +"_" + code + Path.GetExtension(file.FileName);
                    // The symbol check runs on the built name and comes before the extension
                    // check, so a bad name is reported first.
                    for (int i = 0; i < stringArray.Length; i++)
                    {
                        if (fileName.Contains(stringArray[i]))
                        {
                            return Content(ValidationMessageRes.FileContainSymboleNotValid);
                        }
                    }
                    // The folder is the branch's TempArchiveFolder plus the current user's folder
                    // name, resolved for each file and created on first use.
                    var path = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);
                    var pathString = Path.Combine(path, fileName);
                    // The extension is lowercased before the lookup, so it is matched against the
                    // allowed list in lowercase.
                    var extension = Path.GetExtension(file.FileName).ToLower();
                    if (!lstExtensions.Contains(extension))
                    {
                        return Content(ValidationMessageRes.MsgInvalidFileType);
                    }
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    file.SaveAs(pathString);
                }
            }

            return Content("");
        }

        /// <summary>
        /// Deletes files saved by AsyncSaveEmp, rebuilding each stored name with the same code.
        /// Missing files are skipped, and a null array does nothing.
        /// </summary>
        public ActionResult AsyncRemoveEmp(string[] fileNames, int code=0)
        {
            if (fileNames != null)
            {
                foreach (var fullName in fileNames)
                {
                    var fileName = Path.GetFileNameWithoutExtension(fullName) + "_" + code + Path.GetExtension(fullName);
                    var path = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);
                    var physicalPath = Path.Combine(path, fileName);

                    if (System.IO.File.Exists(physicalPath))
                    {
                        System.IO.File.Delete(physicalPath);
                    }
                }
            }

            // Return an empty string to signify success
            return Content("");
        }

        /// <summary>
        /// Keeps the uploaded name unchanged, except that Path.GetFileName drops any directory part
        /// sent by the client.
        /// </summary>
        public ActionResult AsyncSave(List<HttpPostedFileBase> files)
        {
            var stringArray = new Char[] { ',', '+', '@', '?', '&' };
            var lstExtensions = CommonHelper.GetAllowedExtensions();
            if (files != null)
            {
                foreach (var file in files)
                {
                    var fileName = Path.GetFileName(file.FileName) ;
                    for (int i = 0; i < stringArray.Length; i++)
                    {
                        if (fileName.Contains(stringArray[i]))
                        {
                            return Content(ValidationMessageRes.FileContainSymboleNotValid);
                        }
                    }
                    var path = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);
                    var pathString = Path.Combine(path, fileName);
                    var extension = Path.GetExtension(file.FileName).ToLower();
                    if (!lstExtensions.Contains(extension))
                    {
                        return Content(ValidationMessageRes.MsgInvalidFileType);
                    }
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    file.SaveAs(pathString);
                }
            }

        return Content("");
        }


        /// <summary>
        /// Deletes each named file from the temporary folder, then passes the same names to
        /// RemoveIamgeProfile, which deletes same-named files from the user's employee image
        /// folder.
        /// </summary>
        public ActionResult AsyncRemove(string[] fileNames)
        {
            if (fileNames != null)
            {
                foreach (var fullName in fileNames)
                {
                    var fileName = Path.GetFileName(fullName);
                    var path = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);
                    var physicalPath = Path.Combine(path, fileName);

                    if (System.IO.File.Exists(physicalPath))
                    {
                        System.IO.File.Delete(physicalPath);
                    }
                }
            }
            // This call runs even when fileNames is null; RemoveIamgeProfile then throws inside
            // its try and only logs the error.
            RemoveIamgeProfile(fileNames);
            // Return an empty string to signify success
            return Content("");

        }



        /// <summary>
        /// Runs the same checks as AsyncSave but saves into the ArcUploadEmpFils subfolder, whose
        /// path is built the same way as in AsyncRemoveArcEmpDocument.
        /// </summary>
        public ActionResult AsyncSaveArcEmpDocument(List<HttpPostedFileBase> files)
        {
            var stringArray = new Char[] { ',', '+', '@', '?', '&' };
            var lstExtensions = CommonHelper.GetAllowedExtensions();
            if (files != null)
            {
                foreach (var file in files)
                {
                    var fileName = Path.GetFileName(file.FileName);
                    for (int i = 0; i < stringArray.Length; i++)
                    {
                        if (fileName.Contains(stringArray[i]))
                        {
                            return Content(ValidationMessageRes.FileContainSymboleNotValid);
                        }
                    }
                    var path = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + "ArcUploadEmpFils/" + CurrentUserFolderName);
                    var pathString = Path.Combine(path, fileName);
                    var extension = Path.GetExtension(file.FileName).ToLower();
                    if (!lstExtensions.Contains(extension))
                    {
                        return Content(ValidationMessageRes.MsgInvalidFileType);
                    }
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    file.SaveAs(pathString);
                }
            }

            return Content("");
        }

        /// <summary>
        /// The parameter is named filesSign, so the names must be posted under that key.
        /// </summary>
        public ActionResult AsyncRemoveArcEmpDocument(string[] filesSign)
        {
            if (filesSign != null)
            {
                foreach (var fullName in filesSign)
                {
                    var fileName = Path.GetFileName(fullName);
                    var path = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + "ArcUploadEmpFils/" + CurrentUserFolderName);
                    var physicalPath = Path.Combine(path, fileName);

                    if (System.IO.File.Exists(physicalPath))
                    {
                        System.IO.File.Delete(physicalPath);
                    }
                }
            }

            // Return an empty string to signify success
            return Content("");

        }




        /// <summary>
        /// Deletes only the files directly inside the user's temporary folder; subfolders such as
        /// ArcUploadEmpFils and their contents stay in place.
        /// </summary>
        public ActionResult ClearTempArchive()
        {
            var path = Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName);
            if (Directory.Exists(path))
            {
                DirectoryInfo directory = new DirectoryInfo(path);
                foreach (var file in directory.GetFiles())
                {
                    file.Delete();
                }
            }
            // Return an empty string to signify success
            return Content("");

        }

        /// <summary>
        /// Looks in the employee image folder named by the current user's EmployeeCode. Whenever a
        /// file there is deleted, the session's LoggedUser image is reset to a default picture. Any
        /// exception is logged, and the call still returns empty content.
        /// </summary>
        [HttpPost]
        public ActionResult RemoveIamgeProfile(string[] fileNames)
        {
            try
            {
                foreach (var fullName in fileNames)
                {
                    var fileName = Path.GetFileName(fullName);
                    var path = Server.MapPath(
                        $"{CommonHelper.SelectedBranch.EmployeesImageFolder}{CurrentUser.EmployeeCode}/");
                    var physicalPath = Path.Combine(path, fileName);

                    if (System.IO.File.Exists(physicalPath))
                    {

                        System.IO.File.Delete(physicalPath);
                        var lUser = (LoggedUser)Session["LoggedUser"];
                        // Sex true selects the man image, false the woman image, and null the
                        // anonymous image: the outer test groups false with null, and the inner
                        // test separates them.
                        lUser.UserImage = Url.Content(CurrentUser.Sex != true
                        ? (CurrentUser.Sex == false ? "~/Content/WomanEmployee.png" : "~/Content/anymnousImage.png")
                        : "~/Content/ManEmployee.png");
                        Session["LoggedUser"] = lUser;
                    }
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Delete Image ProfileError");
            }
            // Return an empty string to signify success
            return Content("");
        }
    }
}
