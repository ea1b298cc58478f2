/*
 * Serves the dashboard that tracks personnel academic requests. Index checks privilege 7038 and
 * returns the page, or only its partial when loaded by AJAX. AcademicRequests_Read narrows the
 * search to the current user's own sections and employees, queries SelfServiceRequestsRepository,
 * and shapes the rows for a Kendo grid. Excel_Export_Save returns an export built in the browser
 * as a downloadable file.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ERPWeb.Controllers;
using BLL.Appraisal;
using BLL.Base;
using BLL.Dashboard;
using BLL.Dashboard.Personnel;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Kendo.Mvc.UI.Fluent;
using Models.Base;
using Models.Dashboard;
using Models.Dashboard.Personnel;
using Models.Base.Enums;

namespace ERPWeb.Areas.Dashboard.Controllers
 {
     /// <summary>
     /// لوحة متابعة طلبات البعثات والابتعاث في شؤون الموظفين
     /// </summary>
     public class AcademicRequestsChartController : BaseController
     {
         #region Views

         /// <summary>
         /// لوحة متابعة طلبات البعثات والابتعاث 
         /// </summary>
         /// <param name="model"></param>
         /// <returns>لوحة متابعة طلبات البعثات والابتعاث</returns>
         [Audit]
         public ActionResult Index(DashboardModelSearch model)
         {
             if (!CheckAuthorization(7038))
             {
                 return View(UnAuthorized);
             }
             else 
             {
                 
                 // RequestTypeId goes to the view through ViewBag as well as inside the model.
                 ViewBag.RequestTypeId = model.RequestTypeId;

                 // AJAX loads get only the partial view, so the page can be placed inside another
                 // page without its layout.
                 if (Request.IsAjaxRequest())
                 {
                     return PartialView(model);
                 }

                return View(model);
            }
         }

        #endregion

        #region Json Results

        /// <summary>
        /// ريد قائمة طلبات البعثات والابتعاث
        /// </summary>
        /// <param name="request"></param>
        /// <param name="search"></param>
        /// <returns>قائمة طلبات البعثات والابتعاث</returns>
        public ActionResult AcademicRequests_Read([DataSourceRequest]DataSourceRequest request, DashboardModelSearch search)
        {
            // An empty filter means every section the user may see, joined as a comma list. For
            // example, sections 3 and 7 become "3,7".
            if (string.IsNullOrEmpty(search.SectionCodes))
            {
                search.SectionCodes = string.Join(",",CurrentUser.UserSections);
            }
            else
            {
                // Otherwise each requested code is trimmed and kept only if it is one of the
                // user's sections. For example, " 3, 9" with sections 3 and 7 becomes "3". If
                // nothing matches, SectionCodes ends up as an empty string.
                List<string> userSections = CurrentUser.UserSections.Select(s => s.ToString()).ToList();
                search.SectionCodes = string.Join(",", search.SectionCodes.Split(',')
                    .Select(s => s.Trim())
                    .Where(s => userSections.Contains(s)));
            }

            // User code and employee list always come from the current user and overwrite whatever
            // the client sent.
            search.UserCode = CurrentUser.UserCode;
            search.EmployeeCodes = string.Join(",", CurrentUser.UserEmployees);


            SelfServiceRequestsRepository dashboard = new SelfServiceRequestsRepository(ConnectionString,
                CurrentLanguage);

            List<EmployeeDashboardModel> result = dashboard.GetAcademicRequestsEmployees(search);
            // ToDataSourceResult applies the grid's paging, sorting and filtering in memory over
            // the full list the repository returned.
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }
        #endregion


        #region Get Excel Results
        /// <summary>
        ///  حفظ ملف تصدير اكسل طلبات البعثات والابتعاث
        /// </summary>
        /// <param name="contentType">النوع </param>
        /// <param name="base64">الترميز المشفر</param>
        /// <param name="fileName">اسم الملف</param>
        /// <returns>حفظ ملف تصدير اكسل طلبات البعثات والابتعاث</returns>
        [HttpPost]
        public ActionResult Excel_Export_Save(string contentType, string base64, string fileName)
        {
            // The client posts the generated file as base64. It is decoded and sent back with the
            // caller's own content type and file name, so the browser downloads it.
            var fileContents = System.Convert.FromBase64String(base64);
            return File(fileContents, contentType, fileName);
        }
        #endregion
    }
}
