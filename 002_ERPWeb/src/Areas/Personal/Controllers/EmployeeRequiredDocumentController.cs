/*
 * Backs the required-documents dashboard, which has three parts: a page for one document type, a
 * grid of employees, and a per-row action that emails an employee about a document. The read
 * action always limits the query to the signed-in user's sections and employees before it calls
 * RequiredDocumentsRepository. SendEmail combines the employee record, the document type lookup
 * and an email template. It fills the template body from a field object, starts the mail and
 * answers with a JSON Status/Messages pair.
 */
using BLL.Base;
using BLL.Common;
using BLL.Dashboard.Personnel;
using BLL.Personal;
using BLL.WorkFlow;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Dashboard;
using Models.Dashboard.Personnel;
using Models.Personal;
using Models.WorkFlow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace ERPWeb.Areas.Personal.Controllers
{
    public class EmployeeRequiredDocumentController : BaseController
    {
        [Audit]
        public ActionResult Index(int requiredDocumentTypeCode)
        {
            if (!CheckAuthorization((int)DashboardPrivileges.RequiredDocumentDashboard))
                return View(UnAuthorized);
            // The selected type code and the list of all required document types reach the view
            // through ViewBag.
            ViewBag.RequiredDocumentTypeCode = requiredDocumentTypeCode;
            LookupRepository repo = new LookupRepository(ConnectionString, CurrentLanguage);
            ViewBag.RequiredDocumentType = repo.GetRequiredDocumentType();
            if (Request.IsAjaxRequest())
                return PartialView();
            else return View();
        }

        // GET: Read Required Document
        public ActionResult EmployeeRequiredDocument_Read([DataSourceRequest] DataSourceRequest request, DashboardModelSearch search)
        {
            // When the client sends no sections, the user's own sections are used; for example,
            // sections 3 and 7 become "3,7".
            if (string.IsNullOrEmpty(search.SectionCodes))
            {
                search.SectionCodes = string.Join(",", CurrentUser.UserSections);
            }

            // Both employee lists are always replaced from the current user, whatever the request
            // carried.
            search.EmployeeCodes = string.Join(",", CurrentUser.UserEmployees);
            search.EmployeeCodesFullOption = string.Join(",", CurrentUser.UserEmployeesFullOption);
            RequiredDocumentsRepository repository = new RequiredDocumentsRepository(ConnectionString, CurrentLanguage);
            var result = repository.GetRequiredDocumentsEmployees(search);
            return Json(result.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        // Send mail
        [HttpPost]
        public ActionResult SendEmail(EmployeeDashboardModel model)
        {
            if (!CheckAuthorization((int)DashboardPrivileges.RequiredDocumentDashboard))
                return View(UnAuthorized);
            try
            {
                EmployeeRepository employeerepository = new EmployeeRepository(ConnectionString, CurrentLanguage);
                var employee = employeerepository.GetEmployeeName(model.EmployeeCode);
                LookupRepository repo = new LookupRepository(ConnectionString, CurrentLanguage);
                // FirstOrDefault gives null for an unknown code. The ?. reads below then leave
                // both document names null instead of throwing.
                var requiredDocument = repo.GetRequiredDocumentType().FirstOrDefault(p => p.LookupCode == model.RequiredDocumentTypeCode);
                EmailTemplateRepository repository = new EmailTemplateRepository(ConnectionString, CurrentLanguage);

                //Get Email Text From Email Template
                var emailTemplate = repository.GetEmailTemplate((int)EmailTemplateCodes.MissedRequiredDocumentNotification, employee.LevelCode ?? 0);
                // The body is rendered by RazorParse with this object, which replaces the stored
                // template text before sending.
                EmployeeRequiredDocumentFields values = new EmployeeRequiredDocumentFields();
                values.EmployeeCode = employee.EmployeeCode.ToString();
                values.EmployeeName = employee.English_Name;
                values.EmployeeNameAr = employee.Arabic_Name;
                values.DepartmentName = employee.DepartmentName;
                values.DepartmentNameAr = employee.DepartmentNameAr;
                values.SectionName = employee.SectionName;
                values.SectionNameAr = employee.SectionNameAr;
                values.DirectManagerName = employee.DirectManagerName;
                values.DirectManagerNameAr = employee.DirectManagerNameAr;
                values.RequiredDocumentName = requiredDocument?.Name;
                values.RequiredDocumentNameAR = requiredDocument?.Arabic_Name;
                emailTemplate.Body = emailTemplate.Body.RazorParse(values);

                bool status = true;
                string statusMessages = string.Empty;
                // Mail is sent only to a valid address. Otherwise the reply carries Status false
                // with the no-email message, not the general error.
                if (IsValidEmailAddress(employee.EMail))
                {
                    var to = new List<System.Net.Mail.MailAddress> { new System.Net.Mail.MailAddress(employee.EMail, employee.Name) };
                    // The send is not awaited here, so the JSON reply does not wait for it. The
                    // images folder is resolved under the branch's email files folder.
                    SendMailWithEmbeddedImagesAsync(ConnectionString, to, null, null, emailTemplate.Subject, emailTemplate.Body, Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder + "/"), "RequiredDocument", model.RequiredDocumentTypeCode, 5);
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
                // Any exception in the steps above is logged and answered with the general error
                // below.
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Send Email Error");

            }
            return Json(new { Status = false, Messages = ValidationMessageRes.GeneralError });
        }
    }
}
