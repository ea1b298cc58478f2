/*
 * Manages which system menus belong to each licensed application module and which privileges each
 * group holds. Index fills ViewBag with the licensed app modules and system menus and seeds
 * Session["firstModule"]. LoadPrivilegeView returns a module's privileges as rendered HTML inside
 * JSON. ChangePrivilege stores the currently checked list in Session["ChangePrivList"], and
 * CheckChangePrivilege later compares a new list against it, so ChangePrivilege must run first.
 * Save and SaveChangeSelect take comma-separated lists: every entry in the reset list is cleared,
 * one call each, before any entry in the add list is added.
 */
using System.Collections.Generic;
using System.Linq;
using BLL.Common;
using Models.Common;
using System;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    public class SystemMenuModuleController : BaseController
    {
        #region Declaration
        #endregion
        #region Actions

        #region Index
        [Audit]
        public ActionResult Index()
        {
            // Users without the view permission get the UnAuthorized view instead of the page;
            // LoadPrivilegeView repeats the same check.
            if (!CheckAuthorization((int)Enums.Permissions.SystemMenuModule_View))
            {
                return View(UnAuthorized);
            }

            var appService = new AppModuleRepository(ConnectionString, CurrentLanguage);
            var appModules = appService.GetLicensedAppModules();
            ViewBag.AppModules = appModules;

            // The first licensed module's code is exposed for the view; when there are no modules,
            // FirstAppModuleCode is left unset.
            if (appModules!=null && appModules.Any())
            {
                var mod = appModules.First();
                ViewBag.FirstAppModuleCode = mod.AppModuleCode;
            }

            var securityService = new SecurityRepository(ConnectionString, CurrentLanguage);
            var modules = securityService.GetSystemMenusForAppModuel();
            ViewBag.Modules = modules;
            // Session["firstModule"] always gets a value here: the first menu's code, or 0 when
            // there are no menus.
            if (modules != null && modules.Any())
            {
                Session["firstModule"] = modules.First().SystemMenuCode;
            }
            else
            {
                Session["firstModule"] = 0;
            }

            // Ajax requests receive only the partial view, for loading into an existing page.
            if (Request.IsAjaxRequest())
                return PartialView();



            return View();
        }


        [HttpPost]
        public ActionResult LoadPrivilegeView(string appModules, int module = 0)
        {
            if (!CheckAuthorization((int)Enums.Permissions.SystemMenuModule_View))
            {
                return View(UnAuthorized);
            }
            try
            {
                // The selected module is stored in session before the lookup, so it is kept even
                // when the lookup below fails.
                Session["firstModule"] = module;
                var service = new SecurityRepository(ConnectionString, CurrentLanguage);
                // int.Parse throws on a null or non-numeric appModules. That, and any repository
                // or rendering error, lands in the catch, which returns success false with a plain
                // message.
                var privileges = service.GetSecurityPrivilegesByModuel(int.Parse(appModules));
                return Json(new { success = true, title = "Privileges", view = RenderRazorViewToString("AppModulePrivileges", privileges) });
            }
            catch (Exception)
            {
                return Json(new { success = false, title = "Privileges", view = "Load Module Privileges Failed" });
            }

        }


        [HttpPost]
        public ActionResult SaveChangeSelect(string groups, string privilages, string privilagesReset)
        {
            if (!CheckAuthorization((int)Enums.Permissions.SystemMenuModule_Edit))
            {
                return View(UnAuthorized);
            }
            if (groups == null)
            {
                return Json(new { success = false, title = "Save", message = "Save Group Module Privileges Failed" });
            }
            // Null or empty inputs become empty lists. For example, privilages "3,7" gives the
            // entries "3" and "7", and each is added for the group.
            var privilegess = string.IsNullOrEmpty(privilages) ? new List<string>() : privilages.Split(',').ToList();
            var privilagesResetT = string.IsNullOrEmpty(privilagesReset) ? new List<string>() : privilagesReset.Split(',').ToList();
            var groupService = new SecurityRepository(ConnectionString, CurrentLanguage);
            var freshDate = GetClientDateTime(DateTime.UtcNow);
            var securityUser = CurrentUser.UserCode;
            // Clearing runs before adding, so a privilege named in both lists is first cleared and
            // then added again.
            foreach (var privilege in privilagesResetT)
            {

                groupService.ClearGroupPrivilage(privilege, Convert.ToInt32(groups));
            }
            // With nothing to add, the call reports success once the resets alone are done.
            if (string.IsNullOrEmpty(privilages) || privilegess.Count <= 0)
            {
                return Json(new { success = true, title = "Save", message = "Save Group Module Privileges Succeded" });
            }

            foreach (var privilage in privilegess)
            {
                // Every added privilege gets the client-local time computed once above and the
                // current user's code converted to int.
                groupService.AddGroupPrivilege(Convert.ToInt32(groups), privilage, freshDate, Convert.ToInt32(securityUser));
            }

            return Json(new { success = true, title = "Save", message = "Save Group Module Privileges Succeded" });
        }

        /// <summary>
        /// Returns true when the posted list differs from the list stored by ChangePrivilege in
        /// either direction. Except works as a set difference, so order and duplicates are ignored.
        /// Example: stored "1,2" and posted "2,3" give removed {1} and added {3}, so the result is
        /// true.
        /// </summary>
        [HttpPost]
        public ActionResult CheckChangePrivilege(string privilages)
        {

            var postedPrivileges = privilages.Split(',').ToList();
            var previousPrivileges = (List<string>)Session["ChangePrivList"];
            var change = false;

            var removedPrivileges = previousPrivileges.Except(postedPrivileges).ToList(); //deleted item
            var addedPrivileges = postedPrivileges.Except(previousPrivileges).ToList();
            if (removedPrivileges.Count > 0 || addedPrivileges.Count > 0)
            {
                change = true;
            }


            return Json(change);
        }

        /// <summary>
        /// Follows the same steps as SaveChangeSelect, but edits the menu-to-module links through
        /// AppModuleRepository instead of group privileges, and records no date or user.
        /// </summary>
        [HttpPost]
        public ActionResult Save(string appModules, string privilages, string privilagesReset)
        {
            if (!CheckAuthorization((int)Enums.Permissions.SystemMenuModule_Edit))
            {
                return View(UnAuthorized);
            }
            if (appModules == null)
            {
                return Json(new { success = false, title = "Save", message = "Save Group Module Privileges Failed" });
            }
            var privilegess = string.IsNullOrEmpty(privilages) ? new List<string>() : privilages.Split(',').ToList();
            var privilagesResetT = string.IsNullOrEmpty(privilagesReset) ? new List<string>() : privilagesReset.Split(',').ToList();
            var groupService = new AppModuleRepository(ConnectionString, CurrentLanguage);
            foreach (var privilege in privilagesResetT)
            {
                groupService.ClearSystemMenuModule(privilege, Convert.ToInt32(appModules));
            }
            if (string.IsNullOrEmpty(privilages) || privilegess.Count <= 0)
            {
                return Json(new { success = true, title = "Save", message = "Save Group Module Privileges success" });
            }

            foreach (var privilage in privilegess)
            {
                groupService.AddSystemMenuModule(Convert.ToInt32(appModules), privilage);
            }

            return Json(new { success = true, title = "Save", message = "Save Group Module Privileges Succeded" });
        }

        /// <summary>
        /// Keeps the snapshot of checked privileges that CheckChangePrivilege compares against
        /// later. A null privilages throws on Split.
        /// </summary>
        [HttpPost]
        public ActionResult ChangePrivilege(string privilages)
        {

            var privilegess = privilages.Split(',').ToList();
            Session["ChangePrivList"] = privilegess;
            return Json(true);
        }



        #endregion

        #endregion
    }
}
