/*
 * Receives chunked file uploads over POST. A "create" action returns a bare file name and "append"
 * adds base64-decoded bytes to that file in the signed-in user's temp folder. The client is
 * expected to call create first, then send chunks in order, since each chunk is appended to the
 * end of the file. Any exception, such as a missing action, a non-POST request or bad base64,
 * produces a 400 response with a generic message.
 */
using ERPWeb.Helper;
using Models.Common;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Web;
using System.Web.SessionState;

namespace ERPWeb.Handlers
{

    /// <summary>
    /// Uploads files.
    /// </summary>
    public class UploadHandler : IHttpHandler, IRequiresSessionState
    {
        /// <summary>
        /// Gets a value indicating whether this handler can be reused for subsequent requests.
        /// </summary>
        public bool IsReusable
        { get { return false; } }

        /// <summary>
        /// Handles a request.
        /// </summary>
        /// <param name="context">The HTTP context.</param>
        public void ProcessRequest(HttpContext context)
        {
            try
            {
                // Other HTTP methods get an empty 200 response.
                if (context.Request.HttpMethod == "POST")
                {
                    // request parameters
                    NameValueCollection p = context.Request.Params;

                    // check the action
                    switch (p["action"].ToLower())
                    {
                        case "create":
                            // Only the name is returned; create touches no file.
                            context.Response.Write(Create(p["fname"], p["ext"]));
                            break;
                        case "append":
                            // Bad base64 throws FormatException, which is caught below and returns
                            // 400.
                            Append(p["name"], Convert.FromBase64String(p["data"]));
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 400;
                context.Response.StatusDescription = "Bad Request";
                string message = "The upload request could not be processed.";
                context.Response.Write(message);
            }
        }

        /// <summary>
        /// Creates a file.
        /// </summary>
        /// <param name="fname">The Name of the file.</param>
        /// <param name="ext">The file extension.</param>
        /// <returns>
        /// The file name.
        /// </returns>
        private string Create(string fname, string ext)
        {
            // Replaces the extension and drops any directory part. For example, "a/b/report.tmp"
            // with "pdf" gives "report.pdf".
            return Path.GetFileName(Path.ChangeExtension(fname, ext));
        }

        /// <summary>
        /// Appends a specified file.
        /// </summary>
        /// <param name="name">The file name.</param>
        /// <param name="data">The byte data.</param>
        private void Append(string name, byte[] data)
        {
            // Reading the session depends on IRequiresSessionState. With no signed-in user, the
            // chunk is silently dropped.
            var currentUser = HttpContext.Current.Session?["LoggedUser"] as LoggedUser;
            if (currentUser != null)
            {
                // The user code is padded to seven digits, so user 7 writes under "...0000007".
                string userFolderPath = System.Web.Hosting.HostingEnvironment.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + currentUser.UserCode.ToString("0000000"));
                if (!System.IO.Directory.Exists(userFolderPath))
                {
                    System.IO.Directory.CreateDirectory(userFolderPath);
                }

                // GetFileName keeps the name inside the user folder. FileMode.Append creates the
                // file on the first chunk.
                using (FileStream stream = File.Open(Path.Combine(userFolderPath, Path.GetFileName(name)),
                     FileMode.Append))
                {
                    stream.Write(data, 0, data.Length);
                }
            }
        }
    }
}
