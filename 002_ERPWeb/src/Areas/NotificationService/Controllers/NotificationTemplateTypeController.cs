/*
 * Serves the notification template type screens. It renders the list and edit views, feeds Kendo
 * grids and dropdowns with JSON, saves one template type or copies one settings object onto
 * several types, and sends test messages by email, WhatsApp and Firebase push so delivery settings
 * can be checked. Every action builds its own NotificationTemplateTypeRepository from the base
 * controller's ConnectionString and CurrentLanguage, so no state is shared between requests. The
 * timing and duration dropdowns first load a full lookup list and then pass it through a static
 * filter keyed on the template type code. The save and test actions turn every outcome into a JSON
 * object with a status flag and a localized message.
 */
using BLL.Base;
using BLL.NotificationService;
using Dapper;
using ERPWeb.Controllers;
using ERPWeb.Helper;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using Models.Base;
using Models.Base.Resources;
using Models.NotificationService;
using SST.Firebase;
using SST.Firebase.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Net.Http;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace ERPWeb.Areas.NotificationService.Controllers
{
    /// <summary>
    /// Relies on BaseController for ConnectionString, CurrentLanguage, CurrentUser and the
    /// SSTAuthorizationActionFilterBefore checks placed on individual actions.
    /// </summary>
    public class NotificationTemplateTypeController : BaseController
    {
        #region actionMethod

        /// <summary>
        /// Only returns the list page; the grid on it loads its rows separately through
        /// NotificationTemplateTypes_Read.
        /// </summary>
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult SettingTypes()
        {
            return View();
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult NotificationTemplateTypes_Read([DataSourceRequest] DataSourceRequest request)
        {
            // GetAll loads every template type, and ToDataSourceResult then applies the grid's
            // paging, sorting and filtering to that list in memory.
            NotificationTemplateTypeRepository notificationTemplateTypeRepository = new NotificationTemplateTypeRepository(ConnectionString, CurrentLanguage);
            // AllowGet is required because MVC refuses to return JSON to a GET request by default,
            // and the grid reads with GET.
            return Json(notificationTemplateTypeRepository.GetAll().ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [SSTAuthorizationActionFilterBefore]
        public ActionResult Save(int id)
        {
            // Loads the record to edit; an Ajax request gets only the partial view, for embedding
            // in an existing page, while a normal request gets the full page.
            NotificationTemplateTypeRepository notificationTemplateTypeRepository = new NotificationTemplateTypeRepository(ConnectionString, CurrentLanguage);
            NotificationTemplateTypeModel model = notificationTemplateTypeRepository.GetById(id);
            if (Request.IsAjaxRequest())
                return PartialView(model);

            return View(model);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult Save(NotificationTemplateTypeModel model)
        {
            // Both flags are set on every path before the return, which the compiler requires for
            // definite assignment.
            bool status;
            string message;
            try
            {
                // The using block disposes the repository even when Edit throws, before the catch
                // runs.
                using (NotificationTemplateTypeRepository notificationTemplateTypeRepository = new NotificationTemplateTypeRepository(ConnectionString, CurrentLanguage))
                {
                    notificationTemplateTypeRepository.Edit(model);
                    // The repository reports its outcome through OperationResult rather than a
                    // return value; any value above zero counts as saved, while zero or a negative
                    // value gives SaveFailed.
                    if (notificationTemplateTypeRepository.OperationResult > 0)
                    {
                        status = true;
                        message = ValidationMessageRes.SaveSuccess;
                    }
                    else
                    {
                        status = false;
                        message = ValidationMessageRes.SaveFailed;
                    }
                }
            }
            catch (Exception)
            {
                status = false;
                message = ValidationMessageRes.GeneralError;
            }
            return Json(new
            {
                status,
                message
            });
        }

        public JsonResult GetNotificationTimings(int notificationTemplateTypeCode)
        {
            NotificationTemplateTypeRepository notificationTemplateTypeRepository = new NotificationTemplateTypeRepository(ConnectionString, CurrentLanguage);
            // Lookup group 2 is fetched in full and then narrowed by the template type code, so
            // the dropdown offers only the timings that type allows.
            List<NotificationLookupModel> notificationTimingTypes = notificationTemplateTypeRepository.GetEmailLookups(2);
            notificationTimingTypes = GetNotificationTimingTypesByNotificationTemplateTypeCode(notificationTemplateTypeCode, notificationTimingTypes);
            return Json(notificationTimingTypes, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetDurationTypes(int notificationTemplateTypeCode)
        {
            NotificationTemplateTypeRepository notificationTemplateTypeRepository = new NotificationTemplateTypeRepository(ConnectionString, CurrentLanguage);
            // Lookup group 1 is fetched in full and narrowed the same way by
            // GetDurationTypesByNotificationTemplateTypeCode.
            List<NotificationLookupModel> durationTypes = notificationTemplateTypeRepository.GetEmailLookups(1);
            durationTypes = GetDurationTypesByNotificationTemplateTypeCode(notificationTemplateTypeCode, durationTypes);
            return Json(durationTypes, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Removes timing options by template type in three groups: punch and attendance types lose
        /// Daily; run, task, evaluation and forbidden-punch types lose both Daily and OnceAMonth;
        /// leave, payroll, candidate, request and similar types lose only OnceAMonth. A code in no
        /// group, including one not defined in EmailTemplateTypes, since the int-to-enum cast does
        /// not validate, falls past the switch and gets the list unchanged.
        /// </summary>
        private static List<NotificationLookupModel> GetNotificationTimingTypesByNotificationTemplateTypeCode(int notificationTemplateTypeCode, List<NotificationLookupModel> notificationTimingTypes)
        {
            switch ((EmailTemplateTypes)notificationTemplateTypeCode)
            {
                case EmailTemplateTypes.PunchIn:
                case EmailTemplateTypes.PunchOut:
                case EmailTemplateTypes.AttendanceAlert:
                case EmailTemplateTypes.LateIn:
                case EmailTemplateTypes.MobilePunch:
                case EmailTemplateTypes.MobileLocationPunch:
                    // The filter builds a new list, so the list passed in is not changed; the
                    // parameter is only reassigned.
                    notificationTimingTypes = notificationTimingTypes.Where(p => p.LookupDetailCode != (int)NotificationTimingTypesBase.Daily).ToList();
                    break;
                case EmailTemplateTypes.DailyTaskModification:
                case EmailTemplateTypes.ShiftRotationRun:
                case EmailTemplateTypes.DailyTaskGenerationRun:
                case EmailTemplateTypes.EvaluatingResults:
                case EmailTemplateTypes.ForbiddenPunchChanges:
                    notificationTimingTypes = notificationTimingTypes.Where(p => p.LookupDetailCode != (int)NotificationTimingTypesBase.Daily &&
                    p.LookupDetailCode != (int)NotificationTimingTypesBase.OnceAMonth).ToList();
                    break;

                case EmailTemplateTypes.LeaveRequest:
                case EmailTemplateTypes.FinalDecision:
                case EmailTemplateTypes.ConflictedLeaveGlobalLevel:
                case EmailTemplateTypes.ConflictedLeavesHierarchyLevel:
                case EmailTemplateTypes.PaymentAndFeeValues:
                case EmailTemplateTypes.ServiceRequest:
                case EmailTemplateTypes.LoanRunReminder:
                case EmailTemplateTypes.PayrollRunReminder:
                case EmailTemplateTypes.PayrollApproveReminder:
                case EmailTemplateTypes.EmployeeBirthDate:
                case EmailTemplateTypes.CandidateDecision:
                case EmailTemplateTypes.CandidateExam:
                case EmailTemplateTypes.CandidateInterviewRequest:
                case EmailTemplateTypes.CandidateInterviewDecision:
                case EmailTemplateTypes.ShortageRequest:
                    notificationTimingTypes = notificationTimingTypes.Where(p => p.LookupDetailCode != (int)NotificationTimingTypesBase.OnceAMonth).ToList(); break;
            }
            return notificationTimingTypes;
        }

        /// <summary>
        /// Chooses duration options by template type. PunchIn, PunchOut, AttendanceAlert and LateIn
        /// keep everything except ElapsedDay; ForbiddenPunchChanges, EvaluatingResults and any
        /// unlisted code keep the full list; every other listed type keeps only ElapsedDay. For
        /// example, with lookups [ElapsedDay, X], PunchIn returns [X] and MobilePunch returns
        /// [ElapsedDay].
        /// </summary>
        private static List<NotificationLookupModel> GetDurationTypesByNotificationTemplateTypeCode(int notificationTemplateTypeCode, List<NotificationLookupModel> durationTypes)
        {
            switch ((EmailTemplateTypes)notificationTemplateTypeCode)
            {
                case EmailTemplateTypes.PunchIn:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode != (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.PunchOut:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode != (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.AttendanceAlert:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode != (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.LateIn:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode != (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.MobilePunch:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode == (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.MobileLocationPunch:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode == (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.DailyTaskModification:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode == (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.ConflictedLeaveGlobalLevel:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode == (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.ConflictedLeavesHierarchyLevel:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode == (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.ShiftRotationRun:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode == (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.DailyTaskGenerationRun:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode == (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                // Deliberately has no filter, so this type is offered every duration type.
                case EmailTemplateTypes.ForbiddenPunchChanges:
                    break;
                case EmailTemplateTypes.LeaveRequest:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode == (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.FinalDecision:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode == (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.PaymentAndFeeValues:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode == (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.ServiceRequest:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode == (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                // Same as ForbiddenPunchChanges: breaks without filtering, so the full list is
                // returned.
                case EmailTemplateTypes.EvaluatingResults:
                    break;
                case EmailTemplateTypes.LoanRunReminder:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode == (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.PayrollRunReminder:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode == (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.PayrollApproveReminder:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode == (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.EmployeeBirthDate:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode == (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.CandidateDecision:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode == (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.CandidateExam:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode == (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.CandidateInterviewRequest:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode == (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.CandidateInterviewDecision:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode == (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.ShortageRequest:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode == (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
                case EmailTemplateTypes.ResumptionReminder:
                    durationTypes = durationTypes.Where(p => p.LookupDetailCode == (int)DurationTypesBase.ElapsedDay).ToList();
                    break;
            }
            return durationTypes;
        }

        /// <summary>
        /// Backs a dropdown that filters as the user types; an empty or null text returns all user
        /// types.
        /// </summary>
        public JsonResult GetEmailUserTypes(string text)
        {
            NotificationTemplateTypeRepository notificationTemplateTypeRepository = new NotificationTemplateTypeRepository(ConnectionString, CurrentLanguage);

            List<NotificationUserTypeModel> notificationUserTypeModels = notificationTemplateTypeRepository.GetEmailUserTypes();

            if (!string.IsNullOrEmpty(text))
            {
                // string.Contains is an ordinal, case-sensitive match, so typing "adm" does not
                // match a name that contains "Adm".
                notificationUserTypeModels = notificationUserTypeModels.Where(p => p.Name.Contains(text)).ToList();
            }

            return Json(notificationUserTypeModels, JsonRequestBehavior.AllowGet);
        }

        [AcceptVerbs(HttpVerbs.Post)]
        [JsonFilter(Param = "applySettingList", JsonDataType = typeof(List<NotificationTemplateTypeModel>))]
        public ActionResult SaveApplySetting([DataSourceRequest] DataSourceRequest request, List<NotificationTemplateTypeModel> applySettingList, NotificationTemplateTypeModel emailTemplateType)
        {
            try
            {
                using (NotificationTemplateTypeRepository notificationTemplateTypeRepository = new NotificationTemplateTypeRepository(ConnectionString, CurrentLanguage))
                {
                    // A null list throws here and ends in the catch, which returns success false.
                    foreach (var item in applySettingList)
                    {
                        // One model instance is reused for every item; only its
                        // NotificationTemplateTypeCode changes, so each listed type receives
                        // identical settings. The loop stops at the first exception, after
                        // ApplySetting has already run for the earlier items.
                        emailTemplateType.NotificationTemplateTypeCode = item.NotificationTemplateTypeCode;
                        notificationTemplateTypeRepository.ApplySetting(emailTemplateType);
                    }
                }
                return Json(new { success = true });
            }
            catch (Exception)
            {
                return Json(new { success = false });
            }
        }

        #endregion

        #region Ajax
        /// <summary>
        /// Returns one template type as JSON for client-side scripts, loaded through the same
        /// GetById as the edit view.
        /// </summary>
        public JsonResult GetNotificationTemplateType(int id)
        {
            NotificationTemplateTypeRepository notificationTemplateTypeRepository = new NotificationTemplateTypeRepository(ConnectionString, CurrentLanguage);
            NotificationTemplateTypeModel model = notificationTemplateTypeRepository.GetById(id);
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [SSTAuthorizationActionFilterBefore]
        public ActionResult TestSendEmailTo(NotificationTemplateTypeModel model)
        {
            bool status;
            String message;
            try
            {
                EmailSettings emailSettings = new EmailSettings()
                {
                    HostName = model.SenderHostName,
                    FromAddress = model.SenderFrom,
                    Password = model.SenderPassword,
                    UserName = model.SenderUserName,
                    DisplayName = model.SenderName,
                    PortNumber = model.SenderPort,
                    EnableSsl = model.EnableSsl
                };
                // The config value goes through Convert.ToBoolean; a text other than "True" or
                // "False" throws and ends in the catch with the general error.
                bool workByPort465 = Convert.ToBoolean(CommonHelper.GetConfigParameter("WorkByPort465").ConfigValue);
                string body = "Test Email Settings For Notification Template Type";
                string subject = "Test Email Settings";
                List<MailAddress> mailAddresses = new List<MailAddress>();
                // The MailAddress constructor throws on a malformed address, which also ends in
                // the catch and returns GeneralError.
                mailAddresses.Add(new MailAddress(model.TestSendEmailTo, ""));

                // Only the recipient list, subject, body and port-465 flag are supplied; the other
                // arguments are null. The call also sets message through its out parameter.
                bool sendMail = emailSettings.SendMailWithEmbeddedImages(mailAddresses, null, null, null, subject, body, null, workByPort465, out message);

                if (sendMail)
                {
                    status = true;
                    message = ValidationMessageRes.MsgSendEmailSuccess;
                }
                else
                {
                    // On failure, message keeps the text set by SendMailWithEmbeddedImages, so the
                    // client sees the sender's own error text instead of a resource string.
                    status = false;
                }
                return Json(new { status, message });
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(),
                    LogInterface.LogCategory.Error, "Send Email Setup  Error");
            }
            // Reached only after an exception has been logged; the normal paths return from inside
            // the try.
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }
        [HttpPost]
        public async Task<ActionResult> TestSendWhatsApp(string mobileNo)
        {
            try
            {
                string body = "Test WhatsApp Settings For Notification Template Type";
                string response = await ERPWeb.Helper.WhatsAppNotificationHandler.SendWhatsAppMessage(
                            Convert.ToInt32(CommonHelper.GetConfigParameter("SendWhatsAppMessageSetting").ConfigValue),
                            mobileNo,
                            body, CurrentUser.SelectedBranch.ClientCode);
                // Success is judged only by the lowercased response text containing the fragment
                // message":"ok. Any other body counts as failed, and a null response throws into
                // the catch.
                var sendWhatsApp = response.ToLower().Contains("message\":\"ok");
                bool status;
                string message;
                if (sendWhatsApp)
                {
                    status = true;
                    message = ValidationMessageRes.MsgSendWhatsAppSuccess;
                }
                else
                {
                    message = ValidationMessageRes.MsgSendWhatsAppFailed;
                    status = false;
                }
                return Json(new { status, message });
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(),
                    LogInterface.LogCategory.Error, "Send WhatsApp Setup  Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }
        public List<UserTokenDto> GetTokenByUserName(string userName)
        {
            StringBuilder queryBuilder = new StringBuilder();
            using (var connection = new SqlConnection(ConnectionString))
            {
                queryBuilder.AppendLine(@"Select SecurityUser.SecurityUserCode,Token,MobileLang from MobileToken inner join SecurityUser on SecurityUser.SecurityUserCode=MobileToken.SecurityUserCode where SecurityUser.UserName=@userName");
                return connection.Query<UserTokenDto>(queryBuilder.ToString(),
                    new { userName }).ToList();
            }
        }


        [HttpPost]
        public async Task<ActionResult> TestSendNotification(string userName)
        {
            try
            {
                // Tokens are looked up by user name, so the test push goes to every device
                // registered for that account.
                List<UserTokenDto> userTokens = GetTokenByUserName(userName);
                bool sendFirebaseNotif = false;
                // With no tokens, nothing is sent and sendFirebaseNotif stays false, so the client
                // gets the failed message rather than the general error.
                if (userTokens.Count > 0)
                {
                    // users holds one entry per token row, not per distinct user. For example, a
                    // user with two tokens gives two entries, and the loop builds two models that
                    // each carry both tokens.
                    List<int> users = userTokens.Select(x => x.SecurityUserCode).ToList();
                    List<FirebaseNotificationModel> firebaseNotifLst = new List<FirebaseNotificationModel>();
                    users.ForEach(userCode =>
                    {
                        // The language comes from the first token row of that user. A null
                        // MobileLang throws at ToLower and ends in the catch with the general
                        // error.
                        string language = userTokens.FirstOrDefault(x => x.SecurityUserCode == userCode).MobileLang;
                        FirebaseNotificationModel firebaseNotificationModel = new FirebaseNotificationModel();
                        firebaseNotificationModel.UserFcmTokenLst = userTokens.Where(x => x.SecurityUserCode == userCode).Select(x => x.Token).ToList();
                        string message;
                        string title;
                        // "ar" selects the Arabic text; any other value, including an empty
                        // string, selects the English text.
                        if (language.ToLower() == "ar")
                        {
                            message = @"إختبار إرسال الإشعارات الحظية ";
                            title = @"إختبار إرسال الإشعار";
                        }
                        else
                        {
                            message = @"Test Notification Mobile Settings For Notification Template Type";
                            title = @"Test Send Notification";
                        }
                        firebaseNotificationModel.Status =  1;
                        firebaseNotificationModel.Message = message;
                        firebaseNotificationModel.Title = title;
                        firebaseNotifLst.Add(firebaseNotificationModel);
                    });

                    List<HttpResponseMessage> response =
                    await FirebaseNotification.SendNotification(firebaseNotifLst);
                    // The test counts as sent when at least one Firebase response has a success
                    // status code, even if the others failed.
                    sendFirebaseNotif = response.Any(r => r.IsSuccessStatusCode);

                }
                bool status;
                string resutlMessage;
                if (sendFirebaseNotif)
                {
                    status = true;
                    resutlMessage = ValidationMessageRes.MsgSendMobileNotificationSuccess;
                }
                else
                {
                    resutlMessage = ValidationMessageRes.MsgSendMobileNotificationFailed;
                    status = false;
                }
                return Json(new { status, message = resutlMessage });
            }
            catch (Exception e)
            {
                LogInterface.WriteLog(e.ToString(),
                    LogInterface.LogCategory.Error, "Send Mobile Notification Setup  Error");
            }
            return Json(new { status = false, message = ValidationMessageRes.GeneralError });
        }
        /// <summary>
        /// Unlike NotificationTemplateTypes_Read, this returns the whole list as plain JSON without
        /// Kendo paging, sorting or filtering, which suits dropdowns and scripts.
        /// </summary>
        public JsonResult GetNotificationTemplateTypeList()
        {
            NotificationTemplateTypeRepository notificationTemplateTypeRepository = new NotificationTemplateTypeRepository(ConnectionString, CurrentLanguage);
            List<NotificationTemplateTypeModel> notificationTemplateTypeList = notificationTemplateTypeRepository.GetAll();
            return Json(notificationTemplateTypeList, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
