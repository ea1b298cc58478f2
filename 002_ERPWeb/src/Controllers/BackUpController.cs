/*
 * Serves a backup page and runs a SQL Server BACKUP DATABASE for the current branch database into
 * a directory taken from the branch settings. Index puts the database name in TempData for the
 * view. BackUpAction checks the menu permission, makes sure the directory exists and builds and
 * runs the statement.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Common;
using Models.Logging;
using Models.SSTWebClients;
using ERPWeb.Helper;
using BLL.Logging;
using SSTWebClients;
using BLL.Base;

namespace ERPWeb.Controllers
{
    using Models = global::Models;
    public class BackUpController : BaseController
    {
        /// <summary>
        /// GET: Backup index page
        /// </summary>
        /// <returns></returns>
        [Audit]
        public ActionResult Index()
        {
            TempData["databaseName"] = CommonHelper.BranchDatabaseName;
            return View();
        }

        /// <summary>
        /// Back up the current branch database to the configured backup path
        /// </summary>
        /// <returns></returns>
        public ActionResult BackUpAction()
        {
            // Without the BackUp menu right the UnAuthorized view is returned and no backup runs.
            if (!CheckAuthorization((int)MenuCodes.BackUp))
            {
                return View(UnAuthorized);
            }

            try
            {
                var backUpPath = CommonHelper.SelectedBranch.GetAppSettingByKey(Models.SSTWebClients.ClientKeySetting.BackupAndRestoreDir);
                if (!System.IO.Directory.Exists(backUpPath))
                {
                    System.IO.Directory.CreateDirectory(backUpPath);
                }
                DatabaseConfigurationRepository dbconfig = new DatabaseConfigurationRepository(CommonHelper.BranchAppConnection);

                // Doubling "]" and "'" keeps the name inside its brackets and the path inside its
                // quoted literal. The file name ends with a ddMMyyyy_HHmmss timestamp plus ".Bak".
                dbconfig.UpdateDatabase("BACKUP DATABASE [" + CommonHelper.BranchDatabaseName?.Replace("]", "]]") + "] To DISK ='\\" + (backUpPath + CommonHelper.BranchDatabaseName + System.DateTime.Now.ToString("ddMMyyyy_HHmmss")).Replace("'", "''") + ".Bak'");
                
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the page reloads either way.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Exception, " Error backup database ");
            }

            return View("Index");
        }
       
    }
}
