/*
 * Serves the expiry-notification screen. Index renders the search page after a permission check,
 * ExpiryNotifications_Read feeds the Kendo grid, and SendEmail mails one employee about an
 * expiring item. Before querying the repository, the grid read narrows the requested section codes
 * to the current user's sections and replaces the employee lists with the user's own, so access
 * filtering happens here rather than in the request. SendEmail loads the employee, picks a
 * template, fills it with employee and expiry fields, and answers with a Key/message JSON object
 * describing success or the failure reason.
 */
using Models.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Models.Common;
using Microsoft.AspNet.SignalR;
using ERPWeb.Hubs;
using Microsoft.AspNet.SignalR.Hubs;
using Newtonsoft.Json;
using BLL.Personal;
using System.Net.Mail;
using System.Security.Cryptography;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Models.Base.Resources;

using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;

using BLL.Dashboard.Personnel;
using Models.Dashboard.Personnel;

namespace ERPWeb.Areas.Personal.Controllers
{
    using Models = global::Models;

    public class ExpiryNotificationController : BaseController
    {



        // GET: ExpiryNotificationController
        [Audit]
        public ActionResult Index(ExpiryNotificationSearch model)
        {
            if (!CheckAuthorization(7002))
                return View(UnAuthorized);

            ViewBag.ExpiryNotificationsCategories = ERPWeb.Helper.CommonHelper.GetExpiryNotificationsCategories();

            // The categories are put in ViewBag first so both the partial and the full view have
            // them; Ajax calls get only the partial view so it can be loaded into an existing
            // page.
            if (Request.IsAjaxRequest())
                return PartialView(model);
            return View(model);
        }



        public ActionResult ExpiryNotifications_Read([DataSourceRequest]DataSourceRequest request, ExpiryNotificationSearch search)
        {
            // Only requested codes that belong to the user are kept, after trimming spaces; with
            // user sections 10 and 20, a request of "10, 30" becomes "10".
            if (!string.IsNullOrEmpty(search.SectionCodes))
            {
                List<string> userSections = CurrentUser.UserSections.Select(s => s.ToString()).ToList();
                search.SectionCodes = string.Join(",", search.SectionCodes.Split(',')
                                                                            .Select(s => s.Trim())
                                                                            .Where(s => userSections.Contains(s)));
            }
            // This covers both an empty request and one whose codes were all filtered out (a
            // request of "30" above), so the query falls back to all of the user's sections
            // instead of running with none.
            if (string.IsNullOrEmpty(search.SectionCodes))
            {
                search.SectionCodes = string.Join(",", CurrentUser.UserSections);
            }
            // Both employee lists are always overwritten from the current user, so any values
            // posted by the client are discarded.
            search.EmployeeCodes = string.Join(",", CurrentUser.UserEmployees);
            search.EmployeeCodesFullOption = string.Join(",", CurrentUser.UserEmployeesFullOption);

            ExpiryNotificationsRepository repository = new ExpiryNotificationsRepository(ConnectionString
                                                                                                                            , CurrentLanguage);
            List<ExpiryNotificationModel> data = repository.GetExpiryNotifications(search);

            // ToDataSourceResult applies the grid's paging, sorting and filtering in memory to the
            // full list returned by the repository.
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);



        }


        [HttpPost]
        public ActionResult SendEmail(ExpiryNotificationModel model)
        {
            if (!CheckAuthorization(7002))
                return View(UnAuthorized);
            try
            {
                BLL.Personal.EmployeeRepository repository = new BLL.Personal.EmployeeRepository(ConnectionString, CurrentLanguage);

                Models.Personal.EmployeeModel employee = repository.GetEmployeeName(model.EmployeeCode);


                BLL.Common.EmailTemplateRepository emailRepository = new BLL.Common.EmailTemplateRepository(ConnectionString, CurrentLanguage);

                // The template is chosen by the notification code and the employee's level, with a
                // missing level passed as 0.
                EmailTemplateModel emailModel = emailRepository.GetEmailTemplate(model.ExpiryNotificationCode, employee.LevelCode ?? 0);

                ExpiryNotificationFields fields = new ExpiryNotificationFields();

                fields.EmployeeCode = employee.EmployeeCode.ToString();
                fields.EmployeeName = employee.English_Name;
                fields.EmployeeNameAr = employee.Arabic_Name;
                fields.DepartmentName = employee.DepartmentName;
                fields.DepartmentNameAr = employee.DepartmentNameAr;
                fields.SectionName = employee.SectionName;
                fields.SectionNameAr = employee.SectionNameAr;
                fields.DirectManagerName = employee.DirectManagerName;
                fields.DirectManagerNameAr = employee.DirectManagerNameAr;
                // Only the date part is used, in year-month-day form, so the mail shows no time.
                fields.ExpireDate = model.ExpireDate.ToString("yyyy-MM-dd");

                // The stored template body is rendered through RazorParse with the fields object
                // as its data, and the result replaces the body that is sent.
                emailModel.Body = emailModel.Body.RazorParse(fields);

                bool result = true;
                string message = string.Empty;

                // An employee without a valid address gets no mail, and the caller receives Key
                // false with the no-email message instead of the general error.
                if (IsValidEmailAddress(employee.EMail))
                {
                    List<MailAddress> ToAddressList = new List<MailAddress> { new MailAddress(employee.EMail, employee.Name) };

                    SendMailWithEmbeddedImagesAsync(ConnectionString,
                                                                        ToAddressList
                                                                        , null, null
                                                                        , emailModel.Subject
                                                                        , emailModel.Body
                                                                        , Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? "")
                                                                        , "ExpiryNotification"
                                                                        , model.ExpiryNotificationCode
                                                                        , 5);
                }
                else
                {
                    result = false;
                    message = ValidationMessageRes.UserDoesNotHaveEmail;
                }
               

                return Json(new { Key = result, message = message });


            }
            catch (Exception exc)
            {
                // Any exception ends here, including the dereference of a null employee if the
                // lookup finds none; it is logged and the general-error reply below is returned.
                BLL.Base.LogInterface.WriteLog(exc.ToString(), BLL.Base.LogInterface.LogCategory.Exception, "Send Email Error", false);
            }

            return Json(new { Key = false, message = ValidationMessageRes.GeneralError });

        }


    }
}
