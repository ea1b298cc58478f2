/*
 * Shows the workflow reports page to authorized users and answers whether a requested report file
 * exists inside the application folder, using the same base-path containment check as the report
 * resolvers.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Mvc;
using BLL.Common;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using ERPWeb.Models;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using SST.Integration;


namespace ERPWeb.Areas.WorkFlow.Controllers
{
    public class WorkFlowReportsController : BaseController
    {

        #region --------------------View--------------------
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)WindowsCodes.WorkFlowReports))
                return View(UnAuthorized);

            ViewBag.UserCode = CurrentUser.UserCode;
            return View();
        }
        #endregion
        [HttpPost]
        public JsonResult CheckReportUrlExist(string reportUrl)
        {
            bool flag = false;
            var basePath = GetApplicationBasePath();
            var data = Path.GetFullPath(Path.Combine(basePath, reportUrl));

            // Returns true only when the resolved path stays under the separator-terminated base
            // folder and the file exists; a path such as "..\x.trdx" resolves outside and yields
            // false without any file check.
            if (data.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) && System.IO.File.Exists(data))
            {
                flag =  true;
            }

            return Json(flag);
        }

        private static string GetApplicationBasePath()
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(CommonHelper.ApplicationPath) ? "." : CommonHelper.ApplicationPath);
            return basePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }
    }
}
