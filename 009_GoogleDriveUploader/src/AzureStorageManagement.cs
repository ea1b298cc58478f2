/*
 * Wraps an Azure file share named customerbackup. A connection string chosen per service plan
 * feeds ShareDirectoryClient objects that upload files into company/date folders, list the share
 * into a WinForms TreeView, download files and delete files or folders. Uploads go through
 * UploadFile, GetFile, GetFolder and InitializeAsyncEmployeeImage in turn, so the folders exist
 * before the file is created. Downloads and deletes use the single-argument GetFile and GetFolder,
 * which read the name as a path from the share root and create nothing. Every client is built from
 * the connection string fixed in the constructor.
 */
using Azure;
using Azure.Storage.Files.Shares;
using Azure.Storage.Files.Shares.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using ERPWeb.Helper;

namespace GoogleDriveUploader
{
    public class AzureStorageManagement
    {
        /// <summary>
        /// Set once by the constructor and used to build every share and directory client in the
        /// class.
        /// </summary>
        private string _azureServicePlanConnectionStringPlan;
        private string _clientCodeShareName { get => "customerbackup"; }
        public AzureStorageManagement(AzureServicePlanEnum azureServicePlanEnum)
        {
            _azureServicePlanConnectionStringPlan = GetPlanConnectionString(azureServicePlanEnum);
        }
        private string GetPlanConnectionString(AzureServicePlanEnum azureServicePlanEnum)
        {

            string DefaultEndpointsProtocol = "https";
            string EndpointSuffix = "core.windows.net";
            string accountName = "";
            string accountKey = "";

            // Only Plan1 returns early; any other value falls through to the string assembled from
            // the local parts below.
            switch (azureServicePlanEnum)
            {
                case AzureServicePlanEnum.Plan1:
                    // The account is a setting: the Plan1 connection string of App.config.
                    return ConfigurationManager.ConnectionStrings["AzureStoragePlan1"].ConnectionString;
                default:
                    break;
            }
            return $"defaultEndpointsProtocol={DefaultEndpointsProtocol};accountName={accountName};accountKey={accountKey};endpointSuffix={EndpointSuffix}";
        }

        /// <summary>
        /// The company directory is created before the company/date one because a directory can
        /// only be created inside a directory that already exists. For company "A" and date value
        /// "D", the calls create "A" and then "A/D"; the dynamic date is formatted through string
        /// interpolation.
        /// </summary>
        private async Task InitializeAsyncEmployeeImage(string NameCompany, dynamic DateTime)
        {
            var dirBranch = new ShareDirectoryClient(_azureServicePlanConnectionStringPlan, _clientCodeShareName, NameCompany ?? "");
            dirBranch.CreateIfNotExists();

            var dirModule = new ShareDirectoryClient(_azureServicePlanConnectionStringPlan, _clientCodeShareName, $"{NameCompany}/{DateTime}");
            await dirModule.CreateIfNotExistsAsync();
        }
        private async Task<ShareDirectoryClient> GetFolder(string NameCompany, dynamic DateTime)
        {
            await InitializeAsyncEmployeeImage(NameCompany, DateTime);
            return new ShareDirectoryClient(_azureServicePlanConnectionStringPlan, _clientCodeShareName, $"{NameCompany}/{DateTime}");
        }
        /// <summary>
        /// The file client only points at the path; nothing exists on the share until UploadFile
        /// calls Create.
        /// </summary>
        private async Task<ShareFileClient> GetFile(string fileName, string NameCompany, dynamic DateTime)
        {
            var shareDirectoryEmployeesImage = await GetFolder(NameCompany, DateTime);
            return shareDirectoryEmployeesImage.GetFileClient(fileName);
        }

        /// <summary>
        /// The stream must report its Length. That length sets the new file's size and the single
        /// range uploaded, so a 500-byte stream gives a 500-byte file written as range 0 to 499.
        /// </summary>
        public async Task<Response<ShareFileUploadInfo>> UploadFile(string fileName, Stream stream, string NameCompany, dynamic DateTime)
        {
            ShareFileClient sharedFolder = await GetFile(fileName, NameCompany, DateTime);

            ////create the new File.
            sharedFolder.Create(stream.Length);
            // b) call upload Range to upload the content.
            return await sharedFolder.UploadRangeAsync(new HttpRange(0, stream.Length), stream);
        }
        public ShareDirectoryClient GetFolderNotAsync()
        {
            return new ShareDirectoryClient(_azureServicePlanConnectionStringPlan, _clientCodeShareName, null);
        }
        /// <summary>
        /// Recursively mirrors the share into the tree: one node per directory, with file names as
        /// leaf nodes and subdirectories as child subtrees.
        /// </summary>
        public void DirectoryClient(ShareDirectoryClient directory, TreeNodeCollection addInMe)
        {
            List<ShareFileItem> results = new List<ShareFileItem>();
            // The root client is built with a null path and so has no directory name, which is why
            // it falls back to the share name as its label.
            string text = !string.IsNullOrEmpty(directory.Name) ? directory.Name : directory.ShareName;
            TreeNode curNode = addInMe.Add(text);
            // A directory that does not exist still gets its node, but the node has no children.
            if (directory.Exists())
            {
                results = directory.GetFilesAndDirectories().ToList();
                results.ForEach(p =>
                {
                    if (p.IsDirectory)
                    {
                        ShareDirectoryClient directoryClient = new ShareDirectoryClient(_azureServicePlanConnectionStringPlan, _clientCodeShareName, directory.Path + "/" + p.Name);
                        DirectoryClient(directoryClient, curNode.Nodes);
                    }
                    else
                    {
                        curNode.Nodes.Add(p.Name, p.Name);
                    }
                });
            }
        }
        /// <summary>
        /// A local file-system counterpart of DirectoryClient; each file node is keyed by the
        /// file's full path and shows only its short name.
        /// </summary>
        private void BuildTree(DirectoryInfo directoryInfo, TreeNodeCollection addInMe)
        {
            TreeNode curNode = addInMe.Add(directoryInfo.Name);
            foreach (FileInfo file in directoryInfo.GetFiles())
            {
                curNode.Nodes.Add(file.FullName, file.Name);
            }
            foreach (DirectoryInfo subdir in directoryInfo.GetDirectories())
            {
                BuildTree(subdir, curNode.Nodes);
            }
        }
        /// <summary>
        /// If no file was deleted at that path, the same name is passed to DeleteFolder and handled
        /// as a directory.
        /// </summary>
        public async Task DeleteFile(string fileName)
        {
            var file = await GetFile(fileName);
            var files = await file.DeleteIfExistsAsync();
            if (!files)
            {
                await DeleteFolder(fileName);
            }
        }
        public async Task DownloadFile(string fileName)
        {

            var file = await GetFile(fileName);

            // Saved under the file's name relative to the working directory; through the client, which
            // signs the request with the account's key (the share takes no unsigned request).
            var download = await file.DownloadAsync();
            using (var local = File.Create(file.Name))
                await download.Value.Content.CopyToAsync(local);
        }
        private async Task<ShareDirectoryClient> GetFolder(string fileName)
        {
            return new ShareDirectoryClient(_azureServicePlanConnectionStringPlan, _clientCodeShareName, fileName ?? "");
        }
        private async Task<ShareFileClient> GetFile(string fileName)
        {
            var shareDirectoryEmployeesImage = await GetFolder(fileName);
            return shareDirectoryEmployeesImage.GetFileClient("");
        }

        /// <summary>
        /// Removes each direct child that is a file and then attempts to delete the directory
        /// itself.
        /// </summary>
        public async Task DeleteFolder(string directoryName)
        {
            // Get a reference to a directory
            ShareDirectoryClient dir = await GetFolder(directoryName);
            var files = await dir.ExistsAsync();
            if (files)
            {
                // List files and directories in this directory
                var dirChildren = dir.GetFilesAndDirectories().ToList();
                foreach (ShareFileItem item in dirChildren)
                {
                    if (!item.IsDirectory)
                        await dir.GetFileClient(item.Name).DeleteIfExistsAsync();
                }
            }
            // This runs even when the directory was not found, because DeleteIfExistsAsync simply
            // reports false in that case.
            await dir.DeleteIfExistsAsync();
        }
    }
}
