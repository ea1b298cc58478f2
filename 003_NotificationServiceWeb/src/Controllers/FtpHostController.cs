/*
 * Zips the site's _FilesForFTP/Files folder and uploads the archive over FTP when the page is
 * posted. The POST Index rebuilds Files.zip from scratch. PostDatatoFTP then sends it to the host
 * and account given by the FtpHost, FtpUserName and FtpPassword app settings.
 */
using System;
using System.Net;
using System.Web;
using System.Web.Mvc;


namespace NotificationServiceWeb.Controllers
{
    public class FtpHostController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }

        [HttpPost]
        public ActionResult Index(string nothing)
        {
            string fileFolderPath = "~/_FilesForFTP/";
            string FolderToZip = "Files";
            string filesName = "Files.zip";

            string filePath = fileFolderPath + FolderToZip;
            string zipFilePath = fileFolderPath + filesName;

            // Any existing archive is deleted first, because CreateFromDirectory throws if the
            // target file already exists.
            System.IO.FileInfo f = new System.IO.FileInfo(Server.MapPath(zipFilePath));
            if (f.Exists)
                f.Delete();


            System.IO.Compression.ZipFile.CreateFromDirectory(Server.MapPath(filePath), Server.MapPath(zipFilePath));
            PostDatatoFTP(filesName, Server.MapPath(zipFilePath));

            return View();
        }

        private void PostDatatoFTP(string zipFileName, string zipFilePath)
        {
            try
            {
                // The upload path is appended directly to the FtpHost setting, so that setting
                // must end with a slash.
                string newFileToUpload = @"site/wwwroot/_TestFTP/" + zipFileName;
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["FtpHost"] + newFileToUpload);




                request.CachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.CacheIfAvailable);
                request.Method = System.Net.WebRequestMethods.Ftp.UploadFile;
                request.KeepAlive = false;
                // Binary mode transfers the zip bytes unchanged, and passive mode makes the client
                // open the data connection.
                request.UseBinary = true;
                request.UsePassive = true;
                request.Credentials = new NetworkCredential(System.Configuration.ConfigurationManager.AppSettings["FtpUserName"], System.Configuration.ConfigurationManager.AppSettings["FtpPassword"]);

                //load the file
                byte[] fileContents = System.IO.File.ReadAllBytes(zipFilePath);
                // The whole archive is read into memory, and its size is declared as the upload
                // length.
                request.ContentLength = fileContents.Length;

                //upload file
                System.IO.Stream requestStream = request.GetRequestStream();
                requestStream.Write(fileContents, 0, fileContents.Length);
                requestStream.Close();

                FtpWebResponse response = (FtpWebResponse)request.GetResponse();

                response.Close();
            }
            catch (WebException ex)
            {
                // FTP errors and all other exceptions end in these catch blocks, so Index returns
                // the same view whether or not the upload succeeded.
                FtpWebResponse ftpResponse = ex.Response as FtpWebResponse;
                String status = ftpResponse != null ? ftpResponse.StatusDescription : null;
            }
            catch (System.Exception)
            {

            }

        }

    }
}
