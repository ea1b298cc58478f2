/*
 * Keeps files on local disk under a per-user folder, made of modulePath plus the current user's
 * formatted user code, with the caller's folder and file names below it. GetPathInUserFolder
 * resolves each path built from modulePath and rejects any that lands outside that user folder, so
 * a name such as "..\\other" raises UnauthorizedAccessException. The methods find entries through
 * GetFolder and GetFile, then act with System.IO; the single-argument ReadFile uses its path as
 * given and skips the folder check.
 */
using SSTArchitectureBase.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace ERPWeb.Helper
{
    public class LocalStorageManagement
    {
        #region private method
        private DirectoryInfo GetFolder(string modulePath, string directoryName)
        {
            return new DirectoryInfo(GetPathInUserFolder(modulePath, directoryName));
        }
        private string GetPathInUserFolder(string modulePath, string relativePath)
        {
            // Example: modulePath "C:\\Files" and a formatted user code "000012" give
            // "C:\\Files\\000012"; the trailing separator is trimmed so the comparisons below line
            // up.
            string userFolder = Path.GetFullPath($"{modulePath}\\{CommonHelper.CurrentUser.UserCode.ToString(CommonHelper.UserCodeStringFormat)}").TrimEnd('\\');
            string fullPath = Path.GetFullPath($"{userFolder}\\{relativePath}");

            // A separator is appended before the prefix test so that "C:\\Files\\0000120" does not
            // pass as inside "C:\\Files\\000012".
            if (!fullPath.TrimEnd('\\').Equals(userFolder, StringComparison.OrdinalIgnoreCase)
                && !fullPath.StartsWith(userFolder + "\\", StringComparison.OrdinalIgnoreCase)
                && !fullPath.StartsWith(userFolder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException("The path is outside the user folder.");

            return fullPath;
        }
        #endregion

        #region public method
        public void CreateFolder(string modulePath, string directoryName)
        {
            var dir = GetFolder(modulePath, directoryName);

            // check if directory not exists
            if (dir.Exists)
                return;

            System.IO.Directory.CreateDirectory(dir.FullName);
        }
        /// <summary>
        /// Deletes top-level files and then the folder; DirectoryInfo.Delete() throws IOException
        /// if subfolders remain.
        /// </summary>
        public void DeleteFolder(string modulePath, string directoryName)
        {
            var dir = GetFolder(modulePath, directoryName);

            // delete if exist
            if (dir.Exists)
            {
                List<FileInfo> dirChildren = dir.GetFiles().ToList();

                dirChildren.ForEach(p => p.Delete());

                dir.Delete();
            }
        }
        /// <summary>
        /// GetFiles treats fileName as a search pattern and throws DirectoryNotFoundException when
        /// the folder is missing; no match returns null.
        /// </summary>
        private FileInfo GetFile(string modulePath, string directoryName, string fileName)
        {
            var dir = GetFolder(modulePath, directoryName);

            return dir.GetFiles(fileName).FirstOrDefault();
        }
        public void CreateFile(string modulePath, string directoryName, string fileName, Stream stream)
        {
            // FileMode.Create overwrites an existing file, and the folder must already exist.
            System.IO.FileStream fs = new System.IO.FileStream(GetPathInUserFolder(modulePath, $"{directoryName}\\{fileName}"), FileMode.Create);

            fs.Write(stream.ToArray(), 0, stream.ToArray().Length);
            fs.Close();
        }
        public byte[] ReadFile(string modulePath, string directoryName, string fileName)
        {
            var file = GetFile(modulePath, directoryName, fileName);

            // When GetFile found nothing, file is null and file.FullName throws
            // NullReferenceException.
            FileStream fileStrm = new System.IO.FileStream(file.FullName, FileMode.Open);

            byte[] fileContent = fileStrm.ToArray();

            fileStrm.Close();

            return fileContent;
        }
        /// <summary>
        /// The path is not checked against the user folder; a relative path resolves against the
        /// process working directory.
        /// </summary>
        public byte[] ReadFile(string fileName)
        {
            var file = new FileInfo(fileName);
            FileStream fileStrm = new System.IO.FileStream(file.FullName, FileMode.Open);
            byte[] fileContent = fileStrm.ToArray();

            fileStrm.Close();

            return fileContent;
        }
        /// <summary>
        /// FileInfo.MoveTo(string) throws IOException if the destination already exists.
        /// </summary>
        public void MoveFile(string modulePath, string sourceFolderName, string fileName, string destFolderName)
        {
            FileInfo sourceFile = GetFile(modulePath, sourceFolderName, fileName);

            FileInfo destFile = new FileInfo(
                GetPathInUserFolder(modulePath, $"{destFolderName}\\{fileName}"));


            sourceFile.MoveTo(destFile.FullName);
        }
        public void RenameFile(string modulePath, string folderName, string oldFileName, string newFileName)
        {
            FileInfo oldFile = GetFile(modulePath, folderName, oldFileName);

            FileInfo newFile = new FileInfo(
                GetPathInUserFolder(modulePath, $"{folderName}\\{newFileName}"));

            oldFile.MoveTo(newFile.FullName);
        }
        /// <summary>
        /// A file that is not found is skipped without error.
        /// </summary>
        public void DeleteFile(string modulePath, string directoryName, string fileName)
        {
            FileInfo file = GetFile(modulePath, directoryName, fileName);
            if (file != null && file.Exists)
                file.Delete();
        }
        #endregion
    }
}
