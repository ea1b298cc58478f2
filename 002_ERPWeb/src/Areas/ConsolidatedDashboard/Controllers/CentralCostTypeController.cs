/*
 * Serves the central cost type screen and the endpoints behind it. Index shows the page,
 * CentralCostType_Read and GetCentralCostType return every record as JSON, and the two Save
 * actions load and then persist one record. Every action creates its own CentralCostTypeRepository
 * from the connection string and the current language. Save and Delete read the repository's
 * OperationResult after the call to decide whether the JSON reply reports success.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using ERPWeb.Controllers;
using Models.Base;
using Models.Base.Resources;
using BLL.Base;
using BLL.ConsolidatedDashboard;
using Models.ConsolidatedDashboard;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    public class CentralCostTypeController : BaseController
    {
        public ActionResult Index()
        {
            if (!CheckAuthorization((int)ConsolidatedDashboardPrivileges.ManageCentralCostTyepPage))
                return View(UnAuthorized);

            return View();
        }

        /// <summary>
        /// Loads every cost type and lets Kendo's ToDataSourceResult do the paging, sorting and
        /// filtering in memory. GET requests are allowed so the grid can call it directly.
        /// </summary>
        public ActionResult CentralCostType_Read([DataSourceRequest] DataSourceRequest request)
        {
            var repo = new CentralCostTypeRepository(ConnectionString, CurrentLanguage);
            return Json(repo.GetAll().ToDataSourceResult(request),JsonRequestBehavior.AllowGet);
        }

        public ActionResult Save(int? id)
        {
            // An id means an existing record is being opened, so the Edit privilege is checked; no
            // id means the Add privilege is checked.
            var privilege = id.HasValue
                ? ConsolidatedDashboardPrivileges.ManageCentralCostTyepPage_EditOption
                : ConsolidatedDashboardPrivileges.ManageCentralCostTyepPage_AddOption;
            if (!CheckAuthorization((int)privilege))
                return View(UnAuthorized);

            CentralCostTypeModel model;
            var repo = new CentralCostTypeRepository(ConnectionString, CurrentLanguage);
            if (id.HasValue)
                model = repo.GetById(id.Value);
            else
                model = new CentralCostTypeModel();
            // An AJAX call, such as one from a popup window, gets only the partial form. A normal
            // navigation gets the full page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }

        [HttpPost]
        public ActionResult Save(CentralCostTypeModel model)
        {
            // Posting needs its own Save privilege on top of the Add or Edit privilege checked
            // when the form was opened.
            if (!CheckAuthorization((int)ConsolidatedDashboardPrivileges.ManageCentralCostTyepPage_SaveOption))
                return View(UnAuthorized);

            // Validation errors come back as JSON with result false and are never sent to the
            // repository.
            if (!ModelState.IsValid)
                return Json(new { result = false, error = GetModelError() });
            try
            {
                var repo = new CentralCostTypeRepository(ConnectionString, CurrentLanguage);

                // The choice between editing and adding depends on CostTypeCode in the posted
                // model, not on the id the form was opened with.
                if (model.CostTypeCode != null)
                    repo.Edit(model);
                else
                    repo.Add(model);

                // Only an OperationResult greater than zero counts as success; zero or a negative
                // value reports SaveFailed.
                return Json(repo.OperationResult > 0
                ? new { result = true, error = ValidationMessageRes.SaveSuccess }
                : new { result = false, error = ValidationMessageRes.SaveFailed });
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so control falls through to the
                // GeneralError reply below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Performance, "Save Cost Type Error");
            }
            return Json(new { result = false, error = ValidationMessageRes.GeneralError });
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            if (!CheckAuthorization((int)ConsolidatedDashboardPrivileges.ManageCentralCostTyepPage_DeleteOption))
                return View(UnAuthorized);

            try
            {
                var repo = new CentralCostTypeRepository(ConnectionString, CurrentLanguage);
                repo.Delete(id);
                // Uses the same rule as Save: an OperationResult above zero means the delete
                // worked.
                return Json(repo.OperationResult > 0
                ? new { result = true, error = ValidationMessageRes.DeleteSuccess }
                : new { result = false, error = ValidationMessageRes.DeleteFailed });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Performance, "Delete Cost Type Error");
            }
            return Json(new { result = false, error = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Returns the same full list as the grid read, but as a plain JSON array with no Kendo
        /// wrapping, which suits dropdown-style consumers.
        /// </summary>
        public JsonResult GetCentralCostType()
        {
            var repo = new CentralCostTypeRepository(ConnectionString, CurrentLanguage);
            var model = repo.GetAll();
            return Json(model, JsonRequestBehavior.AllowGet);
        }

    }
}
