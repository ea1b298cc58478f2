/*
 * Manages which branches each user may see in the consolidated dashboard. Index lists security
 * groups for the current user, the grid reads one user's branch assignments, and SaveUserBranchs
 * posts the edited list back. Branch lookups are also served as JSON with short output caching.
 */
using BLL.Common;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Models.Base;
using Models.ConsolidatedDashboard;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using Models.SSTWebClients;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    public class BranchPrivilegesController : BaseController
    {
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)ConsolidatedDashboardPrivileges.ViewBranchPrivilege))
                return View(UnAuthorized);

            var repository = new BLL.Common.SecurityGroupRepository(ConnectionString, CurrentLanguage);
            // The groups offered on the page are loaded for the current user's code and passed
            // through ViewBag.Groups.
            ViewBag.Groups = repository.GetAll(CurrentUser.UserCode);
            return View();

        }

        public ActionResult BranchPrivileges_Read([DataSourceRequest] DataSourceRequest request, int? userId)
        {

            // The repository is built on ConnectionString, yet ClientCode and AppConnectionString
            // are also passed to GetSecurityUserBranchs along with the optional userId.
            var repository = new BLL.ConsolidatedDashboard.SecurityUserBranchRepository(ConnectionString, CurrentLanguage);
            var result = repository.GetSecurityUserBranchs(userId,ClientCode,AppConnectionString);
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [AcceptVerbs(HttpVerbs.Post)]
        [JsonFilter(Param = "userBranchsList", JsonDataType = typeof(List<SecurityUserBranchModel>))]
        public ActionResult SaveUserBranchs(List<SecurityUserBranchModel> userBranchsList)
        {
            try
            {
                // Unauthorized callers get saveSuccess false as JSON rather than a view.
                if (!CheckAuthorization((int)ConsolidatedDashboardPrivileges.ViewBranchPrivilege))
                    return Json(new { saveSuccess = false, });

                var repository = new BLL.ConsolidatedDashboard.SecurityUserBranchRepository(ConnectionString, CurrentLanguage);

                repository.SaveUserBranchs(userBranchsList);
                // Success is read from OperationResult after the save call; any value not above
                // zero reports false.
                var result = repository.OperationResult > 0;
                return Json(new { saveSuccess = result });

                
            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save User Branchs Error");
            }
            return Json(new { saveSuccess = false, });
        }

        /// <summary>
        /// Cached only in the browser for 60 seconds, because the result depends on the current
        /// user's code.
        /// </summary>
        [OutputCache(Duration = 60, Location = System.Web.UI.OutputCacheLocation.Client)]
        public JsonResult GetUserBranches()
        {
            var repository = new BLL.ConsolidatedDashboard.SecurityUserBranchRepository(ConnectionString, CurrentLanguage);
            var res = repository.GetUserBranches(CurrentUser.UserCode, ClientCode, AppConnectionString);
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Uses the default cache location, so one branch list may be served to any caller for 60
        /// seconds.
        /// </summary>
        [OutputCache(Duration = 60)]
        public JsonResult GetBranches()
        {
            var repository = new BLL.ConsolidatedDashboard.BranchRepository(AppConnectionString, ClientCode, CurrentLanguage);
            var res = repository.GetBranches();
            return Json(res, JsonRequestBehavior.AllowGet);
        }
    }
}
