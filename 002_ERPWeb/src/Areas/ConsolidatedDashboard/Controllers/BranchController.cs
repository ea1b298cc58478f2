/*
 * Serves the branch screens of the consolidated dashboard. Each action that checks rights tests a
 * ConsolidatedDashboardPrivileges value first, then builds a BranchRepository from the app
 * connection string, client code and current language, and returns a view or JSON. The grid read
 * and lookup actions return repository lists as JSON over GET. Save's GET form loads a branch or
 * an empty model, and its POST writes only the rooms count of an existing branch. Exceptions in
 * the POST actions are logged and answered with success false and a resource message.
 */
using BLL.Common;
using Kendo.Mvc.Extensions;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Models.Base;
using Models.Base.Resources;
using Models.SSTWebClients;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    public class BranchController : BaseController
    {
        [Audit]    
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)ConsolidatedDashboardPrivileges.ViewBranch))
                return View(UnAuthorized);
            return View();
        }

        /// <summary>
        /// Kendo grid source: ToDataSourceResult pages, sorts and filters the full GetAll list
        /// according to the request, and AllowGet lets the grid fetch it by GET.
        /// </summary>
        public ActionResult Branch_Read([Kendo.Mvc.UI.DataSourceRequest] Kendo.Mvc.UI.DataSourceRequest request)
        {
            var repository = new BLL.ConsolidatedDashboard.BranchRepository(AppConnectionString, ClientCode, CurrentLanguage);
            return Json(repository.GetAll().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult Save(int? id)
        {
            // Opening the form needs ViewEditBranch, whether or not an id is given.
            var privilege = ConsolidatedDashboardPrivileges.ViewEditBranch;

            if (!CheckAuthorization((int)privilege))
                return View(UnAuthorized);

            BranchModel model;
            var repository = new BLL.ConsolidatedDashboard.BranchRepository(AppConnectionString, ClientCode, CurrentLanguage);

            // A given id loads that branch through GetByBrancheId; no id yields an empty
            // BranchModel.
            if (id != null)
                model = repository.GetByBrancheId(id.GetValueOrDefault());
            else
                model = new BranchModel();
            // The view receives the requested id and the repository's IsHotel flag through
            // ViewBag.
            ViewBag.BranchId = id;
            ViewBag.IsHotel = repository.IsHotel();
            // AJAX requests get a partial view to embed; direct navigation gets the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            else
                return View(model);
        }

        [HttpPost]
        public ActionResult Save(BranchModel model)
        {
            if (!CheckAuthorization((int)ConsolidatedDashboardPrivileges.SaveBranch))
            {
                return View(UnAuthorized);
            }

            try
            {
                var result = false;
                string message;
                var repository = new BLL.ConsolidatedDashboard.BranchRepository(AppConnectionString, ClientCode, CurrentLanguage);

                // Only an existing branch is written, through EditRoomsCount; with no BranchId,
                // result stays false and the reply is SaveFailed.
                if (model.BranchId != null)
                {
                    var res = repository.EditRoomsCount(model);
                    // A positive count from EditRoomsCount counts as success; zero or less gives
                    // SaveFailed.
                    if (res>0)
                    {
                        result = true;
                    }
                }

                if (result)
                {
                    message = ValidationMessageRes.SaveSuccess;
                }
                else
                {
                    message = ValidationMessageRes.SaveFailed;
                }

                // The client reads success and shows error as its message, even on success.
                return Json(new { success = result, error = message });

            }
            catch (Exception ex)
            {
                // The exception is logged and control falls through to the GeneralError reply.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Branch Error");
            }
            return Json(new { success = false, error = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            // Deleting is gated by the ViewEditBranch privilege.
            if (!CheckAuthorization((int)ConsolidatedDashboardPrivileges.ViewEditBranch))
                return View(UnAuthorized);

            try
            {
                var repository = new BLL.ConsolidatedDashboard.BranchRepository(AppConnectionString, ClientCode, CurrentLanguage);
                bool result;
                string message;

                if (repository.OperationResult > 0)
                {
                    result = true;
                    message = ValidationMessageRes.DeleteSuccess;
                }
                else
                {
                    result = false;
                    message = ValidationMessageRes.DeleteFailed;
                }

                return Json(new { success = result, error = message });

            }
            catch (Exception ex)
            {
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Branch Error");
            }
            return Json(new { success = false, error = ValidationMessageRes.GeneralError });
        }

        public JsonResult GetBranches()
        {
            var repository = new BLL.ConsolidatedDashboard.BranchRepository(AppConnectionString, ClientCode, CurrentLanguage);
            var res = repository.GetBranches();

            return Json(res, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the repository's list for branchCode as JSON over GET.
        /// </summary>
        public JsonResult GetBranchesNotEquelCurrent(int branchCode)
        {
            var repository = new BLL.ConsolidatedDashboard.BranchRepository(AppConnectionString, ClientCode, CurrentLanguage);
            var res = repository.GetBranchesNotEquelCurrent(branchCode);

            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetAllBranches()
        {
            var repository = new BLL.ConsolidatedDashboard.BranchRepository(AppConnectionString, ClientCode, CurrentLanguage);
            var res = repository.GetAll();

            return Json(res, JsonRequestBehavior.AllowGet);

        }
    }
}
