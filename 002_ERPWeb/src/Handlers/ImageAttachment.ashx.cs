/*
 * Streams a stored attachment from the selected branch's archive folder, under a subfolder and a
 * seven-digit folder named from the code. Any failure, including a bad code, a missing file or a
 * path outside the archive, serves a placeholder image and logs the exception. Every response is
 * marked publicly cacheable for one hour.
 */
using System;
using System.IO;
using System.Web;
using ERPWeb.Helper;

namespace ERPWeb.Handlers
{
    public class ImageAttachment : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            string folderName = context.Request.QueryString["folderName"];
            string employeeCode = context.Request.QueryString["code"];
            string fileNameStr = context.Request.QueryString["filePath"];


            // If any of the three query values is missing, the handler returns an empty response
            // without logging.
            if ((string.IsNullOrEmpty(folderName) || string.IsNullOrEmpty(employeeCode))
              || string.IsNullOrEmpty(fileNameStr))
            {
                //don't process the request
                return;
            }

            byte[] bytes;
            try
            {
                // A non-numeric code throws here and falls through to the placeholder image.
                int number = Convert.ToInt32(employeeCode);

                string basePath = Path.GetFullPath(HttpContext.Current.Server.MapPath(CommonHelper.SelectedBranch.ArchiveFolder ?? ""));
                // The code is zero-padded, so "42" becomes folder "0000042". GetFullPath resolves
                // ".." segments before the containment check.
                string filePath = Path.GetFullPath(Path.Combine(basePath,
                    folderName, number.ToString("0000000"),
                    fileNameStr));

                if (!IsInsideFolder(filePath, basePath))
                {
                    throw new UnauthorizedAccessException("The requested file is outside the archive folder.");
                }

                bytes = File.ReadAllBytes(filePath);
            }
            catch (Exception e)
            {
                //get invalid image stream
                string invalidImagePath = HttpContext.Current.Server.MapPath("~/Content/Images/imageThumb.png");
                // The placeholder is read from a fixed application path.
                bytes = File.ReadAllBytes(invalidImagePath);
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Show File Error", false);
            }

            TimeSpan validFor = new TimeSpan(1, 0, 0);
            // Varying by every parameter gives each folder, code and file combination its own
            // cache entry.
            context.Response.Cache.VaryByParams["*"] = true;
            context.Response.Cache.SetExpires(DateTime.Now.Add(validFor));
            context.Response.Cache.SetMaxAge(validFor);
            context.Response.Cache.SetCacheability(HttpCacheability.Public);
            // The content type comes from the requested file name, so a placeholder served for a
            // ".pdf" request is labelled as a PDF.
            context.Response.ContentType = MimeMapping.GetMimeMapping(fileNameStr);
            context.Response.BinaryWrite(bytes);



        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        private static bool IsInsideFolder(string path, string folder)
        {
            // A trailing separator is added so that a sibling such as "Archive2" does not pass as
            // being inside "Archive". The comparison ignores case.
            string root = folder.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? folder
                : folder + Path.DirectorySeparatorChar;
            return path.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

    }

}
