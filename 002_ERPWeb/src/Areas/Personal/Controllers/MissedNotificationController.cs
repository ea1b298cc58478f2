/*
 * Runs the missed-notifications dashboard, which has three parts: a partial page with the
 * notification categories, a grid of missed notifications, and an action that emails an employee
 * about one entry. The grid is limited to the user's sections, employees and country. SendEmail
 * reuses the missed required-document email template and the EmployeeRequiredDocumentFields model,
 * and fills the document name from the chosen notification category. Results go back as a JSON
 * Status/Messages pair; exceptions are logged and reported as a general error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Models.Base;
using Models.Base.Resources;
using Kendo.Mvc.UI;
using BLL.Base;
using BLL.Dashboard.Personnel;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Models.Dashboard.Personnel;
using Kendo.Mvc.Extensions;
using Models.Personal;
using BLL.Personal;
using BLL.Common;
using Models.Common;

namespace ERPWeb.Areas.Personal.Controllers
{
    public class MissedNotificationController : BaseController
    {
        [Audit]
        public ActionResult Index(ExpiryNotificationSearch model)
        {
            if (!CommonHelper.CheckAuthorization((int)DashboardPrivileges.MissedNotificationsDashboard))
                return View(UnAuthorized);
            // SendEmail calls the same helper again to turn a category code into its name.
            ViewBag.MissedNotificationsCategories = CommonHelper.GetMissedNotificationsCategories();
            // The page is always returned as a partial, whether or not the request is Ajax.
            return PartialView(model);
        }

        public ActionResult MissedNotifications_Read([DataSourceRequest] DataSourceRequest request, ExpiryNotificationSearch search)
        {
            // Empty sections fall back to the user's sections, and employee codes are always taken
            // from the user.
            if (string.IsNullOrEmpty(search.SectionCodes))
                search.SectionCodes = string.Join(",", CurrentUser.UserSections);
            search.EmployeeCodes = string.Join(",", CurrentUser.UserEmployees);
            var repository = new ExpiryNotificationsRepository(ConnectionString, CurrentLanguage);
            // The current country is passed as a separate argument, not set on the search model.
            var result = repository.GetMissedNotifications(search, CurrentCountry);

            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        // Send mail
        [HttpPost]
        public ActionResult SendEmail(ExpiryNotificationModel model)
        {
            if (!CommonHelper.CheckAuthorization((int)DashboardPrivileges.MissedNotificationsDashboard))
                return View(UnAuthorized);
            try
            {
                EmployeeRepository employeerepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                var employee = employeerepository.GetEmployeeName(model.EmployeeCode);
                EmailTemplateRepository repository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);

                //Get Email Text From Email Template
                var emailTemplate = repository.GetEmailTemplate((int)EmailTemplateCodes.MissedRequiredDocumentNotification, employee.LevelCode ?? 0);

                // An unknown ExpiryNotificationCode yields null here, which leaves the document
                // name null in the mail fields instead of failing.
                var missedNotification = CommonHelper.GetMissedNotificationsCategories().FirstOrDefault(p => p.LookupCode == model.ExpiryNotificationCode)?.LookupName;
                // The category name fills both the English and the Arabic document name fields,
                // because the category lookup supplies only one name.
                EmployeeRequiredDocumentFields values = new EmployeeRequiredDocumentFields()
                {
                    EmployeeCode = employee.EmployeeCode.ToString(),
                    EmployeeName = employee.English_Name,
                    EmployeeNameAr = employee.Arabic_Name,
                    DepartmentName = employee.DepartmentName,
                    DepartmentNameAr = employee.DepartmentNameAr,
                    SectionName = employee.SectionName,
                    SectionNameAr = employee.SectionNameAr,
                    DirectManagerName = employee.DirectManagerName,
                    DirectManagerNameAr = employee.DirectManagerNameAr,
                    RequiredDocumentName = missedNotification,
                    RequiredDocumentNameAR = missedNotification
                };
                emailTemplate.Body = emailTemplate.Body.RazorParse(values);

                bool status = true;
                string statusMessages = string.Empty;
                // Without a valid address nothing is sent, and the reply is Status false with the
                // no-email message.
                if (IsValidEmailAddress(employee.EMail))
                {
                    var to = new List<System.Net.Mail.MailAddress> { new System.Net.Mail.MailAddress(employee.EMail, employee.Name) };
                    // The send is not awaited. Compared with the required-document controller, it
                    // passes a different tag and uses the notification code in place of a document
                    // type code.
                    SendMailWithEmbeddedImagesAsync(ConnectionString, to, null, null, emailTemplate.Subject, emailTemplate.Body, Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder + ""), "MissedRequiredDocumentNotification", model.ExpiryNotificationCode, 5);
                }
                else
                {
                    status = false;
                    statusMessages = ValidationMessageRes.UserDoesNotHaveEmail;
                }

                return Json(new { Status = status, Messages = statusMessages });
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Send Email Error");

            }
            return Json(new { Status = false, Messages = ValidationMessageRes.GeneralError });
        }
    }
}
