/*
 * Serves a paged grid of notifications sent to employees, filling in a display name, a template
 * type name and a photo for each row.
 */
using BLL.NotificationService;
using ERPWeb.Controllers;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using BLL.Base;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Models.Base;
using Models.NotificationService;
using System.Linq;
using ERPWeb.Models;

namespace ERPWeb.Areas.NotificationService.Controllers
{
    public class EmployeeNotificationController : BaseController
    {
        [SSTAuthorizationActionFilterBefore]
        [Audit]
        public ActionResult Index()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public async Task<ActionResult> EmployeeNotification_Read([DataSourceRequest]DataSourceRequest request,
            EmployeeNotificationSearch search)
        {
            // Kendo pages are 1-based: page 3 with pageSize 20 gives skip 40, and the repository
            // returns that slice with the full count in total.
            var page = request.Page;
            var pageSize = request.PageSize;
            var skip = (page - 1) * pageSize;

            EmployeeNotificationRepository employeeNotificationRepository = new EmployeeNotificationRepository(ConnectionString,
                CurrentLanguage);
            // Overwrites any posted UserEmployees, so the search covers only the current user's
            // employees.
            search.UserEmployees = CurrentUser.UserEmployees;
            var result = employeeNotificationRepository.GetAll(search, skip, pageSize, out int total, out var employees, out var notificationTemplateTypes);

            foreach (var item in result)
            {
                // Names come from the lookup lists returned with the page: Arabic_Name for Arabic,
                // Name otherwise, and null when no entry matches.
                item.EmployeeName =  employees
                    .Where(p => p.EmployeeCode == item.EmployeeCode)
                    .Select(p => CurrentLanguage == Languages.Arabic ? p.Arabic_Name : p.Name)
                    .FirstOrDefault();

                item.NotificationTemplateTypeName =  notificationTemplateTypes
                    .Where(p => p.NotificationTemplateTypeCode == item.NotificationTemplateTypeCode)
                    .Select(p => CurrentLanguage == Languages.Arabic ? p.Arabic_Name : p.Name)
                    .FirstOrDefault();

                // Images are awaited one row at a time, so load time grows with page size.
                item.UserImage = await GetEmployeeImage(item.EmployeeCode);
            }

            ViewData["total"] = total;
            DataSourceResult results = new DataSourceResult()
            {
                Data = result,
                Total = total,
            };
            return Json(results, JsonRequestBehavior.AllowGet);
        }
    }
}
