/*
 * Shows the self-service requests dashboard and feeds its grid with requests from employees the
 * signed-in user may see. It also offers a round trip that turns a client-built Excel export into
 * a download.
 */
using BLL.Dashboard.Personnel;
using BLL.Personal;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Dashboard;
using Models.Dashboard.Personnel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace ERPWeb.Areas.Personal.Controllers
{
    public class SelfServiceRequestsController : BaseController
    {
        /// <summary>
        /// Needs permission 7006; RequestTypeId is also put in ViewBag for the view, and AJAX
        /// requests get the partial view.
        /// </summary>
        [Audit]
        public ActionResult Index(DashboardModelSearch model)
        {
            if (!CheckAuthorization(7006))
            {
                return View(UnAuthorized);
            }

            ViewBag.RequestTypeId = model.RequestTypeId;

            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        /// <summary>
        /// UserCode and EmployeeCodes from the client are always replaced with the current user's
        /// values, while SectionCodes is filled only when empty, e.g. sections ["01","02"] become
        /// "01,02". The repository returns the full list and ToDataSourceResult applies the grid's
        /// paging and sorting in memory.
        /// </summary>
        public ActionResult SelfServices_Read([DataSourceRequest] DataSourceRequest request, DashboardModelSearch search)
        {
            if (string.IsNullOrEmpty(search.SectionCodes))
            {
                search.SectionCodes = string.Join(",", CurrentUser.UserSections);
            }

            search.UserCode = CurrentUser.UserCode;
            search.EmployeeCodes = string.Join(",", CurrentUser.UserEmployees);
            SelfServiceRequestsRepository repository = new SelfServiceRequestsRepository(ConnectionString, CurrentLanguage);
            List<EmployeeDashboardModel> models = repository.GetSelfServiceRequestsEmployees(search);
            return Json(models.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Receives the workbook built in the browser as base64 and returns it as a download with
        /// the given content type and name; text that is not valid base64 makes
        /// Convert.FromBase64String throw.
        /// </summary>
        [HttpPost]
        public ActionResult Excel_Export_Save(string contentType, string base64, string fileName)
        {
            var fileContents = Convert.FromBase64String(base64);

            return File(fileContents, contentType, fileName);
        }
    }
}
