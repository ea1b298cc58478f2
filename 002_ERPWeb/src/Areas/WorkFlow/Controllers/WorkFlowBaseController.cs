/*
 * Sends workflow notifications and manages workflow files for the controllers that derive from
 * this base. Email and WhatsApp sends each check the recipients, drop those who opted out for the
 * request type and track, then send on a new thread and write one log row per attempt. Each send
 * method reads its settings either from a SendEmailDataThread snapshot taken by
 * GetSendEmailDataThread or, when none is given, from CurrentUser and config parameters. The file
 * also builds the SQL filter for workflow reports, pushes Firebase mobile messages, and copies
 * request attachments from the user's temp archive folder into per-request folders or Azure file
 * storage. It also builds signature links, checks the users who are notified after a track, and
 * adds in-app notifications.
 */
using AutoMapper;
using BLL.WorkFlow;
using ERPWeb.Helper;
using ERPWeb.Hubs;
using BLL.Personal;
using BLL.Base;
using BLL.Common;
using BLL.Dashboard;
using ERPWeb.Controllers;
using Models.Base;
using Models.Common;
using Models.Personal;
using Models.WorkFlow;
using Models.WorkFlow.ApiDto;
using Models.WorkFlow.ClientRequestsDto;
using Newtonsoft.Json;
using SST.Firebase;
using SST.Firebase.Models;
using SST.Integration;
using SST.Integration.Dto;
using ERPWeb.Helper;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Mail;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using Models.ERP;
using Models.Dashboard;

namespace ERPWeb.Areas.WorkFlow.Controllers
{
    /// <summary>
    /// Every member works on the current request's user, branch and connection string, or on a
    /// SendEmailDataThread that carries the same values.
    /// </summary>
    public class WorkFlowBaseController : BaseController
    {
        /// <summary>The request screens' item lines name their items and units in the user's language (ViewBag.IsRTL, as the foreigners' base controller gives it).</summary>
        protected override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // Set on every action before the base filter runs, so any view in the area can read
            // it.
            ViewBag.IsRTL = CurrentLanguage == Languages.Arabic;
            base.OnActionExecuting(filterContext);
        }

        /// <summary>
        /// A null or empty stored value gives false without decrypting. Any other value is
        /// decrypted and read by Convert.ToBoolean, which throws unless the text says true or false
        /// in any letter case. GetSendEmailDataThread copies this same expression into the
        /// snapshot.
        /// </summary>
        public bool HasWhatsAppService => !string.IsNullOrEmpty(CurrentUser.Client.HasWhatsAppService) && Convert.ToBoolean(EncryptionManager.Decrypt(CurrentUser.Client.HasWhatsAppService));

        /// <summary>
        /// The two channels are tried on their own: email when the request type asks for it, then
        /// WhatsApp. Neither result is returned. Both sends can overwrite the EMail or Mobile of
        /// the caller's EmployeeModel objects when the user has the general password, so the same
        /// list should not be reused afterwards for other mail.
        /// </summary>
        protected void SendRequestNotification(RequestTypeModel requestTypeModel, RequestType requestType, int trackId, List<EmployeeModel> to, List<EmployeeModel> cc, List<Attachment> attachments, EmailTemplateModel emailTemplate, long transactionCode
            , SendEmailDataThread dataThread = null)
        {
            // When email is on, the template's Subject and Body are sent. The WhatsApp branch
            // below uses the template's MessageTemplate instead.
            if (requestTypeModel.SendEmailNotification)
                SendMailWithEmbeddedImagesAsync(requestType, trackId, to, cc, attachments, emailTemplate.Subject, emailTemplate.Body, transactionCode, dataThread);
            
            // When a snapshot is given, its flag is used and CurrentUser is not read, so a
            // background thread can call this. Without a snapshot, the property reads the client
            // from the current request.
            if ((dataThread?.HasWhatsAppService ?? HasWhatsAppService) && requestTypeModel.AsyncWhatsAppMessage)
                SendWhatsAppMessage(requestType, trackId, to, emailTemplate.MessageTemplate, transactionCode, dataThread);
        }
        /// <summary>The older request screens' form: the mail template and the request's id by name, no copies or attachments.</summary>
        protected void SendRequestNotification(RequestTypeModel requestTypeModel, RequestType requestType, int trackId, List<EmployeeModel> to,
            List<EmployeeModel> cc = null, List<Attachment> attachments = null, EmailTemplateModel emailTemplateModel = null, long requestId = 0)
            => SendRequestNotification(requestTypeModel, requestType, trackId, to, cc, attachments, emailTemplateModel, requestId, null);
        /// <summary>
        /// Works like SendRequestNotification, except that the caller passes both channel switches
        /// instead of taking them from the request type model.
        /// </summary>
        protected void SendSignatureNotification(bool isSendEmailNotification, bool isSendWhatsAppMessage, RequestType requestType, int trackId, List<EmployeeModel> to, List<EmployeeModel> cc, List<Attachment> attachments, EmailTemplateModel emailTemplate, long transactionCode
            , SendEmailDataThread dataThread = null)
        {
            if (isSendEmailNotification)
                SendMailWithEmbeddedImagesAsync(requestType, trackId, to, cc, attachments, emailTemplate.Subject, emailTemplate.Body, transactionCode, dataThread);
            
            if ((dataThread?.HasWhatsAppService ?? HasWhatsAppService) && isSendWhatsAppMessage)
                SendWhatsAppMessage(requestType, trackId, to, emailTemplate.MessageTemplate, transactionCode, dataThread);
        }
        /// <summary>
        /// Sends a WhatsApp text to each eligible mobile on a new thread and logs every attempt.
        /// Three employees where A's mobile fails IsValidMobileNumber, B's track record has
        /// RecieveMobileNotifications false and C has no record get one message, to C only. When no
        /// message is queued at all, a single failure row is logged with an empty mobile instead.
        /// </summary>
        protected void SendWhatsAppMessage(RequestType requestType, int trackId, List<EmployeeModel> to, string messageTemplate, long transactionCode, SendEmailDataThread dataThread = null) 
        {
            string connectionString = string.Empty;
            int actionBy = 0;
            bool isGeneralPassword = false;
            bool sendEmail = false;
            string whatsAppAlternateMobileNumber = string.Empty;
            int sendWhatsAppMessageSetting = 0;
            int clientCode = 0;

            // The snapshot's values replace every read of CurrentUser and config below, so the
            // method can run after the request has ended.
            if (dataThread != null)
            {
                connectionString = dataThread.ConnectionString;
                actionBy = dataThread.UserCode;
                isGeneralPassword = dataThread.IsGeneralPassword;
                sendEmail = dataThread.IsSendMail;
                whatsAppAlternateMobileNumber = dataThread.WhatsAppAlternateMobileNumber;
                sendWhatsAppMessageSetting = dataThread.SendWhatsAppMessageSetting;
                clientCode = dataThread.ClientCode.GetValueOrDefault();
            }
            else
            {
                connectionString = ConnectionString;
                actionBy = CurrentUser.UserCode;
                isGeneralPassword = CurrentUser.IsGeneralPassword;
                sendEmail = CurrentUser.IsSendMail;
                clientCode = CurrentUser.SelectedBranch.ClientCode.GetValueOrDefault();
                // Read fresh from config on every call when no snapshot is given. The numeric
                // setting goes through Convert.ToInt32, which throws if the value is not an
                // integer.
                whatsAppAlternateMobileNumber = CommonHelper.GetConfigParameter("WhatsAppAlternateMobileNumber").ConfigValue;
                sendWhatsAppMessageSetting = Convert.ToInt32(CommonHelper.GetConfigParameter("SendWhatsAppMessageSetting").ConfigValue);
            }

            // Created before any check because the log row is written in either outcome, by the
            // thread or by the fallback at the end.
            var commonRepo = new CommonRepository(connectionString, Languages.Arabic);
            
            bool hasToSendWhatsApp = false;
            // IsSendMail also gates WhatsApp, so a user with mail sending turned off sends neither
            // channel.
            if ((to != null && to.Any()) && sendEmail)
            {
                // Every recipient's Mobile is overwritten on the caller's objects. Three
                // recipients become three entries with the same alternate number, and with no
                // duplicate removal three messages go to that number.
                if (isGeneralPassword)
                    to.ForEach(x => x.Mobile = whatsAppAlternateMobileNumber);

                // Invalid numbers are dropped before the database lookup, so they are neither
                // looked up nor logged one by one.
                var phoneToUsers = to.Where(emp => IsValidMobileNumber(emp.Mobile)).ToList();

                if (phoneToUsers.Any())
                {
                    var userTrackNotificationRepo = new UserTrackNotificationRepository(connectionString, Languages.Arabic);
                    // One query for all remaining users. Its rows are then matched to each
                    // employee by UserId.
                    var lstUsersTrackNotification = userTrackNotificationRepo.GetUsersTrackNotification(phoneToUsers.Select(s => s.UserId), requestType, trackId);
                    
                    List<string> toUsersMobiles = new List<string>();
                    phoneToUsers.ForEach(employee =>
                    {
                        var userTrackNotification = lstUsersTrackNotification.FirstOrDefault(w => w.UserId == employee.UserId);
                        // A user with no stored record for this request type and track gets the
                        // message by default. Only an explicit record with
                        // RecieveMobileNotifications false holds it back.
                        var sendMobileNotif = userTrackNotification == null || userTrackNotification.RecieveMobileNotifications;

                        if (sendMobileNotif)
                            toUsersMobiles.Add(employee.Mobile);
                    });

                    if (toUsersMobiles.Any())
                    {
                        hasToSendWhatsApp = true;
                        // A new thread has no HttpContext.Current of its own. The request's
                        // context is captured here and set inside the thread, so code run there
                        // that reads HttpContext.Current sees this request.
                        var cxt = System.Web.HttpContext.Current;
                        var t = new Thread(() =>
                        {
                            System.Web.HttpContext.Current = cxt;
                            // Each mobile is sent in turn and waited on, so its log row is written
                            // before the next send; an exception ends only that one send.
                            foreach (var mob in toUsersMobiles)
                            {
                                try
                                {
                                    // Blocking on the async call here holds up only the background
                                    // thread, not the request. Settings and the client code are
                                    // captured values, so the loop does not read CurrentUser.
                                    var response = WhatsAppNotificationHandler.SendWhatsAppMessage(sendWhatsAppMessageSetting, mob, messageTemplate, clientCode).GetAwaiter().GetResult();
                                    // Success is judged only by the lower-cased response text
                                    // containing message":"ok; any other body, including an error
                                    // page or no body, is logged as a failed send.
                                    var whatsAppNotificationLogDto = WhatsAppNotificationLog(transactionCode, actionBy, (int)requestType, mob, response, response != null && response.ToLower().Contains("message\":\"ok"));
                                    // One log row per mobile, written with the raw response text,
                                    // whether the send succeeded or not.
                                    commonRepo.SaveWhatsAppNotificationLog(whatsAppNotificationLogDto);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        });
                        // The thread is started and not joined, so the method returns before any
                        // message goes out. Per-mobile results exist only in the log table.
                        t.Start();
                    }
                }
            }
            // hasToSendWhatsApp is true only once at least one mobile was handed to the thread. An
            // empty list, mail sending turned off, no valid numbers or everyone opted out all lead
            // here.
            if (!hasToSendWhatsApp)
            {
                var whatsAppNotificationLogDto = WhatsAppNotificationLog(transactionCode, actionBy, (int)requestType, string.Empty, "Users To Send Not Valid Or Empty", false);
                commonRepo.SaveWhatsAppNotificationLog(whatsAppNotificationLogDto);
            }
        }
        /// <summary>The same mail, its parts named as the fingerprint request screen names them.</summary>
        protected void SendMailWithEmbeddedImagesAsync(RequestType requestType, int trackId, List<EmployeeModel> to, string body, string subject, long moduleId)
            => SendMailWithEmbeddedImagesAsync(requestType, trackId, to, null, null, subject, body, moduleId);

        /// <summary>
        /// Sends one mail to all eligible To and Cc addresses on a new thread, then logs the
        /// outcome. Each recipient must pass IsValidEmailAddress, the repository's check by user id
        /// alone, and the record for this request type and track, where a missing record means
        /// send. Cc recipients are only collected after at least one To recipient qualifies, so Cc
        /// alone never produces a mail.
        /// </summary>
        protected void SendMailWithEmbeddedImagesAsync(RequestType requestType, int trackId, List<EmployeeModel> to, List<EmployeeModel> cc, List<Attachment> attachments, string subject, string mailBody, long transactionCode
            ,SendEmailDataThread dataThread = null)
        {

            string connectionString = string.Empty;
            string emailFilesFolder = string.Empty;
            int actionBy = 0;
            bool isGeneralPassword = false;
            bool sendEmail = false;
            string aternateReceiveEmail = string.Empty;
            bool canWorkBy465 = false;

            // With a snapshot, no CurrentUser, CommonHelper or config value is read, so a
            // background caller can use this method.
            if(dataThread != null)
            {
                connectionString = dataThread.ConnectionString;
                emailFilesFolder = dataThread.EmailFilesFolder;
                actionBy = dataThread.UserCode;
                isGeneralPassword = dataThread.IsGeneralPassword;
                sendEmail = dataThread.IsSendMail;
                aternateReceiveEmail = dataThread.AternateReceiveEmail;
                canWorkBy465 = dataThread.CanWorkBy465;
            }
            else
            {
                connectionString = ConnectionString;
                emailFilesFolder = CommonHelper.SelectedBranch.EmailFilesFolder;
                actionBy = CurrentUser.UserCode;
                isGeneralPassword = CurrentUser.IsGeneralPassword;
                sendEmail = CurrentUser.IsSendMail;
                aternateReceiveEmail = CommonHelper.GetConfigParameter("AlternateReceiveEmail").ConfigValue;
                aternateReceiveEmail = CommonHelper.GetConfigParameter("AlternateReceiveEmail").ConfigValue;
                // Convert.ToBoolean throws if the WorkByPort465 config value is not true or false
                // text.
                canWorkBy465 = Convert.ToBoolean(CommonHelper.GetConfigParameter("WorkByPort465").ConfigValue);
            }

            var commonRepo = new CommonRepository(connectionString, Languages.Arabic);

            bool hasToSendMail = false;
            if ((to != null && to.Any()) && sendEmail)
            {
                // Both lists are rewritten on the caller's objects, so every To and Cc entry
                // carries the one alternate address. With three To employees, that address is
                // added three times.
                if (isGeneralPassword)
                {
                    to.ForEach(x => x.EMail = aternateReceiveEmail);
                    if (cc != null)
                        cc.ForEach(x => x.EMail = aternateReceiveEmail);
                }

                // Validation runs before the MailAddress objects are built below, so each address
                // given to the MailAddress constructor has already passed IsValidEmailAddress.
                var mailTo = to.Where(emp => IsValidEmailAddress(emp.EMail)).ToList();

                if (mailTo.Any())
                {
                    var userTrackNotificationRepo = new UserTrackNotificationRepository(connectionString, Languages.Arabic);
                    var lstUsersTrackNotification = userTrackNotificationRepo.GetUsersTrackNotification(mailTo.Select(s => s.UserId), requestType, trackId);


                    var toUsers = new List<MailAddress>();
                    foreach (var employee in mailTo)
                    {
                        // First a check by user id alone, then the record for this request type
                        // and track. Both must allow email for the employee to be added.
                        if(userTrackNotificationRepo.UserIsRecieveEmailNotifications(employee.UserId))
                        {
                            var userTrackNotification = lstUsersTrackNotification.FirstOrDefault(w => w.UserId == employee.UserId);
                            var sendMailNotif = userTrackNotification == null || userTrackNotification.RecieveEmailNotifications;

                            if (sendMailNotif)
                            {
                                toUsers.Add(new MailAddress(employee.EMail, employee.Name));
                            }
                        }
                    }
                    
                    // toUsers decides whether anything is sent. Cc recipients are worked out only
                    // inside this branch.
                    if (toUsers.Any())
                    {
                        string message;
                        hasToSendMail = true;

                        var ccUsers = new List<MailAddress>();
                        if (cc != null && cc.Any())
                        {
                            var mailCc = cc.Where(emp => IsValidEmailAddress(emp.EMail)).ToList();

                            if (mailCc.Any())
                            {
                                // Cc users are looked up in their own query, separate from the To
                                // users' rows.
                                var ccUsersTrackNotification = userTrackNotificationRepo.GetUsersTrackNotification(mailCc.Select(s => s.UserId), requestType, trackId);
                                foreach (var employee in mailCc)
                                {
                                    if (userTrackNotificationRepo.UserIsRecieveEmailNotifications(employee.UserId))
                                    {
                                        var userTrackNotification = ccUsersTrackNotification.FirstOrDefault(w => w.UserId == employee.UserId);
                                        var sendMailNotif = userTrackNotification == null || userTrackNotification.RecieveEmailNotifications;

                                        if (sendMailNotif)
                                        {
                                            ccUsers.Add(new MailAddress(employee.EMail, employee.Name));
                                        }
                                    }
                                }
                            }
                        }

                        var repo = new RequestTypeRepository(connectionString, Languages.Arabic);
                        // Mail settings for the request type are read on the request thread,
                        // before the thread starts, and the thread captures them.
                        var emailSettings = repo.GetEmailSettings(requestType);
                        
                        // The request context is captured for the same reason as in the WhatsApp
                        // send: the new thread sets it as its own HttpContext.Current.
                        var cxt = System.Web.HttpContext.Current;
                        var t = new Thread(() =>
                        {
                            System.Web.HttpContext.Current = cxt;
                            // A null folder is mapped as an empty string. message is declared
                            // outside the lambda and filled by the out parameter, then passed to
                            // the log row on the next line.
                            bool sent = ExtentionMethods.SendMailWithEmbeddedImages(emailSettings, toUsers, ccUsers, null, attachments, subject, mailBody, Server.MapPath(emailFilesFolder ?? ""), canWorkBy465, out message);
                            // The row lists the To and Cc addresses actually used, the text
                            // returned by the send, and its success flag.
                            var emailNotificationLogDto = EmailNotificationLog(transactionCode, actionBy, (int)requestType, toUsers, ccUsers, message, sent);
                            commonRepo.SaveEmailNotificationLog(emailNotificationLogDto);
                        });
                        // Not joined, so the caller continues while the mail is still being sent.
                        t.Start();
                    }
                }
            }
            // A single failure row with empty address lists is written when no mail was handed to
            // the thread.
            if (!hasToSendMail)
            {
                var emailNotificationLogDto = EmailNotificationLog(transactionCode, actionBy, (int)requestType, new List<MailAddress>(), new List<MailAddress>(), "Users To Send Not Valid Or Empty", false);
                commonRepo.SaveEmailNotificationLog(emailNotificationLogDto);
            }
        }
        /// <summary>
        /// Builds the row stored by SaveWhatsAppNotificationLog. AppModuleCode is fixed at 1 for
        /// every row built here, and sendSuccess becomes Status.
        /// </summary>
        static WhatsAppNotificationLogDto WhatsAppNotificationLog(long transactionCode,int actionBy,int requestTypeId,string mobile ,string responseMessage,bool sendSuccess)
        {
            var whatsAppNotificationLogDto = new WhatsAppNotificationLogDto
            {
                TransactionCode = transactionCode,
                RequestTypeId = requestTypeId,
                Mobile = mobile,
                Status = sendSuccess,
                ResponseMessage = responseMessage,
                AppModuleCode = 1,
                CreatedBy = actionBy
            };
            return whatsAppNotificationLogDto;
        }
        /// <summary>
        /// Both address lists are reduced to their Address values joined by a single comma with no
        /// space, so two recipients give two addresses with one comma between them, and empty lists
        /// give empty strings. AppModuleCode is fixed at 1, as in the WhatsApp row.
        /// </summary>
        static EmailNotificationLogDto EmailNotificationLog(long transactionCode, int actionBy, int requestTypeId,
            List<MailAddress> toUsers, List<MailAddress> ccUsers, string errorMessage, bool sendSuccess)
        {
            var emailNotificationLogDto = new EmailNotificationLogDto();
            emailNotificationLogDto.TransactionCode = transactionCode;
            emailNotificationLogDto.RequestTypeId = requestTypeId;
            emailNotificationLogDto.ToUsers = string.Join(",", toUsers.Select(x => x.Address).ToList());
            emailNotificationLogDto.CCUsers = string.Join(",", ccUsers.Select(x => x.Address).ToList());
            emailNotificationLogDto.Status = sendSuccess;
            emailNotificationLogDto.ErrorMessage = errorMessage;
            emailNotificationLogDto.AppModuleCode = 1;
            emailNotificationLogDto.CreatedBy = actionBy;
            return emailNotificationLogDto;
        }

        /// <summary>
        /// Sends like SendMailWithEmbeddedImagesAsync but only from CurrentUser, without the
        /// user-wide opt-out check and without log rows. Its outcome goes to the application cache
        /// under "WorkFlowNotification_" plus the session id, for example
        /// "WorkFlowNotification_abc" for session "abc". That entry is "-99" once sending is being
        /// decided, then "1" or "0" when the thread finishes, or "-98" when no To recipient
        /// qualifies. An empty list or a user with mail turned off leaves the cache untouched.
        /// </summary>
        protected void SendMailWithEmbeddedImageWFAcademic(RequestType requestType, int trackId, List<EmployeeModel> to, List<EmployeeModel> cc, List<Attachment> attachments, string subject, string mailBody)
        {
            string cacheKey = "WorkFlowNotification";
            // The session id is read on the request thread so that the background thread below
            // writes under the same key.
            string sessionId = this.HttpContext.Session.SessionID;
            string connectionString = ConnectionString;
            string emailFilesFolder = CommonHelper.SelectedBranch.EmailFilesFolder;
            bool canWorkBy465 = Convert.ToBoolean(CommonHelper.GetConfigParameter("WorkByPort465").ConfigValue);
            // Unlike the other send methods, nothing here uses a snapshot, so this must run inside
            // a live request.
            if (to != null && to.Any() && CurrentUser.IsSendMail)
            {
                if (CurrentUser.IsGeneralPassword)
                {
                    string aternateReceiveEmail = CommonHelper.GetConfigParameter("AlternateReceiveEmail").ConfigValue;
                    to.ForEach(x => x.EMail = aternateReceiveEmail);
                    if (cc != null)
                        cc.ForEach(x => x.EMail = aternateReceiveEmail);
                }

                // Written before the recipients are filtered, so any reader of this key sees "-99"
                // until the thread or the "-98" branch replaces it.
                HttpContext.Cache[cacheKey + "_" + sessionId] = "-99";

                bool hasToSendMail = false;
                var mailTo = to.Where(emp => IsValidEmailAddress(emp.EMail)).ToList();

                if (mailTo.Any())
                {

                    var userTrackNotificationRepo = new UserTrackNotificationRepository(connectionString, Languages.Arabic);
                    var lstUsersTrackNotification = userTrackNotificationRepo.GetUsersTrackNotification(mailTo.Select(s => s.UserId), requestType, trackId);


                    var toUsers = new List<MailAddress>();
                    foreach (var employee in mailTo)
                    {
                        // Only the track-specific record is checked here. A missing record means
                        // send.
                        var userTrackNotification = lstUsersTrackNotification.FirstOrDefault(w => w.UserId == employee.UserId);
                        var sendMailNotif = userTrackNotification == null || userTrackNotification.RecieveEmailNotifications;

                        if (sendMailNotif)
                        {
                            toUsers.Add(new MailAddress(employee.EMail, employee.Name));
                        }
                    }

                    if (toUsers.Any())
                    {
                        string message;
                        hasToSendMail = true;

                        var ccUsers = new List<MailAddress>();
                        if (cc != null && cc.Any())
                        {
                            var mailCc = cc.Where(emp => IsValidEmailAddress(emp.EMail)).ToList();

                            if (mailCc.Any())
                            {
                                var ccUsersTrackNotification = userTrackNotificationRepo.GetUsersTrackNotification(mailCc.Select(s => s.UserId), requestType, trackId);
                                foreach (var employee in mailCc)
                                {
                                    var userTrackNotification = ccUsersTrackNotification.FirstOrDefault(w => w.UserId == employee.UserId);
                                    var sendMailNotif = userTrackNotification == null || userTrackNotification.RecieveEmailNotifications;

                                    if (sendMailNotif)
                                    {
                                        ccUsers.Add(new MailAddress(employee.EMail, employee.Name));
                                    }
                                }
                            }
                        }

                        // Mail settings are read before the thread starts, as in the other mail
                        // method.
                        var repo = new RequestTypeRepository(connectionString, Languages.Arabic);
                        var emailSettings = repo.GetEmailSettings(requestType);
                        
                        var cxt = System.Web.HttpContext.Current;
                        var t = new Thread(() =>
                        {
                            System.Web.HttpContext.Current = cxt;
                            // The same send call as the logged variant. Its out message is not
                            // stored here; only the success flag is kept.
                            bool sent = ExtentionMethods.SendMailWithEmbeddedImages(emailSettings, toUsers, ccUsers, null, attachments, subject, mailBody, Server.MapPath(emailFilesFolder ?? ""), canWorkBy465, out message);
                            // Overwrites "-99" with "1" when the send returned true and with "0"
                            // otherwise.
                            HttpContext.Cache[cacheKey + "_" + sessionId] = sent ? "1" : "0";
                        });
                        t.Start();

                    }
                }

                if (!hasToSendMail)
                {
                    // Reached when the To list had entries but none passed validation or opt-out,
                    // so no thread was started.
                    this.HttpContext.Cache[cacheKey + "_" + sessionId] = "-98";
                }
            }
        }

        #region Report
        /// <summary>
        /// Builds a WHERE clause as text, one condition per line. It starts with "where 1=1" so
        /// every added condition can start with And. Unset filters add nothing, so an empty search
        /// gives just that line plus the employee restriction when RequestNotForEmployee is false.
        /// Numeric codes are written into the text as they are; the section text is quoted with
        /// each single quote doubled.
        /// </summary>
        public StringBuilder GetFilterWfReport(RequestSearch searchModel)
        {
            StringBuilder str = new StringBuilder();
            str.AppendLine("where 1=1");

            // Only non-null search values add a condition, so null means "any cost center". The
            // same holds for the employee, main type and each date bound below.
            if (searchModel.srchCostCenterCode != null)
            {
                str.AppendLine(string.Format("And  [WF_CostCenter].CostCenterCode = {0}", searchModel.srchCostCenterCode));
            }

            if (searchModel.SrchEmployeeId != null)
            {
                str.AppendLine(string.Format("And  [WF_MasterRequests].EmployeeCode = {0}", searchModel.SrchEmployeeId));
            }

            if (searchModel.SrchMainType != null)
            {
                str.AppendLine(string.Format("And MainType = {0}", searchModel.SrchMainType));
            }

            if (searchModel.FromCreationDate != null)
            {
                // Dates are written as MM/dd/yyyy literals, so SQL Server reads them by its
                // language settings. A To date is used as the start of the following day, so any
                // stored time on the To day is included.
                str.AppendLine("AND [WF_MasterRequests].CreationDate >= '" + searchModel.FromCreationDate?.ToString("MM/dd/yyyy") + "'");
            }

            if (searchModel.ToCreationDate != null)
            {
                str.AppendLine("AND [WF_MasterRequests].CreationDate < '" + searchModel.ToCreationDate?.AddDays(1).ToString("MM/dd/yyyy") + "'");
            }

            if (searchModel.FromRequestDate != null)
            {
                str.AppendLine("AND [WF_MasterRequests].RequestDate >= '" + searchModel.FromRequestDate?.ToString("MM/dd/yyyy") + "'");
            }

            if (searchModel.ToRequestDate != null)
            {
                str.AppendLine("AND [WF_MasterRequests].RequestDate < '" + searchModel.ToRequestDate?.AddDays(1).ToString("MM/dd/yyyy") + "'");
            }

            // Doubling single quotes keeps a section value containing an apostrophe inside its SQL
            // string literal.
            if (!string.IsNullOrEmpty(searchModel.SrchSection))
            {
                str.AppendLine("AND Employees.SectionCode = '" + searchModel.SrchSection.Replace("'", "''") + "'");
            }

            // Exactly one of the seven approval branches matches each non-empty choice of the
            // three check boxes; with none ticked, no approval condition is added. Ticking Pending
            // and Refused gives "(DepartmentApproval = 0 or DepartmentApproval = 2)", and ticking
            // all three lists 0, 1 and 2.
            if (searchModel.DeptPending && !searchModel.DeptAccepted && !searchModel.DeptRefused)
            {
                str.AppendLine("And DepartmentApproval = 0 ");
            }

            if (!searchModel.DeptPending && searchModel.DeptAccepted && !searchModel.DeptRefused)
            {
                str.AppendLine("And DepartmentApproval = 1 ");

            }

            if (!searchModel.DeptPending && !searchModel.DeptAccepted && searchModel.DeptRefused)
            {
                str.AppendLine("And DepartmentApproval = 2 ");

            }

            if (searchModel.DeptPending && searchModel.DeptAccepted && !searchModel.DeptRefused)
            {
                str.AppendLine("And (DepartmentApproval = 0 or DepartmentApproval = 1)");

            }

            if (!searchModel.DeptPending && searchModel.DeptAccepted && searchModel.DeptRefused)
            {
                str.AppendLine("And(DepartmentApproval = 1 or DepartmentApproval = 2) ");

            }

            if (searchModel.DeptPending && !searchModel.DeptAccepted && searchModel.DeptRefused)
            {
                str.AppendLine("And(DepartmentApproval = 0 or DepartmentApproval = 2) ");

            }

            if (searchModel.DeptPending && searchModel.DeptAccepted && searchModel.DeptRefused)
            {
                str.AppendLine("And(DepartmentApproval = 0 or DepartmentApproval = 1 or DepartmentApproval = 2) ");

            }

            // When RequestNotForEmployee is false, results are limited to requests whose employee
            // is the current user's own employee or one linked to the user in
            // SecurityUserEmployee. This reads CurrentUser, so it needs the request.
            if (!searchModel.RequestNotForEmployee)
            {
                str.AppendLine($"and([WF_MasterRequests].[EmployeeCode] in (select EmployeeCode from SecurityUser where SecurityUserCode ={CurrentUser.UserCode})"
                + $"or[WF_MasterRequests].[EmployeeCode]in(select EmployeeCode from SecurityUserEmployee where SecurityUserCode = {CurrentUser.UserCode}))");
            }

            return str;
        }
        #endregion

        protected void StartWorkFlowHub(RequestType requestType)
        {
            // The request type is turned into the hub's notification type by CommonHelper, then
            // passed on to the hub.
            WorkFlowHub.GetWorkFlowNotifications(CommonHelper.GeHubtWorkFlowNotificationType(requestType));
        }

        #region FireBase Meassages
        

        /// <summary>
        /// Replaces whatever UserIdz the caller set, then sends. When NextUserId is positive, only
        /// that user is notified. Otherwise the adder is notified, plus the user of the request's
        /// employee when one is found and differs from the adder. With AddBy 7 and an employee
        /// mapped to user 9, the list is [7, 9]; if the employee maps to user 7, it stays [7].
        /// </summary>
        protected void SendFirebaseNotificationSig(FirebaseNotificationCommenModel firebaseNotificationModel)
        {
            firebaseNotificationModel.UserIdz = new List<int>();

            if (firebaseNotificationModel.NextUserId > 0)
            {
                firebaseNotificationModel.UserIdz.Add(firebaseNotificationModel.NextUserId);
                SendFirebaseNotification(firebaseNotificationModel);
            }
            else
            {
                firebaseNotificationModel.UserIdz.Add(firebaseNotificationModel.AddBy);
                if (firebaseNotificationModel.EmployeeCode != null)
                {
                    EmployeeRepository empRepo = new EmployeeRepository(firebaseNotificationModel.ConnectionString, firebaseNotificationModel.CurrentLanguage);
                    // A null EmployeeCode never reaches here, so the 0 fallback is not used in
                    // practice.
                    var userId = empRepo.GetUserIdByEmployeeCode(firebaseNotificationModel.EmployeeCode ?? 0);
                    if (userId!=null && userId!= firebaseNotificationModel.AddBy)
                        firebaseNotificationModel.UserIdz.Add(userId ?? 0);
                }
                SendFirebaseNotification(firebaseNotificationModel);
            }

        }

        /// <summary>
        /// Builds one Firebase message per user who has a mobile token and sends them all in one
        /// call. Users from UserIdZAfterTrack who are not already in UserIdz are appended to the
        /// model's own list and get the after-track template. With UserIdz [3, 5] and after-track
        /// [5, 8], the list becomes [3, 5, 8]; only user 8 gets the after-track text, and user 5
        /// gets the regular text.
        /// </summary>
        protected void SendFirebaseNotification(FirebaseNotificationCommenModel firebaseNotificationModel)
        {
            // This repository is created but not used further in this method.
            var userTrackNotificationRepo = new UserTrackNotificationRepository(firebaseNotificationModel.ConnectionString, Languages.Arabic);
            var userIdz = firebaseNotificationModel.UserIdz;
            var diff = new List<int>();
            if (firebaseNotificationModel.UserIdZAfterTrack != null && firebaseNotificationModel.UserIdZAfterTrack.Count > 0)
            {
                // diff holds only the ids added for the after-track template. Ids present in both
                // lists stay out of diff, so they keep the regular template.
                diff = firebaseNotificationModel.UserIdZAfterTrack.Where(x => !userIdz.Contains(x)).ToList();
                userIdz.AddRange(diff);
            }
            
            if (userIdz.Count > 0)
            {
                var empRepo = new SecurityRepository(firebaseNotificationModel.ConnectionString, firebaseNotificationModel.CurrentLanguage);
                // Users without a mobile token are dropped here and duplicates removed. An empty
                // result ends the method before any message is built.
                userIdz = empRepo.GetUsersFromMobileToken(userIdz).Distinct().ToList();
                if (userIdz.Count == 0) return;
                List<FirebaseNotificationModel> listFirebaseNotification = new List<FirebaseNotificationModel>();
                foreach (var item in userIdz)
                {
                    FirebaseNotificationModel model = new FirebaseNotificationModel();
                    model.UserFcmTokenLst = empRepo.GetUserFcmToken(item);
                    var user = empRepo.GetUserByCode(item);
                    string body, title;
                    // diff stays empty when no after-track ids were given, so every user then gets
                    // the regular template, and the after-track model is not read.
                    var sendAfterTrack = diff.Count > 0 && diff.Contains(item);
                    // "ar" in any letter case selects the Arabic title and body; any other
                    // language uses the default fields.
                    if (user.MobileLang.ToLower() == "ar")
                    {
                        body = sendAfterTrack ? firebaseNotificationModel.MobileNotificationTemplateAfterTrackModel.Arabic_Body : firebaseNotificationModel.MobileNotificationTemplateModel.Arabic_Body;
                        title = sendAfterTrack ? firebaseNotificationModel.MobileNotificationTemplateAfterTrackModel.Arabic_Title : firebaseNotificationModel.MobileNotificationTemplateModel.Arabic_Title;
                    }
                    else
                    {
                        body = sendAfterTrack ? firebaseNotificationModel.MobileNotificationTemplateAfterTrackModel.Body : firebaseNotificationModel.MobileNotificationTemplateModel.Body;
                        title = sendAfterTrack ? firebaseNotificationModel.MobileNotificationTemplateAfterTrackModel.Title : firebaseNotificationModel.MobileNotificationTemplateModel.Title; ;
                    }
                    // Every message is built with Status 1 and the title and body chosen above for
                    // that user.
                    model.Status = 1;
                    model.Message = body;
                    model.Title = title;
                    listFirebaseNotification.Add(model);
                }
                // The request data is serialized once and the same JSON is attached to every
                // message.
                var strMoreDataJson = JsonConvert.SerializeObject(firebaseNotificationModel.FirebaseRequestDataModel);
                listFirebaseNotification.ForEach(p => p.MoreDataJson = strMoreDataJson);
                FirebaseNotification.SendNotification(listFirebaseNotification);
                
            }
        }
        #endregion

        #region Thread Parameters
        /// <summary>
        /// Takes every value the send methods would otherwise read from CurrentUser, CommonHelper
        /// or config, so the returned object can be passed to background work. It must be called
        /// while the request is still active. Each Convert call throws if its config value does not
        /// parse, and the WhatsApp flag uses the same decrypt-and-convert rule as
        /// HasWhatsAppService.
        /// </summary>
        public SendEmailDataThread GetSendEmailDataThread()
        {
            SendEmailDataThread data = new SendEmailDataThread();
            data.UserCode = CurrentUser.UserCode;
            data.CurrEmployeeCode = CurrentUser.EmployeeCode.GetValueOrDefault();
            data.ConnectionString = ConnectionString;
            data.LoggingConnectionString = LoggingConnectionString;
            data.AppConnectionString = AppConnectionString;
            data.BranchId = CurrentUser.SelectedBranchId;
            data.CurrentLanguage = CurrentLanguage;
            data.LocationCode = CurrentUser.LocationCode;
            data.IsGeneralPassword = CurrentUser.IsGeneralPassword;
            data.IsSendMail = CurrentUser.IsSendMail;
            data.ClientCode = CurrentUser.SelectedBranch.ClientCode;
            data.EmailFilesFolder = CommonHelper.SelectedBranch.EmailFilesFolder;
            // The alternate address and number are only used when IsGeneralPassword is true, but
            // they are always read here.
            data.AternateReceiveEmail = CommonHelper.GetConfigParameter("AlternateReceiveEmail").ConfigValue;
            data.ApplicationPath = CommonHelper.ApplicationPath;
            data.WhatsAppAlternateMobileNumber = CommonHelper.GetConfigParameter("WhatsAppAlternateMobileNumber").ConfigValue;
            data.VacationRequestAttachment = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFVacationRequestAttachment").ConfigValue);
            data.HasWhatsAppService = !string.IsNullOrEmpty(CurrentUser.Client.HasWhatsAppService) && Convert.ToBoolean(EncryptionManager.Decrypt(CurrentUser.Client.HasWhatsAppService));
            data.SendWhatsAppMessageSetting = Convert.ToInt32(CommonHelper.GetConfigParameter("SendWhatsAppMessageSetting").ConfigValue);
            data.CanWorkBy465 = Convert.ToBoolean(CommonHelper.GetConfigParameter("WorkByPort465").ConfigValue);
            return data;
        }

        /// <summary>
        /// Captures the request object, user, branch and the three connection strings for logging
        /// work done off the request thread.
        /// </summary>
        public LogDataThread GetLogDataThread()
        {
            LogDataThread data = new LogDataThread();
            data.HttpContext = HttpContext.Request;
            data.BranchId = CurrentUser.SelectedBranchId;
            data.UserCode = CurrentUser.UserCode;
            data.ConnectionString = ConnectionString;
            data.LoggingConnectionString = LoggingConnectionString;
            data.AppConnectionString = AppConnectionString;
            data.BranchId = CurrentUser.SelectedBranchId;
            return data;
        }
        #endregion

        #region Attachments
        /// <summary>
        /// Stores one attachment and returns whether the stored file can be found afterwards.
        /// WFWorkedAzure picks Azure file storage or the local workflow folder. In Azure mode, a
        /// missing source file is not an error: the result then only tells whether the file already
        /// exists in storage. Unless copyFile is true, the source file is deleted afterwards in
        /// both modes; File.Delete does not throw when only the file itself is missing.
        /// </summary>
        protected bool SaveRequestFile(string module, string middlePath, string folderCode, string attachementFilePath, string sourceFile, string destinationPath
            , bool copyFile = false,bool deleteUnnecessaryFile = true)
        {
            // Convert.ToBoolean throws if this config value is not true or false text.
            bool workedAzure = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFWorkedAzure").ConfigValue);
            bool saveReqFile = false;
            if (workedAzure)
            {
                var azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, module, middlePath);
                if (System.IO.File.Exists(sourceFile))
                {
                    // The whole file is read into memory and uploaded from a MemoryStream, so the
                    // local file is not held open during the upload.
                    byte[] fileData = System.IO.File.ReadAllBytes(sourceFile); // read file
                    using (MemoryStream fileStream = new MemoryStream(fileData))
                    {
                        azureStorageManagement.UploadFile(folderCode, attachementFilePath, fileStream);

                        // Success is judged by asking storage whether the file exists after the
                        // upload, not by the upload call itself.
                        var shareFileClient = azureStorageManagement.GetFileNotAsync(folderCode, attachementFilePath);
                        saveReqFile = shareFileClient.Exists();
                    }
                }
                else
                {
                    var shareFileClient = azureStorageManagement.GetFileNotAsync(folderCode, attachementFilePath);
                    saveReqFile = shareFileClient.Exists();
                }
            }
            else
            {
                // In local mode, deleteUnnecessaryFile and copyFile are handed to AttachmentHelper
                // unchanged. The result is true only if the file is then found at destinationPath
                // combined with attachementFilePath.
                AttachmentHelper.SaveRequestFile(destinationPath, sourceFile, attachementFilePath, deleteUnnecessaryFile, copyFile);
                saveReqFile = System.IO.File.Exists(Path.Combine(destinationPath, attachementFilePath));
            }

            if (!copyFile)
                System.IO.File.Delete(sourceFile);

            return saveReqFile;
        }

        /// <summary>
        /// Removes every stored file of one request folder. In Azure mode the storage folder is
        /// deleted. Locally, the mapped folder WorkFlowFolder/middlePath/folderCode is deleted with
        /// its contents, and a folder that does not exist is skipped.
        /// </summary>
        protected void DeleteRequestFile(string module,string middlePath, string folderCode)
        {
            bool workedAzure = Convert.ToBoolean(CommonHelper.GetConfigParameter("WFWorkedAzure").ConfigValue);
                        
            if (workedAzure)
            {
                var azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, module, middlePath);
                azureStorageManagement.DeleteFolderNotAsync(folderCode);
            }
            else
            {
                string destinationFolderPath = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.WorkFlowFolder + "/" + middlePath + "/"), folderCode);
                if (Directory.Exists(destinationFolderPath))
                {
                    Directory.Delete(destinationFolderPath,true);
                }
            }
        }

        /// <summary>
        /// Path.GetFileName keeps only the name, so "x/y/a.pdf" is looked for as "a.pdf" in the
        /// current user's temp archive folder.
        /// </summary>
        protected string GetWorkFlowSourceFileAttachment(string fileName)
        {
            return Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName), Path.GetFileName(fileName));
        }

        /// <summary>
        /// Builds the virtual folder of one signature step. With WorkFlowFolder "/Files", type 5,
        /// request 123 and step 2, the result is "/Files/005/0000123/02". The padding only sets a
        /// minimum width, so a longer number is kept whole. Being doubles, fractional codes are
        /// rounded by the format, so 12.6 prints as "0000013".
        /// </summary>
        protected string GetWorkFlowDestinationURL(double stepNumber, double requestCode, RequestType requestType)
        {
            return string.Format("{0}/{1:000}/{2:0000000}/{3:00}",
                CommonHelper.SelectedBranch.WorkFlowFolder, (int)requestType, requestCode, stepNumber);
        }
        /// <summary>
        /// The request-level folder: the same layout without the step part, for example
        /// "/Files/005/0000123".
        /// </summary>
        protected string GetWorkFlowDestinationURL(double requestCode, RequestType requestType)
        {
            return string.Format("{0}/{1:000}/{2:0000000}",
                CommonHelper.SelectedBranch.WorkFlowFolder, (int)requestType, requestCode);
        }
        /// <summary>
        /// Path.Combine with a single argument returns it unchanged, so the result is just the
        /// mapped physical path.
        /// </summary>
        protected string GetWorkFlowDestinationPath(double requestCode, RequestType requestType)
        {
            return Path.Combine(Server.MapPath(GetWorkFlowDestinationURL(requestCode, requestType)));
        }
        protected string GetWorkFlowDestinationPath(double stepNumber, double requestCode, RequestType requestType)
        {
            return Path.Combine(Server.MapPath(GetWorkFlowDestinationURL(stepNumber, requestCode, requestType)));
        }
        /// <summary>
        /// Returns the physical request folder and sets sourceFile to the uploaded file's place in
        /// the user's temp archive folder. Only the file name part of fileName is used.
        /// </summary>
        protected string GetWorkFlowPathAttachment(string fileName,double requestCode, RequestType requestType, out string sourceFile)
        {
            string path = GetWorkFlowDestinationPath(requestCode, requestType);
            sourceFile = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName), Path.GetFileName(fileName));
            return path;
        }

        protected string GetWorkFlowPathAttachment(string fileName, double stepNumber, double requestCode, RequestType requestType, out string sourceFile)
        {
            string path = GetWorkFlowDestinationPath(stepNumber, requestCode, requestType);
            sourceFile = Path.Combine(Server.MapPath(CommonHelper.SelectedBranch.TempArchiveFolder + CurrentUserFolderName), Path.GetFileName(fileName));
            return path;
        }
        
        /// <summary>
        /// Copies each listed file from the temp folder into the request folder, then deletes every
        /// file in that folder whose name is not in the list, so the folder ends up holding exactly
        /// the listed files. Names are matched exactly, with case. A null or empty list saves
        /// nothing and deletes nothing, so earlier files stay.
        /// </summary>
        protected void SaveWorkflowAttachments(MasterRequestsModel model, RequestType requestType)
        {
            if (model.WF_MasterRequestsFiles?.Any() == true)
            {
                foreach (var item in model.WF_MasterRequestsFiles)
                {
                    var destinationUrl = GetWorkFlowPathAttachment(item.FileName, model.MasterRequestCode.GetValueOrDefault(), requestType, out string sourceFile);
                    // Passes false for both flags, so the source is handled as AttachmentHelper
                    // does when copyFile is false.
                    AttachmentHelper.SaveRequestFile(destinationUrl, sourceFile, Path.GetFileName(item.FileName), false, false);
                }

                //Delete unpaired files
                var sourcePath = Server.MapPath(GetWorkFlowDestinationURL(model.MasterRequestCode.GetValueOrDefault(), requestType));
                var sourceFolder = new DirectoryInfo(sourcePath);

                // GetFiles lists only the top level of the request folder. Step subfolders created
                // by the signature methods are not touched.
                FileInfo[] files = sourceFolder.GetFiles();
                foreach (FileInfo file in files)
                {
                    bool exists = model.WF_MasterRequestsFiles.Where(p => p.FileName == file.Name).Any();
                    if (!exists)
                        file.Delete();
                }
            }
        }

        /// <summary>
        /// Same save-then-prune rule as the request attachments, applied to one step's folder, such
        /// as "/Files/005/0000123/02".
        /// </summary>
        protected void SaveWorkflowSignatureAttachments(List<RequestSignaturesFileModel> signaturesFiles, int stepNumber, int requestCode, RequestType requestType)
        {

            if (signaturesFiles?.Any() == true)
            {
                foreach (var item in signaturesFiles)
                {
                    var destinationUrl = GetWorkFlowPathAttachment(item.FileName, stepNumber, requestCode, requestType, out string sourceFile);
                    AttachmentHelper.SaveRequestFile(destinationUrl, sourceFile, Path.GetFileName(item.FileName), false, false);
                }

                //Delete unpaired files
                var sourcePath = Server.MapPath(GetWorkFlowDestinationURL(stepNumber, requestCode, requestType));
                var sourceFolder = new DirectoryInfo(sourcePath);

                FileInfo[] files = sourceFolder.GetFiles();
                foreach (FileInfo file in files)
                {
                    bool exists = signaturesFiles.Where(p => p.FileName == file.Name).Any();
                    if (!exists)
                        file.Delete();
                }
            }
        }

        /// <summary>
        /// Same as the signature-files method, with the step and request taken from the model.
        /// </summary>
        protected void SaveWorkflowAttachments(MasterRequestsSignatureModel model, RequestType requestType)
        {

            if (model.WF_MasterRequestsSignatureFiles?.Any() == true)
            {
                foreach (var item in model.WF_MasterRequestsSignatureFiles)
                {
                    var destinationUrl = GetWorkFlowPathAttachment(item.FileName,model.StepNumber, model.MasterRequestCode,requestType, out string sourceFile);
                    AttachmentHelper.SaveRequestFile(destinationUrl, sourceFile, Path.GetFileName(item.FileName), false, false);
                }

                //Delete unpaired files
                var sourcePath = Server.MapPath(GetWorkFlowDestinationURL(model.StepNumber , model.MasterRequestCode,requestType));
                var sourceFolder = new DirectoryInfo(sourcePath);

                FileInfo[] files = sourceFolder.GetFiles();
                foreach (FileInfo file in files)
                {
                    bool exists = model.WF_MasterRequestsSignatureFiles.Where(p => p.FileName == file.Name).Any();
                    if (!exists)
                        file.Delete();
                }
            }
        }

        /// <summary>
        /// Same as SaveWorkflowAttachments, but passes copyFile through to AttachmentHelper.
        /// Pruning compares the stored names with the list as given.
        /// </summary>
        protected void SaveRequestsAttachments(List<RequestsFileModel> requestsFile , double requestCode, RequestType requestType, bool copyFile = false)
        {

            if (requestsFile?.Any() == true)
            {
                foreach (var item in requestsFile)
                {
                    var destinationUrl = GetWorkFlowPathAttachment(item.FileName,requestCode, requestType, out string sourceFile);
                    AttachmentHelper.SaveRequestFile(destinationUrl, sourceFile, Path.GetFileName(item.FileName), false,copyFile);
                }

                //Delete unpaired files
                var sourcePath = Server.MapPath(GetWorkFlowDestinationURL(requestCode, requestType));
                var sourceFolder = new DirectoryInfo(sourcePath);

                FileInfo[] files = sourceFolder.GetFiles();
                foreach (FileInfo file in files)
                {
                    bool exists = requestsFile.Where(p => p.FileName == file.Name).Any();
                    if (!exists)
                        file.Delete();
                }
            }
        }
        #endregion
        /// <summary>
        /// Builds an HTML link to the request type's signing action for the next signer. The branch
        /// is the current user's selected branch, unless the next user is a general user with a
        /// client user code; then that client user's DefaultBranchId from clientUserLst is used
        /// when found. The URL is absolute, using the request's scheme. The branch id is encrypted,
        /// requestId is written as it is, and the link text comes from the RedirectLinkText config
        /// value.
        /// </summary>
        public string GetSignatureLink(int requestTypeId, double requestId, int nextUserId, 
            List<SecurityUserModel> clientUserLst)
        {
            var branchId = CurrentUser.SelectedBranchId.ToString();
            // A nextUserId of 0 skips the user lookup and keeps the selected branch.
            if (nextUserId != 0)
            {
                var userRepo = new SecurityUserRepository(ConnectionString, Languages.Arabic);
                var user = userRepo.GetById(nextUserId);
                if (user.ClientUserCode != null && user.IsGeneral)
                {
                    var defBranchId = clientUserLst.FirstOrDefault(x => x.ClientUserCode == user.ClientUserCode)?.DefaultBranchId;
                    if (defBranchId != null)
                        branchId = defBranchId.ToString();
                }
            }

            var requestTypeRepo = new RequestTypeRepository(ConnectionString, Languages.Arabic);
            var requestType = requestTypeRepo.GetById(requestTypeId);
            var redirectLink = CommonHelper.GetConfigParameter("RedirectLinkText").ConfigValue;

            // Action, controller and area come from the request type record, so each request type
            // links to its own signing screen.
            var signatureLink = string.Format("<a href='{0}?requestId={1}&branchId={2}'>{3}</a>", Url.Action(requestType.NotifSignCountAction.ToString(), requestType.NotifSignCountController.ToString(),
                                                    new { area = requestType.NotifSignCountArea }, Request.Url.Scheme), requestId, EncryptionManager.EncryptUrl(branchId), redirectLink);

            return signatureLink;
        }

        /// <summary>
        /// Same link, always carrying the current user's selected branch.
        /// </summary>
        public string GetSignatureLink(int requestTypeId, double requestId)
        {
            var requestTypeRepo = new RequestTypeRepository(ConnectionString, Languages.Arabic);
            var requestType = requestTypeRepo.GetById(requestTypeId);
            var redirectLink = CommonHelper.GetConfigParameter("RedirectLinkText").ConfigValue;

            var signatureLink = string.Format("<a href='{0}?requestId={1}&branchId={2}'>{3}</a>", Url.Action(requestType.NotifSignCountAction.ToString(), requestType.NotifSignCountController.ToString(),
                                                    new { area = requestType.NotifSignCountArea }, Request.Url.Scheme), requestId, EncryptionManager.EncryptUrl(CurrentUser.SelectedBranchId.ToString()), redirectLink);

            return signatureLink;
        }

        /// <summary>
        /// Runs only when the signature being saved has the highest step number among the request's
        /// signatures. Then each user type listed on the track must resolve to an employee for the
        /// request's employee; if one does not and the track does not allow skipping, status
        /// becomes false and message is set. status and message are never set back to success, so
        /// the caller's starting values stand when every type resolves. The request needs at least
        /// one signature, including the one being saved.
        /// </summary>
        public void CheckSendEmailAfterTrackToUserType(WebApiResponse<ApiMasterRequestsModel> masterRequest, ApiMasterRequestsSignatureModel requestSignatureModel, ref bool status, ref string message,EmployeeRepository empRepository, TrackRepository trackRepo)
        {
            ApiMasterRequestsModel masterRequestModel = masterRequest.Response;
            int maxStepNumber = masterRequestModel.WfMasterRequestsSignatures.Max(x => x.StepNumber);
            var sigModel = masterRequestModel.WfMasterRequestsSignatures.FirstOrDefault(x => x.MasterRequestSignatureCode == requestSignatureModel.MasterRequestSignatureCode);
            if (maxStepNumber == sigModel.StepNumber)
            {
                var track = trackRepo.GetById(masterRequestModel.TrackCode);
                if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                {
                    // The list is comma-separated integers, for example "2,5" gives [2, 5].
                    // int.Parse accepts spaces around a number, but an empty entry such as in
                    // "2,,5" throws.
                    List<int> userTypes = track.SendEmailAfterTrackToUserTypes.Split(',')
                        .Select(int.Parse).ToList();
                    foreach (var item in userTypes)
                    {
                        var empToSend = empRepository.GetEmployeeByUserType(masterRequestModel.EmployeeCode.GetValueOrDefault(), item);
                        // The loop goes on after a failure, so later missing types set the same
                        // message again.
                        if (empToSend == null && !track.SkippSendEmailAfterTrack)
                        {
                            status = false;
                            message = global::Models.WorkFlow.Resources.WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// The client-request form of the check. It reads the track from ToTrackCode instead of
        /// TrackCode; otherwise it follows the same steps.
        /// </summary>
        public void CheckSendEmailAfterTrackToUserType(WebApiResponse<ApiClientMasterRequestsModel> masterRequest, ApiClientMasterRequestsSignatureModel requestSignatureModel, ref bool status, ref string message, EmployeeRepository empRepository, TrackRepository trackRepo)
        {
            ApiClientMasterRequestsModel masterRequestModel = masterRequest.Response;
            int maxStepNumber = masterRequestModel.WfMasterRequestsSignatures.Max(x => x.StepNumber);
            var sigModel = masterRequestModel.WfMasterRequestsSignatures.FirstOrDefault(x => x.MasterRequestSignatureCode == requestSignatureModel.MasterRequestSignatureCode);
            if (maxStepNumber == sigModel.StepNumber)
            {
                var track = trackRepo.GetById(masterRequestModel.ToTrackCode);
                if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                {
                    List<int> userTypes = track.SendEmailAfterTrackToUserTypes.Split(',')
                        .Select(int.Parse).ToList();
                    foreach (var item in userTypes)
                    {
                        var empToSend = empRepository.GetEmployeeByUserType(masterRequestModel.EmployeeCode.GetValueOrDefault(), item);
                        if (empToSend == null && !track.SkippSendEmailAfterTrack)
                        {
                            status = false;
                            message = global::Models.WorkFlow.Resources.WFCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Adds one unread in-app notification for one user, using only the snapshot's connection,
        /// language and user code, so it can run off the request thread. A userId of zero or less
        /// returns false without touching the database. Any exception also returns false, and
        /// success means the repository's OperationResult is positive.
        /// </summary>
        public bool SendWorkFlowNotificationToUser(DateTime clientDateTime, int requestCode, EmailTemplateModel emailTemplate,int userId, SendEmailDataThread dataThread)
        {
            try
            {
                if (userId > 0)
                {
                    // Subject and body come from the mail template, and the template type becomes
                    // the notification type. NotificationUrl is set to an empty string.
                    NotificationModel notificationDto = new NotificationModel
                    {
                        NotificationTypeCode = emailTemplate.EmailTemplateTypeCode,
                        EntityCode = requestCode,
                        Subject = emailTemplate.Subject,
                        Body = emailTemplate.Body,
                        CreatedBy = dataThread.UserCode,
                        CreationDate = clientDateTime,
                        NotificationUrl = ""
                    };

                    notificationDto.NotificationUsers.Add(new NotificationUserModel
                    {
                        UserCode = userId,
                        IsReaded = false
                    });

                    var notificationRepo = new NotificationRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);
                    notificationRepo.Add(notificationDto);
                    return notificationRepo.OperationResult > 0;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Builds one notification per listed user id, each with a single unread user, and adds
        /// them together. A repeated id gets a notification for each time it appears. Any exception
        /// returns false.
        /// </summary>
        public bool SendWorkFlowNotificationToUser(DateTime clientDateTime, int requestCode, EmailTemplateModel emailTemplate, List<int> listUserId, SendEmailDataThread dataThread)
        {

            try
            {
                List<NotificationModel> notificationDtoLst = new List<NotificationModel>();
                // One repository serves the whole batch, so OperationResult below reflects the
                // single AddRange call.
                var notificationRepo = new NotificationRepository(dataThread.ConnectionString, dataThread.CurrentLanguage);

                foreach (int item in listUserId)
                {
                    NotificationModel notificationDto = new NotificationModel
                    {
                        NotificationTypeCode = emailTemplate.EmailTemplateTypeCode,
                        EntityCode = requestCode,
                        Subject = emailTemplate.Subject,
                        Body = emailTemplate.Body,
                        CreatedBy = dataThread.UserCode,
                        CreationDate = clientDateTime,
                        NotificationUrl = ""
                    };

                    notificationDto.NotificationUsers.Add(new NotificationUserModel
                    {
                        UserCode = item,
                        IsReaded = false
                    });

                    notificationDtoLst.Add(notificationDto);
                }
                // All notifications are added in one call after the loop.
                if (notificationDtoLst.Any())
                    notificationRepo.AddRange(notificationDtoLst);
                // The result comes from the repository's OperationResult after the batch add; an
                // empty id list skips the add.
                return notificationRepo.OperationResult > 0;
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
