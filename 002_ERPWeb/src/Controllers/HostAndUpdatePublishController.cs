/*
 * Lists the integration APIs a client may host and installs or updates one of them as an IIS site.
 * Index reads the client's licensed modules, maps each to an API id and shows the matching API
 * records. HostAPI works in a fixed order. It prepares the staging and hosting folders, then
 * either creates a new app pool and site or stops the existing site. Next it downloads the RAR
 * archive from the client's FTP API URL, extracts it, copies it over the hosting folder and clears
 * the staging folder. On an update it finally starts the site again. All IIS work goes through
 * Microsoft.Web.Administration's ServerManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Web.Mvc;
using System.IO;
using SharpCompress.Archives;
using SharpCompress.Archives.Rar;
using SharpCompress.Common;
using Microsoft.Web.Administration;
using System.Net;
using Models.SSTWebClients;

namespace ERPWeb.Controllers
{
  
    public class HostAndUpdatePublishController : BaseController
    {
        public ActionResult Index()
        {

            List<ClientAPIModel> modelData = new List<ClientAPIModel>();
            
            var customerLicenseRepository = new BLL.Common.CustomerLicenseRepository(Helper.CommonHelper.BasicDbConnection, CurrentLanguage);
            var licenseData = customerLicenseRepository.GetCustomerLicenses(Convert.ToInt32(ClientCode));
            // The API list is built only when at least one module is licensed; otherwise the view
            // receives an empty list.
            if (licenseData != null && licenseData.ClientModuleLicenses.Count > 0 && licenseData.ClientModuleLicenses.Count(x => x.IsLicensed) > 0)
            {
               var activeModules= licenseData.ClientModuleLicenses.Where(x => x.IsLicensed).Select(x => x.AppModuleCode).ToList();
                // API id 2 is always offered whenever any module is licensed, on top of the ids
                // mapped from modules.
                List<int> apiIdz = new List<int> { 2 };
                activeModules.ForEach(x => {
                    // Modules with no mapping return null and add nothing.
                    var apiId=GetApiByModuel(x);
                    if (apiId.HasValue)
                        apiIdz.Add(apiId.Value);
                });
                var apiData = customerLicenseRepository.GetAllAPIs();
                // Filtering the full API list with Contains keeps each API once even if two
                // modules map to the same id. For example, licensed modules 10 and 3 give {2, 1,
                // 6}.
                modelData = apiData.Where(x => apiIdz.Contains(x.ApiId)).ToList();
            }

            return View(modelData);
        }

        /// <summary>
        /// Module codes 1 and 16 share API id 5, and any code not listed yields null.
        /// </summary>
        private int? GetApiByModuel(int appModuleCode)
       
        {


            switch (appModuleCode)
            {
                case 10:
                    return 1;
                case 11:
                    return 3;
                case 12:
                    return 4;
                case 1:
                case 16:
                    return 5;
                case 3:
                    return 6;
                case 4:
                    return 10;
                case 15:
                    return 7;
                case 18:
                    return 8;
                case 8:
                    return 9;
                default:
                    return null;
            }

        }

        [HttpPost]
        public ActionResult HostAPI(int apiCode,bool isUpdate)
        {
            try
            {
                // This must run first because it creates extractPath, which HostApplications uses
                // as the new site's physical path. It also removes leftover files from the staging
                // folder.
                prepareFoldersAndGetApiUrl(apiCode, out ClientAPIModel api, out string apiUrl, out string targetDownload, out string extractPath);
               

                var result = "";
                // The site name, app pool name and hosting folder all come from the archive name
                // without its extension, so "Payroll.rar" becomes "Payroll".
                string hostName = Path.GetFileNameWithoutExtension(api.FileName);
                // On an update of an existing site this only stops the site and returns true. For
                // a new name it creates the pool and site. It returns false with a message if the
                // name is taken on a fresh install or if IIS access throws.
                var hostedResult= HostApplications(extractPath, api.PortNo,hostName, out result, isUpdate);

                if (hostedResult)
                {
                    try
                    {
                    var downloadedFilePath = Path.Combine(targetDownload, api.FileName);
                  
                   
                        // These are process-wide settings, applied before the WebClient download
                        // so the transfer uses TLS 1.2.
                        ServicePointManager.Expect100Continue = true;
                        ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                        var excOptions = new ExtractionOptions()
                        {
                            ExtractFullPath = true,
                            Overwrite = true
                        };
                        // The archive is extracted into its own subfolder of the staging folder,
                        // named after the archive.
                        var extFilePath = Path.Combine(targetDownload, Path.GetFileNameWithoutExtension(api.FileName));
                        if (!Directory.Exists(extFilePath))
                            Directory.CreateDirectory(extFilePath);

                        var client = new WebClient();
                        client.DownloadFile(apiUrl, downloadedFilePath);

                        // The archive is disposed right after extraction to release its file
                        // handle before the staging files are deleted below.
                        var archive = RarArchive.Open(downloadedFilePath);
                        archive.WriteToDirectory(extFilePath, excOptions);
                    archive.Dispose();

                    // Files are overwritten in place, so an update replaces the site's files while
                    // the site is stopped.
                    CopyDirectory(extFilePath, extractPath);

                    // Delete downloded file and extracted file
                        DirectoryInfo di = new DirectoryInfo(targetDownload);

                        // Staging cleanup deletes top-level files, then each subdirectory
                        // recursively.
                        foreach (FileInfo file in di.GetFiles())
                        {
                            file.Delete();
                        }
                        foreach (System.IO.DirectoryInfo subDirectory in di.GetDirectories())
                        {
                            subDirectory.Delete(true);
                        }

                    }
                    finally
                    {
                    // Because this is in finally, a site stopped for an update is restarted even
                    // if the download, extraction or copy throws. The exception still reaches the
                    // outer catch afterwards.
                    if (isUpdate)
                    {
                        ServerManager serverManager = new ServerManager();
                        Site site = serverManager.Sites.FirstOrDefault(s => s.Name == hostName);
                        site.Start();
                    }
                    }
                }
                // A non-empty message comes from creating a new site or from a failure, and the
                // error field then carries hostedResult. An update leaves the message empty and
                // falls through to the generic save message.
                if (!string.IsNullOrEmpty(result))
                    return Json(new { error = hostedResult, msg = result });

                result = global::Models.Base.Resources.ValidationMessageRes.SaveSuccess;

                // Throughout this action the error field is true on success and false on failure.
                return Json(new { error= true, msg= result });
            }
            catch (Exception ex)
            { return Json(new { error = false, msg = ex.Message }); }
        }

        /// <summary>
        /// Files are copied before recursing into subfolders. The read-only attribute is cleared on
        /// the source and on any existing target file so the overwriting copy is not refused.
        /// </summary>
        private void CopyDirectory(string sourceDir,string targetDir)
        {
            var dirInfo = new DirectoryInfo(targetDir);
            if (!dirInfo.Exists)
                Directory.CreateDirectory(targetDir);
            foreach (var file in Directory.GetFiles(sourceDir))
            {
                // removing readonly attribute
                System.IO.File.SetAttributes(file, FileAttributes.Normal);

                // removing readonly attribute from target file
                if (System.IO.File.Exists( Path.Combine(targetDir,Path.GetFileName(file))))
                {
                    System.IO.File.SetAttributes(Path.Combine(targetDir, Path.GetFileName(file)), FileAttributes.Normal);
                }

                System.IO.File.Copy(file, Path.Combine(targetDir, Path.GetFileName(file)), true);
            }

            foreach (var subDir in Directory.GetDirectories(sourceDir))
                CopyDirectory(subDir, Path.Combine(targetDir, Path.GetFileName(subDir)));
        }

        /// <summary>
        /// Both folders sit at the root of the drive hosting this application. A base directory of
        /// D:\Apps\ERP\ gives D:\TargetDownload and D:\_SSTProjectsApi\&lt;archive name&gt;.
        /// </summary>
        private void prepareFoldersAndGetApiUrl(int apiCode,out ClientAPIModel api,out string apiUrl, out string targetDownload,out string extractPath)
        {
            var customerLicenseRepository = new BLL.Common.CustomerLicenseRepository(Helper.CommonHelper.BasicDbConnection, CurrentLanguage);
            api = customerLicenseRepository.GetAPIById(apiCode);
            var licenseData = customerLicenseRepository.GetCustomerLicenses(Convert.ToInt32(ClientCode));
            // The download URL is the client's FTP API base joined to the archive file name.
            apiUrl = Path.Combine(licenseData.FtpApiUrl, api.FileName);
            var basedir = AppDomain.CurrentDomain.BaseDirectory;
           
            var driverLetter = Path.GetPathRoot(basedir);
            targetDownload = Path.Combine(driverLetter, "TargetDownload");

            var extractFolder = Path.Combine(driverLetter, "_SSTProjectsApi");
            extractPath = Path.Combine(extractFolder, Path.GetFileNameWithoutExtension(api.FileName));
            if (!Directory.Exists(targetDownload))
                Directory.CreateDirectory(targetDownload);
           
            DirectoryInfo di = new DirectoryInfo(targetDownload);

            // Only top-level files are removed here; subfolders from earlier extractions are
            // cleared after a successful copy in HostAPI.
            foreach (FileInfo file in di.GetFiles())
            {
                file.Delete();
            }

            if (!Directory.Exists(extractPath))
                Directory.CreateDirectory(extractPath);

           

        }



        /// <summary>
        /// A pool that already exists is left unchanged. A new pool gets an empty
        /// ManagedRuntimeVersion, which IIS treats as no managed code, and runs 64-bit in
        /// integrated pipeline mode.
        /// </summary>
        private void CreateAppPool(string poolname)
        {
            using (var serverManager = new ServerManager())
            {
                bool isPoolExists = serverManager.ApplicationPools.Any(x => x.Name == poolname);
                if (!isPoolExists)
                {
                    var newAppPoolConfig = serverManager.ApplicationPools.Add(poolname);
                    newAppPoolConfig.ManagedRuntimeVersion = "";
                    newAppPoolConfig.Enable32BitAppOnWin64 = false;
                    newAppPoolConfig.ManagedPipelineMode = ManagedPipelineMode.Integrated;

                    serverManager.CommitChanges();

                }
            }
        }

        public bool HostApplications(string urlPath, int port, string websiteName, out string message,bool isUpdate)

        {
            message = string.Empty;

            ServerManager serverManager = new ServerManager();

            try
            {
                var websitexist = IsWebsiteExists(websiteName);

                // Both flags are already evaluated, so the non-short-circuit & gives the same
                // result as &&.
                if (isUpdate & websitexist)
                {
                    Site site = serverManager.Sites.FirstOrDefault(s => s.Name == websiteName);
                    site.Stop();
                    return true;
                }
                if (!isUpdate & websitexist)
                {
                    message = "Name should be unique, " + websiteName + "  is already exists. ";
                    return false;
                }

                CreateAppPool(websiteName);
                string AppPoolName = websiteName;
                // The binding "*:port:" listens on all IP addresses without a host header. For
                // example, port 8081 gives "*:8081:".
                Site newSite = serverManager.Sites.Add(websiteName, "http", string.Format("*:{0}:", port), urlPath);
                // The site is tied to the app pool that CreateAppPool just made under the same
                // name.
                newSite.ApplicationDefaults.ApplicationPoolName = AppPoolName;

                // Enable Trace Failed Request Rule
                newSite.TraceFailedRequestsLogging.Enabled = true;
                newSite.TraceFailedRequestsLogging.Directory = @"C:\inetpub\customfolder\site";
                
                // Commit Changes

                serverManager.CommitChanges();

                message = "New website  " + websiteName + " added sucessfully";

                return true;
            }
            catch (Exception ex)
            {
                // Any IIS failure is turned into a false result with the exception text prefixed,
                // rather than thrown.
                message = "Cant acess IIs. " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The check scans all sites and stops at the first exact, case-sensitive name match.
        /// </summary>
        public bool IsWebsiteExists(string strWebsitename)
        {
            ServerManager siteManager = new ServerManager();
            bool blnFound = false;

            SiteCollection webSiteCollection = siteManager.Sites;

            foreach (Site site in webSiteCollection)
            {
                if (site.Name == strWebsitename)
                {
                    blnFound = true;
                    break;
                }
                else
                {
                    blnFound = false;
                }
            }

            return blnFound;
        }

    }
}
