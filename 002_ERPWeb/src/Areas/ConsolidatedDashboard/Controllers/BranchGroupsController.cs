/*
 * Serves branch group maintenance: a listing page, a Kendo grid source, an add/edit form, and save
 * and delete posts. Every action goes through a BranchGroupsRepository built per request from the
 * app connection string, client code and language. Actions that check rights test their own
 * ConsolidatedDashboardPrivileges value first. POST actions answer with JSON carrying success and
 * a resource message, and any exception is logged and answered with GeneralError.
 */
using BLL.Common;
using Kendo.Mvc.Extensions;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Models.Base;
using Models.Base.Resources;
using Models.ConsolidatedDashboard;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    public class BranchGroupsController : BaseController
    {
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)ConsolidatedDashboardPrivileges.ViewBranchGroup))
                return View(UnAuthorized);
            return View();
        }

        /// <summary>
        /// ToDataSourceResult applies the grid's paging, sorting and filtering to the whole GetAll
        /// list before it is sent as JSON.
        /// </summary>
        public ActionResult BranchGroups_Read([Kendo.Mvc.UI.DataSourceRequest] Kendo.Mvc.UI.DataSourceRequest request)
        {
            var repository = new BLL.ConsolidatedDashboard.BranchGroupsRepository(AppConnectionString, ClientCode, CurrentLanguage);
            return Json(repository.GetAll().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult Save(Nullable<int> id)
        {

            // The privilege depends on the mode: no id means adding and needs AddBranchGroup; an
            // id means editing and needs EditBranchGroup.
            ConsolidatedDashboardPrivileges privilege = id == null ? ConsolidatedDashboardPrivileges.AddBranchGroup : ConsolidatedDashboardPrivileges.EditBranchGroup;

            if (!CheckAuthorization((int)privilege))
                return View(UnAuthorized);
            BranchGroupModel model;

            var repository = new BLL.ConsolidatedDashboard.BranchGroupsRepository(AppConnectionString, ClientCode, CurrentLanguage);

            // Editing loads the stored group by id; adding starts from an empty BranchGroupModel.
            if (id != null)
                model = repository.GetById(id.GetValueOrDefault());
            else
                model = new BranchGroupModel();

            // AJAX callers get a partial view; other requests get the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [HttpPost]
        public ActionResult Save(BranchGroupModel model)
        {
            // Saving is checked against its own SaveBranchGroup privilege, whichever form opened
            // it.
            if (!CheckAuthorization((int)ConsolidatedDashboardPrivileges.SaveBranchGroup))
            {
                return View(UnAuthorized);
            }

            try
            {
                var result = false;
                string message;

                var repository = new BLL.ConsolidatedDashboard.BranchGroupsRepository(AppConnectionString, ClientCode, CurrentLanguage);

                // Save returns a count; any value above zero is success, and zero or negative is
                // failure.
                int res = repository.Save(model);
                if (res > 0)
                {
                    result = true;
                }

                if (result)
                {
                    result = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    result = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                // success and error are returned together; error carries the success text when
                // saving worked.
                return Json(new { success = result, error = message });

            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Cost Type Error");
            }
            // Reached only after an exception has been logged.
            return Json(new { success = false, error = ValidationMessageRes.GeneralError });
        }
        [HttpPost]
        public ActionResult Delete(Nullable<int> id)
        {
            var Privilege = ConsolidatedDashboardPrivileges.DeleteBranchGroup;

            // Deletion is gated by DeleteBranchGroup.
            if (!CheckAuthorization((int)Privilege))
                return View(UnAuthorized);

            try
            {
                var result = false;
                string message;

                var repository = new BLL.ConsolidatedDashboard.BranchGroupsRepository(AppConnectionString, ClientCode, CurrentLanguage);

                // The nullable id is passed straight to the repository, and a positive return
                // marks success.
                int res = repository.Delete(id);
                if (res > 0)
                {
                    result = true;
                }

                if (result)
                {
                    result = true;
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    result = false;
                    message = ValidationMessageRes.SaveFailed;
                }

                return Json(new { success = result, error = message });

            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Cost Type Error");
            }
            return Json(new { success = false, error = ValidationMessageRes.GeneralError });
        }
    }
}
