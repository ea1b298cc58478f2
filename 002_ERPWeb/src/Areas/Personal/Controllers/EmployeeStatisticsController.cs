/*
 * Shows the employee statistics dashboard and feeds its grid. Before asking
 * EmployeeStatisticsRepository for employee details, it limits the query to the signed-in user's
 * sections, employees and country.
 */
using BLL.Dashboard.Personnel;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Dashboard;
using Models.Dashboard.Personnel;
using System;
using System.Linq;
using System.Web.Mvc;

namespace ERPWeb.Areas.Personal.Controllers
{
    public class EmployeeStatisticsController : BaseController
    {
          [Audit]
        public ActionResult Index(DashboardModelSearch model)
        {
             
            if (!CheckAuthorization((int)DashboardPrivileges.EmployeeStatisticsDashboard))
                return View(UnAuthorized);
             

                // The incoming search model is passed back to the view, as a partial for Ajax
                // requests.
                if (Request.IsAjaxRequest())
                    return PartialView(model);
                else return View(model); 
        }
    
        public ActionResult EmployeeStatistics_Read([DataSourceRequest] DataSourceRequest request, DashboardModelSearch search)
        {

               // Sections default to the user's own sections only when none are sent. Employee
               // codes and country are always overwritten from the current user.
               if (string.IsNullOrEmpty(search.SectionCodes))
            {
                
                search.SectionCodes = String.Join(",", CurrentUser.UserSections);
            }
            search.EmployeeCodes = String.Join(",", CurrentUser.UserEmployees);
            search.CountryCode = CurrentCountry;
            var repository = new EmployeeStatisticsRepository(ConnectionString, CurrentLanguage);
            var result = repository.GetStatusEmployeesDetials(search);

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);


        }

      
    }
}
