/*
 * Stores, reads, moves and deletes files in an Azure file share picked per client, under a folder
 * tree of branch, module and a middle path given to the constructor. The constructor fixes the
 * connection string, module and middle path, while share name and branch are read from the current
 * user on every access. Each public method reaches the share through GetFolder or
 * GetFolderNotAsync, which first create the branch, module and base folders and then the requested
 * subfolder, so callers never create parents themselves. Async and blocking variants mirror each
 * other and build the same paths.
 */
using Azure;
using Azure.Storage.Files.Shares;
using Azure.Storage.Files.Shares.Models;
using SSTArchitectureBase.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ERPWeb.Helper
{
    public class AzureStorageManagement
    {
        #region Private Property
        #region fields
        private string _module;
        private string _middlePath;
        private string _azureServicePlanConnectionStringPlan;

        #endregion
        /// <summary>
        /// Pads the client code to six digits, e.g. client code 42 gives the share name "000042".
        /// </summary>
        private string _clientCodeStringFormat { get => "000000"; }
        private string _clientCodeShareName { get => _clientCode.ToString(_clientCodeStringFormat) ?? ""; }

        /// <summary>
        /// Example: branch 3, module "Sales", middle path "Docs" gives "3/Sales/Docs" inside the
        /// client's share.
        /// </summary>
        private string _baseUserPath { get => $"{_branchId}/{_module}/{_middlePath}"; }
        /// <summary>
        /// A user with no client code maps to 0, i.e. the share "000000".
        /// </summary>
        private int _clientCode { get => CommonHelper.CurrentUser.Client.ClientCode ?? 0; }
        private int _branchId { get => CommonHelper.CurrentUser.SelectedBranchId; }
        #endregion

        #region Constructor
        public AzureStorageManagement(AzureServicePlanEnum azureServicePlanEnum, string module, string middlePath)
        {
            // The connection string is resolved once here; the share and branch are not, so they
            // follow the current user at each call.
            _azureServicePlanConnectionStringPlan = GetPlanConnectionString(azureServicePlanEnum);
            _module = module;
            _middlePath = middlePath;
        }
        #endregion

        #region private method
        /// <summary>
        /// Plan1 is read from configuration; any other enum value falls through to a string
        /// assembled from the local protocol, account, key and suffix variables.
        /// </summary>
        private string GetPlanConnectionString(AzureServicePlanEnum azureServicePlanEnum)
        {
            string dpe = "https";
            string es = "core.windows.net";
            string an = "";
            string ak = "";

            switch (azureServicePlanEnum)
            {
                case AzureServicePlanEnum.Plan1:
                    {
                        // The account is a setting: the Plan1 connection string of Web.config.
                        return ConfigurationManager.ConnectionStrings["AzureStoragePlan1"].ConnectionString;
                    }
            }

            return $"defaultEndpointsProtocol={dpe};accountName={an};accountKey={ak};endpointSuffix={es}";
        }

        /// <summary>
        /// Creates branch, then module, then base folder in that order, because a share directory
        /// can only be created once its parent exists.
        /// </summary>
        private async Task InitializeAsync()
        {
            var dirBranch = new ShareDirectoryClient(_azureServicePlanConnectionStringPlan, _clientCodeShareName, $"{_branchId}");
            await dirBranch.CreateIfNotExistsAsync();

            var dirModule = new ShareDirectoryClient(_azureServicePlanConnectionStringPlan, _clientCodeShareName, $"{_branchId}/{_module}");
            await dirModule.CreateIfNotExistsAsync();

            // Create the Sub Folder If it does not exist
            var dirUserCode = new ShareDirectoryClient(_azureServicePlanConnectionStringPlan, _clientCodeShareName, $"{_baseUserPath}");
            await dirUserCode.CreateIfNotExistsAsync();
        }

        /// <summary>
        /// Each call costs four create-if-missing round trips and returns a client for
        /// "base/directoryName".
        /// </summary>
        private async Task<ShareDirectoryClient> GetFolder(string directoryName)
        {
            await this.InitializeAsync();

            // Create the Sub Folder If it does not exist
            var dir = new ShareDirectoryClient(_azureServicePlanConnectionStringPlan, _clientCodeShareName, $"{_baseUserPath}/{directoryName}");
            await dir.CreateIfNotExistsAsync();

            return dir;
        }
        #endregion

        #region public method
        /// <summary>
        /// Only files directly inside the folder are deleted before the folder itself; subfolders
        /// are skipped. Because GetFolder creates the folder when missing, deleting a folder that
        /// was never there creates and then removes it.
        /// </summary>
        public async Task DeleteFolder(string directoryName)
        {
            ShareDirectoryClient dir = await GetFolder(directoryName);

            if (await dir.ExistsAsync())
            {
                // The listing is materialised first so the deletes below do not run against a live
                // enumeration.
                List<ShareFileItem> dirChildren = dir.GetFilesAndDirectories().ToList();

                foreach (var p in dirChildren)
                {
                    if (!p.IsDirectory)
                        await dir.GetFileClient(p.Name).DeleteIfExistsAsync();
                }
            }

            await dir.DeleteIfExistsAsync();
        }
        public async Task CreateFolder(string directoryName)
        {
            ShareDirectoryClient dir = await GetFolder(directoryName);
            await dir.CreateIfNotExistsAsync();
        }

        /// <summary>
        /// Creates the folder chain but not the file; the returned client may point at a file that
        /// does not exist yet.
        /// </summary>
        async Task<ShareFileClient> GetFile(string directoryName, string fileName)
        {
            // Create the Sub Folder If it does not exist
            var dir = await GetFolder(directoryName);

            // Create the File
            return dir.GetFileClient(fileName);
        }
        /// <summary>
        /// The stream must be seekable, since it is rewound and its Length sizes the file. The file
        /// is created at full size, then filled with ranges of at most 4 MiB. Any exception is
        /// caught here, so callers get no error.
        /// </summary>
        public async Task CreateFile(string directoryName, string fileName, Stream stream)
        {
            try
            {
                stream.Seek(0, SeekOrigin.Begin);

                var dir = await GetFolder(directoryName);

                var fileClient = await dir.CreateFileAsync(fileName, stream.Length);

                // Example: a 10 MiB stream takes the else branch and uploads ranges at offsets 0,
                // 4 MiB and 8 MiB with lengths 4, 4 and 2 MiB.
                if (stream.Length <= (4 * 1024 * 1024))
                {
                    await fileClient.Value.UploadRangeAsync(new HttpRange(0, stream.Length), stream);
                }
                else
                {
                    long index = 0;
                    byte[] buffer = new byte[4194304];
                    int bytesRead;

                    while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // Wraps only the bytes read, so the last, shorter chunk does not send
                        // stale buffer bytes.
                        var ms = new MemoryStream(buffer, 0, bytesRead);

                        await fileClient.Value.UploadRangeAsync(new HttpRange(index, ms.Length), ms);

                        // Advances the write offset so the next range starts right after this one.
                        index += ms.Length;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        #region for log and other
        /// <summary>
        /// Blocking twin of InitializeAsync, with the same parent-first creation order.
        /// </summary>
        private void InitializeNotAsync()
        {
            var dirBranch = new ShareDirectoryClient(_azureServicePlanConnectionStringPlan, _clientCodeShareName, $"{_branchId}");
            dirBranch.CreateIfNotExists();

            var dirModule = new ShareDirectoryClient(_azureServicePlanConnectionStringPlan, _clientCodeShareName, $"{_branchId}/{_module}");
            dirModule.CreateIfNotExists();

            // Create the Sub Folder If it does not exist
            var dirUserCode = new ShareDirectoryClient(_azureServicePlanConnectionStringPlan, _clientCodeShareName, $"{_baseUserPath}");
            dirUserCode.CreateIfNotExists();
        }
        private ShareDirectoryClient GetFolderNotAsync(string directoryName)
        {
            InitializeNotAsync();

            // Create the Sub Folder If it does not exist
            var dir = new ShareDirectoryClient(_azureServicePlanConnectionStringPlan, _clientCodeShareName, $"{_baseUserPath}/{directoryName}");
            dir.CreateIfNotExists();

            return dir;
        }
        public ShareFileClient GetFileNotAsync(string directoryName, string fileName)
        {
            // Create the Sub Folder If it does not exist
            var dir = GetFolderNotAsync(directoryName);

            // Create the File
            return dir.GetFileClient(fileName);
        }
        /// <summary>
        /// Creates the file at the stream's length and sends the stream as one range starting at
        /// its current position; it is neither rewound nor split into chunks.
        /// </summary>
        public void UploadFile(string directoryName, string fileName, Stream stream)
        {
            var file = GetFileNotAsync(directoryName, fileName);

            file.Create(stream.Length);
            var fileUpdate = file.UploadRange(new HttpRange(0, stream.Length), stream);
        }
        /// <summary>
        /// Blocking twin of DeleteFolder: top-level files go first, then the folder; subfolders are
        /// not removed.
        /// </summary>
        public void DeleteFolderNotAsync(string directoryName)
        {
            ShareDirectoryClient dir = GetFolderNotAsync(directoryName);

            if (dir.Exists())
            {
                List<ShareFileItem> dirChildren = dir.GetFilesAndDirectories().ToList();

                dirChildren.ForEach(p =>
                {

                    if (!p.IsDirectory)
                        dir.GetFileClient(p.Name).DeleteIfExists();
                });
            }

            dir.DeleteIfExists();
        }
        /// <summary>
        /// Downloads the file and copies its content into memory in 1 KiB reads; any exception,
        /// such as a missing file, yields null.
        /// </summary>
        public async Task<byte[]> ReadFile(string directoryName, string fileName)
        {
            try
            {
                var file = await GetFile(directoryName, fileName);

                var fileStrm = (await file.DownloadAsync()).Value;

                var ms = fileStrm.Content;

                byte[] fileContent = null;

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    int read;
                    byte[] buffer = new byte[1024];
                    do
                    {
                        read = ms.Read(buffer, 0, 1024);
                        memoryStream.Write(buffer, 0, read);
                    } while (ms.CanRead && (read > 0));
                    fileContent = memoryStream.ToArray();
                }

                return fileContent;
            }
            catch (Exception ex)
            {

            }
            return null;
        }
        #endregion
        /// <summary>
        /// Copies to a file of the same name in the destination folder and deletes the source only
        /// if the copy reports Success at once; any other status leaves both files in place.
        /// </summary>
        public async Task MoveFile(string sourceFolderName, string fileName, string destFolderName)
        {
            ShareFileClient sourceFile = await GetFile(sourceFolderName, fileName);
            ShareFileClient destFile = await GetFile(destFolderName, fileName);

            var result = await destFile.StartCopyAsync(sourceFile.Uri);

            if (result.Value.CopyStatus == CopyStatus.Success)
                await sourceFile.DeleteIfExistsAsync();
        }
        /// <summary>
        /// Same copy-then-delete as MoveFile, within one folder, so the old file stays when the
        /// copy has not finished.
        /// </summary>
        public async Task RenameFile(string folderName, string oldFileName, string newFileName)
        {
            ShareFileClient oldFile = await GetFile(folderName, oldFileName);
            ShareFileClient newFile = await GetFile(folderName, newFileName);

            var result = await newFile.StartCopyAsync(oldFile.Uri);

            if (result.Value.CopyStatus == CopyStatus.Success)
                await oldFile.DeleteIfExistsAsync();
        }
        /// <summary>
        /// A missing file is ignored, but the folder chain is still created through GetFile.
        /// </summary>
        public async Task DeleteFile(string directoryName, string fileName)
        {
            ShareFileClient file = await GetFile(directoryName, fileName);
            await file.DeleteIfExistsAsync();
        }

        #endregion
    }
}
