/*
 * Lists employee birthdays on a dashboard and sends a birthday email to one employee. Index
 * renders the page and EmployeeBirthDate_Read feeds its grid, scoping the search to the current
 * user's sections and employees. SendEmail loads the employee, picks the birthday email template
 * for the employee's level, fills it with the employee's details through RazorParse, and mails it
 * when the address is valid. The caller gets a JSON result with success and responseText.
 */
using AutoMapper;
using BLL.Common;
using BLL.Personal;
using BLL.Dashboard.Personnel;
using ERPWeb.Helper;
using ERPWeb.Controllers;
using Kendo.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Common;
using Models.Base;
using Models.Base.Resources;
using Models.Dashboard;
using Models.Dashboard.Personnel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace ERPWeb.Areas.Personal.Controllers
{
    using Models = global::Models;
    public class EmployeeBirthDateController : BaseController
    {
        [Audit]
        public ActionResult Index(DashboardModelSearch model)
        {
            if (!CheckAuthorization(7002))
                return View(UnAuthorized);

            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        public ActionResult EmployeeBirthDate_Read([DataSourceRequest] DataSourceRequest request, DashboardModelSearch search)
        {
            // Sections given by the caller are kept; only an empty value falls back to every
            // section the current user has.
            if (string.IsNullOrEmpty(search.SectionCodes))
            {
                search.SectionCodes = String.Join(",", CurrentUser.UserSections);
            }
            // Both employee lists are always taken from the current user and overwrite any bound
            // values.
            search.EmployeeCodes = string.Join(",", CurrentUser.UserEmployees);
            search.EmployeeCodesFullOption = string.Join(",", CurrentUser.UserEmployeesFullOption);
            EmployeeBirthDateRepository repo = new EmployeeBirthDateRepository(ConnectionString, CurrentLanguage);
            List<Models.Dashboard.Personnel.EmployeeDashboardModel> data = repo.GetBirthDatesEmployees(search);
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult SendEmail(EmployeeDashboardModel model)
        {
            if (!CheckAuthorization(7002))
                return View(UnAuthorized);
            try
            {
                EmployeeRepository employeeRepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                var employee = employeeRepository.GetEmployeeName(model.EmployeeCode);
                // A null LevelCode is passed as 0 by GetValueOrDefault.
                EmailTemplateModel emailTemplate = new EmailTemplateRepository(ConnectionString, CurrentLanguage).GetEmailTemplate((int)EmailTemplateCodes.EmployeeBirthDate, employee.LevelCode.GetValueOrDefault());
                //Getting email variables

                EmployeeBirthDayFields employeeBirthDayFields = new EmployeeBirthDayFields();
                employeeBirthDayFields.EmployeeCode = employee.EmployeeCode.ToString();
                employeeBirthDayFields.EmployeeName = employee.English_Name;
                employeeBirthDayFields.EmployeeNameAr = employee.Arabic_Name;
                employeeBirthDayFields.DepartmentName = employee.DepartmentName;
                employeeBirthDayFields.DepartmentNameAr = employee.DepartmentNameAr;
                employeeBirthDayFields.SectionName = employee.SectionName;
                employeeBirthDayFields.SectionNameAr= employee.SectionNameAr;
                employeeBirthDayFields.DirectManagerName = employee.DirectManagerName;
                employeeBirthDayFields.DirectManagerNameAr = employee.DirectManagerNameAr;
                employeeBirthDayFields.BirthDate = employee.BirthDate.ToString();

                // The body is parsed as a template against employeeBirthDayFields, so its
                // placeholders refer to these properties.
                emailTemplate.Body = emailTemplate.Body.RazorParse(employeeBirthDayFields);

                bool isEmailSend = true;
                string emailAlerts = string.Empty;
                // The email is only sent when the employee's address passes IsValidEmailAddress;
                // otherwise the caller is told the user has no email.
                if (IsValidEmailAddress(employee.EMail))
                {
                    List<System.Net.Mail.MailAddress> toList = new List<System.Net.Mail.MailAddress>
                        {
                            new System.Net.Mail.MailAddress(employee.EMail , employee.Name)
                        };

                    // isEmailSend stays true once this call is made; the call's own result is not
                    // read here.
                    SendMailWithEmbeddedImagesAsync(ConnectionString, toList, null, null,
                      emailTemplate.Subject,
                      emailTemplate.Body, Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""),
                      "EmployeeBirthDate", (int)EmailTemplateCodes.EmployeeBirthDate, 5,null,false, true);
                }
                else
                {
                    isEmailSend = false;
                    emailAlerts = ValidationMessageRes.UserDoesNotHaveEmail;
                }
                return Json(new { success = isEmailSend, responseText = emailAlerts });
            }
            catch (Exception ex)
            {
                // Any exception while loading or sending is logged, and control falls through to
                // the general-error response.
                BLL.Base.LogInterface.WriteLog(ex.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Send Email Error");
            }
            return Json(new { success = false, responseText = ValidationMessageRes.GeneralError });
        }

    }
}
