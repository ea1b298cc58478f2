/*
 * Serves the event calendar: it renders the calendar page, feeds Kendo grids with events, sections
 * and employees, and handles creating, editing, deleting and viewing events. Save and Delete run
 * the repository change and the in-app notification for the event's employees inside one
 * TransactionScope. They complete the scope only when the notification insert also succeeds, so a
 * failed notification rolls back the event change. Emails are sent only after the scope has ended
 * and only on success. Audit records are written on background threads from values copied into
 * locals on the request thread.
 */
using BLL.Common;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Microsoft.Ajax.Utilities;
using Models.Base;
using Models.Base.Resources;
using Models.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Transactions;
using System.Web.Mvc;

namespace ERPWeb.Controllers
{
    public class EventController : BaseController
    {
        #region Actions

        [Audit]
        public ActionResult Index(DateTime? date)
        {
            if (!CheckAuthorization((int)CommonPrivileges.ViewEvent))
            {
                return View(UnAuthorized);
            }

            // Today is computed in the client's time zone from UTC, so a request with no date
            // opens the calendar on the user's local day rather than the server's.
            DateTime today = GetClientDateTime(DateTime.UtcNow);
            ViewBag.EventDate = date ?? today;
            ViewBag.IsMobileDevice = Request.Browser.IsMobileDevice;
            return View();
        }

        /// <summary>
        /// Loads every event visible to the current user, by user code and employee code, then lets
        /// ToDataSourceResult apply the grid's paging, sorting and filtering to that in-memory
        /// list.
        /// </summary>
        public ActionResult Event_Read([DataSourceRequest] DataSourceRequest request)
        {
            EventRepository repository = new EventRepository(ConnectionString, CurrentLanguage);
            List<EventModel> data = repository.GetAll(CurrentUser.UserCode, CurrentUser.EmployeeCode);
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult EventSections_Read([DataSourceRequest] DataSourceRequest request, int? eventCode)
        {
            EventRepository repository = new EventRepository(ConnectionString, CurrentLanguage);
            // Sections are limited to the current user's own sections; a null eventCode is passed
            // to the repository unchanged.
            List<EventSectionModel> data = repository.GetEventSections(eventCode, CurrentUser.UserSections);
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        public ActionResult EventEmployees_Read([DataSourceRequest] DataSourceRequest request, int? eventCode, List<EventSectionModel> selectedSections, bool? isChecked)
        {

            // A null or empty selection becomes an empty list rather than null, so the repository
            // always receives a sequence; a non-empty selection is passed as a lazy projection of
            // the section codes.
            IEnumerable<string> sections = (selectedSections == null || !selectedSections.Any())
                             ? new List<string>()
                             : selectedSections.Select(p => p.SectionCode);
            EventRepository repository = new EventRepository(ConnectionString, CurrentLanguage);
            List<EventEmployeeModel> data = repository.GetEventEmployees(eventCode, sections, isChecked);
            return Json(data.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the form model without persisting anything. An existing event is loaded and
        /// stamped with modification data; a new one is filled from the browser's start, end and
        /// all-day values and stamped with creation data.
        /// </summary>
        public ActionResult Save(int? id, DateTime eventStart, DateTime eventEnd, bool isAllDay)
        {
            // Opening the form needs EditEvent when an id is given and AddEvent otherwise; the
            // POST Save checks SaveEvent instead.
            CommonPrivileges privilege = (id != null) ? CommonPrivileges.EditEvent : CommonPrivileges.AddEvent;
            if (!CheckAuthorization((int)privilege))
            {
                return View(UnAuthorized);
            }

            EventModel model;
            DateTime today = GetClientDateTime(DateTime.UtcNow);
            EventRepository repository = new EventRepository(ConnectionString, CurrentLanguage);


            //If the event id is not null fetch the event if null fill the start and end dates
            if (id.HasValue)
            {
                model = repository.GetById(id.Value);
                model.Start = model.Start;
                model.End = model.End;
                // For an existing event, the stored dates are copied into the time-bearing fields
                // the form binds to, and the incoming eventStart, eventEnd and isAllDay are not
                // used.
                model.StartWithTime = model.Start;
                model.EndWithTime = model.End;
                model.ModifiedBy = CurrentUser.UserCode;
                model.ModificationDate = today;
                // The modification stamp is kept in both the Gregorian and the Hijri calendar.
                model.ModificationDateHijri = DateUtilities.ConvertDateToHijri(today);
            }
            else
            {
                model = new EventModel();
                //The Event start time will be in client timezone so we will use browser times
                model.Start = eventStart;
                model.End = eventEnd;
                model.StartWithTime = eventStart;
                model.EndWithTime = eventEnd;
                model.IsAllDay = isAllDay;
                model.CreatedBy = CurrentUser.UserCode;
                model.CreationDate = today;
                model.CreationDateHijri = DateUtilities.ConvertDateToHijri(today);
            }

            //if the request is ajax(the popup view to add a new event) call the appropriate view rendering action else the  fullCalendar default view 
            if (Request.IsAjaxRequest())
            {
                return PartialView(model);
            }

            return View(model);
        }

        /// <summary>
        /// Persists the event and notifies its employees. It authorizes, validates, optionally
        /// loads the old row for auditing, then in one transaction adds or edits, renders the
        /// template, inserts the notification and starts the audit log. Emails follow outside the
        /// transaction.
        /// </summary>
        [HttpPost]
        public ActionResult Save(EventModel model)
        {
            if (!CheckAuthorization((int)CommonPrivileges.SaveEvent))
            {
                return View(UnAuthorized);
            }

            if (!ModelState.IsValid)
            {
                // Validation failures return JSON with the first model error instead of a view,
                // because the caller posts through Ajax.
                return Json(new { Success = false, Message = GetModelError() });
            }

            EventRepository repository = new EventRepository(ConnectionString, CurrentLanguage);

            // A null EventCode means insert; oldItem therefore stays null for inserts, and
            // LogDataSave records that as an Add.
            bool oldItemExists = model.EventCode != null;
            EventModel oldItem = null;
            if (oldItemExists && AppSettings.AuditingDataEnabled)
            {
                oldItem = repository.GetEventById(model.EventCode.Value);
            }
            try
            {
                bool success = false;


                EmailTemplateModel emailTemplate = new EmailTemplateModel();
                List<SecurityUserModel> notifiedUsers = new List<SecurityUserModel>();

                // The notification type must be chosen before Add assigns EventCode; otherwise
                // every save would be treated as an update.
                EmailTemplateCodes notificationType = model.EventCode == null
                                                                    ? EmailTemplateCodes.EventMeetingCreated
                                                                    : EmailTemplateCodes.EventMeetingUpdated;
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required))
                {
                    if (model.EventCode == null)
                    {
                        // Add returns the new code, which is stored on the model because the
                        // template lookup, the notification's EntityCode and the email all need
                        // it.
                        model.EventCode = repository.Add(model);
                    }
                    else
                    {
                        repository.Edit(model);
                    }
                    // When the add or edit reports no affected rows, success stays false, the
                    // scope is never completed and nothing is notified.
                    if (repository.OperationResult > 0)
                    {
                        // GetEmailTemplate re-reads the event by code, so it runs inside the scope
                        // and sees the row just written.
                        emailTemplate = GetEmailTemplate(model.EventCode.Value, notificationType);
                        // Employee codes are cast to int? to match GetNotifiedUsers;
                        // model.EventEmployees must not be null here.
                        notifiedUsers = GetNotifiedUsers(model.EventEmployees.Select(p => (int?)p.EmployeeCode).ToList());
                        success = SendNotificationsToUsers(model, notifiedUsers, notificationType, emailTemplate);
                        if (AppSettings.AuditingDataEnabled)
                        {
                            // The saved row is re-read so the audit records the stored values; the
                            // logging thread starts before the scope is completed.
                            var newItem = repository.GetEventById(model.EventCode.Value);
                            LogDataSave(newItem, oldItem);
                        }
                    }
                    // Disposing the scope without Complete rolls back the event change and the
                    // notification together.
                    if (success == true)
                    {
                        ts.Complete();
                    }
                }
                string resultMessage = success ? ValidationMessageRes.SaveSuccess : ValidationMessageRes.SaveFailed;

                bool notified = false;
                // Mail is sent only after the transaction has committed, and only when the user
                // asked for it.
                if (success && model.SendEmail)
                {
                    List<MailAddress> to = GetToMailingList(notifiedUsers);

                    if (to != null && to.Any())
                    {
                        if (model.SendBCC)
                        {
                            List<MailAddress> tempTO = new List<MailAddress>();
                            tempTO.Add(to.First());
                            to = to.Where(m => !string.Equals(m.Address, tempTO.First().Address, StringComparison.OrdinalIgnoreCase)).ToList();
                            // A null EmailFilesFolder is mapped as an empty path.
                            SendMailWithEmbeddedImagesAsync(ConnectionString, tempTO, null, null, emailTemplate.Subject, emailTemplate.Body, Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""), "EventNotification", model.EventCode.Value, 6, to, false, true);
                        }
                        else
                        {
                            SendMailWithEmbeddedImagesAsync(ConnectionString, to, null, null, emailTemplate.Subject, emailTemplate.Body, Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""), "EventNotification", model.EventCode.Value, 6, null, false, true);
                        }
                        // Notified is set once the send call returns, not when delivery is
                        // confirmed.
                        notified = true;
                    }
                }
                return Json(new { Success = success, Message = resultMessage, Notified = notified });
            }
            catch (Exception e)
            {
                // Any exception, including one thrown inside the using block, leaves the scope
                // uncompleted, so the work rolls back before the generic failure response is
                // returned.
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Save Event Error");
            }
            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });
        }

        /// <summary>
        /// Request, user code and connection strings are copied into locals so the thread's lambda
        /// captures them instead of reading controller properties from another thread.
        /// </summary>
        private void LogDataSave(EventModel newEntity, EventModel oldEntity)
        {
            var Request = HttpContext.Request;
            var CurrentUserCode = CurrentUser.UserCode;
            var ConnectionString = this.ConnectionString;
            var LoggingConnectionString = this.LoggingConnectionString;

            Thread thread = new Thread(new ParameterizedThreadStart(t => {
                LoggingModel logModel = new LoggingModel();
                logModel.OldEntity = oldEntity;
                logModel.NewEntity = newEntity;
                logModel.Remarks = (oldEntity == null) ? "Inserting Event " : "Updating Event";
                logModel.RemarksAr = (oldEntity == null) ? "إضافةالحدث " : "تعديل الحدث";
                logModel.AuditType = (oldEntity == null) ? AuditTypes.Add : AuditTypes.Update;
                LogAsync(Request, CurrentUserCode, SystemMenus.Event, new List<LoggingModel>() { logModel }, ConnectionString, LoggingConnectionString);
            }));
            // A background thread does not keep the process alive on shutdown.
            thread.IsBackground = true;
            thread.Start();
            }
        /// <summary>
        /// Creates one notification carrying the rendered subject and body, adds one unread entry
        /// per user, and reports whether the insert affected rows. A null user list counts as
        /// success with no insert; an empty list still inserts a notification that has no users.
        /// </summary>
        private bool SendNotificationsToUsers(EventModel model, List<SecurityUserModel> notifiedUsers,
                                              EmailTemplateCodes notificationType, EmailTemplateModel emailTemplate)
        {
            if (notifiedUsers != null)
            {
                DateTime today = GetClientDateTime(DateTime.UtcNow);
                // The URL targets Index with the event's start as yyyy-MM-dd, matching Index's
                // date parameter, so the link opens the calendar on the event's day.
                NotificationModel notification = new NotificationModel
                {
                    NotificationTypeCode = (int)notificationType,
                    EntityCode = model.EventCode,
                    Subject = emailTemplate.Subject,
                    Body = emailTemplate.Body,
                    CreatedBy = CurrentUser.UserCode,
                    CreationDate = today,
                    NotificationUrl = Url.Action("Index", "Event", new { code = "" }) + "?date=" + model.Start.ToString("yyyy-MM-dd")
                };

                foreach (SecurityUserModel user in notifiedUsers)
                {
                    // A user whose SecurityUserCode is null is added with user code 0.
                    notification.NotificationUsers.Add(new NotificationUserModel
                    {
                        UserCode = user.SecurityUserCode.GetValueOrDefault(),
                        IsReaded = false
                    });
                }

                NotificationRepository repository = new NotificationRepository(ConnectionString, CurrentLanguage);

                repository.Add(notification);
                return repository.OperationResult > 0;
            }
            return true;
        }

        private List<SecurityUserModel> GetNotifiedUsers(List<int?> employeesIds)
        {
            SecurityUserRepository usersRepository = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            // Maps employee codes to the security users linked to them.
            return usersRepository.GetEmployeesUsers(employeesIds);

        }
        private List<MailAddress> GetToMailingList(List<SecurityUserModel> users)
        {
            // Keeps only users who opted into email notifications and have a valid address, using
            // the user's Name as the display name.
            return users.Where(p => p.RecieveEmailNotifications && IsValidEmailAddress(p.Email)).Select(user => new MailAddress(user.Email, user.Name)).ToList();
        }

        /// <summary>
        /// Re-reads the event by code, loads the template for the given type and renders its body
        /// through RazorParse with the event's fields; the subject is returned unchanged.
        /// </summary>
        private EmailTemplateModel GetEmailTemplate(int eventCode, EmailTemplateCodes emailTemplateCode)
        {
            EventRepository eventRepository = new EventRepository(ConnectionString, CurrentLanguage);
            EventModel eventModel = eventRepository.GetById(eventCode);
            // All-day events show only the date, such as yyyy-MM-dd, while timed events add
            // HH:mm:ss.
            string eventDateFormat = eventModel.IsAllDay ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss";
            EmailTemplateRepository emailTemplateRepositroy = new EmailTemplateRepository(ConnectionString, CurrentLanguage);
            EmailTemplateModel emailTemplate = emailTemplateRepositroy.GetEmailTemplate((int)emailTemplateCode, null, null);
            EventFields eventEmailFields = new EventFields();
            eventEmailFields.CoordinatorName = eventModel.CreatorName;
            eventEmailFields.Description = eventModel.Description;
            eventEmailFields.Title = eventModel.Title;
            eventEmailFields.Start = eventModel.Start.ToString(eventDateFormat);
            eventEmailFields.End = eventModel.End.ToString(eventDateFormat);

            emailTemplate.Body = emailTemplate.Body.RazorParse(eventEmailFields);

            return emailTemplate;
        }

        /// <summary>
        /// Deletes an event. The cancellation notification and audit follow the same
        /// transaction-then-email pattern as Save, except that the audit is written only after
        /// success.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(int id, bool sendEmail)
        {
            if (!CheckAuthorization((int)CommonPrivileges.DeleteEvent))
            {
                return View(UnAuthorized);
            }

            EventRepository repository = new EventRepository(ConnectionString, CurrentLanguage);

            EventModel oldItem = null;

            if (AppSettings.AuditingDataEnabled)
            {
                oldItem = repository.GetEventById(id);
            }

            try
            {
                bool success = false;


                EmailTemplateModel emailTemplate;
                List<SecurityUserModel> notifiedUsers = new List<SecurityUserModel>();

                using (TransactionScope ts = new TransactionScope(TransactionScopeOption.Required))
                {
                    // The event and its employees are read before the delete so the notification
                    // URL and the recipient list can still be built.
                    EventModel model = repository.GetById(id);
                    List<EventEmployeeModel> employees = repository.GetEventEmployees(id);

                    EmailTemplateCodes notificationType = EmailTemplateCodes.EventMeetingCanceled;

                    // The template must be rendered before Delete, because GetEmailTemplate reads
                    // the event by id.
                    emailTemplate = GetEmailTemplate(id, notificationType);

                    repository.Delete(id);
                    if (repository.OperationResult > 0)
                    {
                        notifiedUsers = GetNotifiedUsers(employees.Select(p => (int?)p.EmployeeCode).ToList());
                        success = SendNotificationsToUsers(model, notifiedUsers, notificationType, emailTemplate);

                    }
                    if (success == true)
                    {
                        ts.Complete();
                    }
                }
                string resultMessage = success ? ValidationMessageRes.DeleteSuccess : ValidationMessageRes.DeleteFailed;
                bool notified = false;
                // The sendEmail request flag plays the role that model.SendEmail plays in Save;
                // there is no separate-recipients branch here.
                if (success && sendEmail)
                {
                    List<MailAddress> to = GetToMailingList(notifiedUsers);
                    if (to != null && to.Any())
                    {
                        SendMailWithEmbeddedImagesAsync(ConnectionString, to, null, null, emailTemplate.Subject, emailTemplate.Body, Server.MapPath(CommonHelper.SelectedBranch.EmailFilesFolder ?? ""), "EventNotification", id, 6, null, false, true);
                        notified = true;
                    }
                }

                // The audit runs only after a successful delete, using the row captured before the
                // transaction started.
                if (success == true && AppSettings.AuditingDataEnabled)
                {
                    LogDataDelete(oldItem);
                }

                return Json(new { Success = success, Message = resultMessage, Notified = notified });
            }
            catch (Exception e)
            {
                BLL.Base.LogInterface.WriteLog(e.ToString(), BLL.Base.LogInterface.LogCategory.Error, "Delete Event Error");
            }
            return Json(new { Success = false, Message = ValidationMessageRes.GeneralError });

        }

        /// <summary>
        /// Writes a Delete audit record that carries only the old entity, on a background thread
        /// fed from values copied on the request thread.
        /// </summary>
        private void LogDataDelete(EventModel oldEntity)
        {
            var Request = this.HttpContext.Request;
            var CurrentUserCode = CurrentUser.UserCode;
            var ConnectionString = this.ConnectionString;
            var LoggingConnectionString = this.LoggingConnectionString;

            Thread thread = new Thread(new ParameterizedThreadStart(t =>
            {
                string Remarks = "Removing Event";
                string RemarksAr = "حذف  الحدث ";
                List<LoggingModel> logModelList = new List<LoggingModel>();
                logModelList.Add(new LoggingModel() { OldEntity = oldEntity, Remarks = Remarks, RemarksAr = RemarksAr, AuditType = AuditTypes.Delete });
                LogAsync(Request, CurrentUserCode, SystemMenus.Event, logModelList, ConnectionString, LoggingConnectionString);
            }));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Shows an event and marks its notification as read for the current user.
        /// </summary>
        public ActionResult Details(int id)
        {
            if (!CheckAuthorization((int)CommonPrivileges.ViewEvent))
            {
                return View(UnAuthorized);
            }

            EventRepository eventRepository = new EventRepository(ConnectionString, CurrentLanguage);
            EventModel ev = eventRepository.GetById(id);
            DateTime today = GetClientDateTime(DateTime.UtcNow);
            NotificationRepository notificationRepository=new NotificationRepository(ConnectionString,CurrentLanguage);
            var codes= new[]
                           {
                               (int) EmailTemplateCodes.EventMeetingCreated,
                               (int) EmailTemplateCodes.EventMeetingCanceled,
                               (int) EmailTemplateCodes.EventMeetingUpdated
                           };
            // Created, canceled and updated notifications all point at the event, so any of these
            // types identifies the notification to mark.
            var notificationCode = notificationRepository.GetNotificationCodeByEntityCodeAndType(id, codes);

            notificationRepository.MarkAsRead(notificationCode, CurrentUser.UserCode, today);
            if (Request.IsAjaxRequest())
            {
                return PartialView(ev);
            }
            return View(ev);
        }
        #endregion
    }
}
