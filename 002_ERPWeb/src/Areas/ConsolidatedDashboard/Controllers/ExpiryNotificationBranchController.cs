/*
 * Backs the branch expiry-notification screen. Index checks permission, supplies the category
 * filter list and resolves the branch name; the grid reads rows through ExpiryNotifications_Read;
 * and SendEmail mails one employee about one expiring item. SendEmail loads the employee from the
 * branch's own database, chooses the template by notification code and employee level, fills it
 * with RazorParse and sends it with embedded images. Any exception on that path is logged and
 * turned into a generic error reply, so the caller always receives a Success/Error JSON object.
 */
using BLL.AdminComm;
using BLL.Base;
using BLL.Common;
using BLL.ConsolidatedDashboard;
using BLL.ConsolidatedDashboard.Personnel;
using BLL.Personal;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using Models.ConsolidatedDashboard;
using Models.ConsolidatedDashboard.Personnel;
using Models.SSTWebClients;
using SharedKernel;
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Web.Mvc;
using static BLL.Base.LogInterface;

namespace ERPWeb.Areas.ConsolidatedDashboard.Controllers
{
    public class ExpiryNotificationBranchController : ERPWeb.Controllers.BaseController
    {
        [Audit]
        public ActionResult Index(ExpiryNotificationSearch model)
        {
            if (!CheckAuthorization((int)ScreenSecurity.ExpiryNotification))
                return View(UnAuthorized);

            //-------filltr(ExpiryNotificationsCategories)-----
            ViewBag.ExpiryNotificationsCategories =CommonHelper.GetExpiryNotificationsCategories();

            //-------filltr(Branch)-----
            var branchRepo = (new BranchRepository(AppConnectionString, ClientCode, CurrentLanguage));
            var branch = branchRepo.GetById(model.BranchCode);
            // The view shows the branch's DCenterFolderName as the branch name.
            model.BranchName = branch.DCenterFolderName;


            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }
            return View(model);
        }

        public ActionResult ExpiryNotifications_Read([DataSourceRequest] DataSourceRequest request,
       ExpiryNotificationSearch search)
        {
            // Empty SectionCodes fall back to all of the user's sections. EmployeeCodes is
            // replaced every time, so the repository always sees the user's own employee list
            // whatever the client posted.
            if (String.IsNullOrEmpty(search.SectionCodes))
            {
                search.SectionCodes = string.Join(",", CurrentUser.UserSections);
            }
            search.EmployeeCodes = string.Join(",", CurrentUser.UserEmployees);
            var expiryObj = new ExpiryNotificationsRepository(AppConnectionString, ConnectionString, ClientCode,
                CurrentLanguage);

            var list = expiryObj.GetExpiryNotifications(search);

            // ToDataSourceResult applies the grid's paging, sorting and filtering to the returned
            // list, and AllowGet permits the grid's GET reads.
            return Json(list.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult SendEmail(ExpiryNotificationModel model)
        {
            if (!CheckAuthorization((int)ScreenSecurity.ExpiryNotification))
                return View(UnAuthorized);

            try
            {
                //get branch
                var branchRepo = (new BranchRepository(AppConnectionString, ClientCode, CurrentLanguage));
                var branch = branchRepo.GetById(model.BranchCode);
                // The employee record is read from the branch database rather than the application
                // database. The connection string is therefore built from the branch's ServerName
                // and DatabaseName.
                var gpConn = ConnectionStringData.GetConnectionString(null, branch.ServerName, branch.DatabaseName);
                var employeesObj = new EmployeeRepository(gpConn, CurrentLanguage);
                var emp = employeesObj.GetEmployeeName(model.EmployeeCode);

                var emailRepo = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
                // The template is chosen by the notification code together with the employee's
                // level, and a null LevelCode falls back to 0.
                var email = emailRepo.GetEmailTemplate(model.ExpiryNotificationCode, emp.LevelCode ?? 0);
                // These values fill the template placeholders in both languages, and ExpireDate is
                // formatted with the fixed yyyy-MM-dd pattern.
                var messageFields = new ExpiryNotificationFields
                {
                    EmployeeCode = emp.EmployeeCode.ToString(),
                    EmployeeName = emp.English_Name,
                    EmployeeNameAr = emp.Arabic_Name,
                    DepartmentName = emp.DepartmentName,
                    DepartmentNameAr = emp.DepartmentNameAr,
                    SectionName = emp.SectionName,
                    SectionNameAr = emp.SectionNameAr,
                    DirectManagerName = emp.DirectManagerName,
                    DirectManagerNameAr = emp.DirectManagerNameAr,
                    ExpireDate = model.ExpireDate.ToString("yyyy-MM-dd")
                };

                email.Body = email.Body.RazorParse(messageFields);

                var isSent = true;
                var errorMsg = string.Empty;
                // Without a valid address nothing is sent, and the reply carries Success false
                // with the no-email message instead of an exception.
                if (IsValidEmailAddress(emp.EMail))
                {
                    var to = new List<MailAddress>
                    {
                        new MailAddress(emp.EMail, emp.Name)
                    };
                    // The mail is tagged "ExpiryNotification" with the chosen notification code.
                    // When the selected branch has no EmailFilesFolder, an empty path is mapped
                    // for the images.
                    SendMailWithEmbeddedImagesAsync(ConnectionString, to, null, null, email.Subject, email.Body,
                                Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""),
                                "ExpiryNotification", model.ExpiryNotificationCode,
                                9);

                }
                else
                {
                    isSent = false;
                    errorMsg = ValidationMessageRes.UserDoesNotHaveEmail;
                }

                return Json(new { Success = isSent, Error = errorMsg });

            }
            catch (Exception ex)
            {
                // Failures anywhere above are logged with the full exception text, including a
                // branch or employee that cannot be loaded. The client sees only the general error
                // message.
                WriteLog(ex.ToString(), LogCategory.Error, "Send Email Error", false);
                return Json(new { Success = false, Error = ValidationMessageRes.GeneralError });
            }
        }
    }
}
