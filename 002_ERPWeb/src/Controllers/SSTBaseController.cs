/*
 * Base for MVC controllers, giving them session-held user and connection data, app-wide settings,
 * license refresh, time-zone handling, mail sending with status tracking, Kendo grid paging
 * conversion, JSON failure replies and audit logging. GetAppSettings stores one settings object in
 * application state. AppSettings, GetClientDateTime and LogAsync read it from there, so
 * GetAppSettings must have run before them. The mail methods write a progress code into the HTTP
 * cache under cacheKey plus the session id, so another request can poll it. Most members read
 * CurrentUser and therefore need a signed-in session.
 */
using BLL.Base;
using BLL.Common;
using BLL.Logging;
using BLL.WorkFlow;
using ERPWeb.App_Start;
using ERPWeb.Helper;
using Microsoft.AspNet.SignalR;
using Models.Base;
using Models.Common;
using Models.Dashboard;
using Models.Logging;
using Models.SSTWebClients;
using Models.WorkFlow;
using NodaTime.TimeZones;
using SSTWebClients;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using SSTArchitectureBase.Paging;
using System.ComponentModel;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;

namespace ERPWeb.Controllers
{
    [ValidateHeaderAntiForgeryToken]
    public partial class BaseController : Controller
    {
        /// <summary>
        /// Null when there is no session or no LoggedUser entry in it. Members that dereference it,
        /// such as CurrentUserFolderName and the mail methods when not online, then throw.
        /// </summary>
        protected LoggedUser CurrentUser { get { return Session?["LoggedUser"] as LoggedUser; } }
        protected string UnAuthorized
        {
            get { return "Security/UnAuthorized"; }
        }
        protected string ApiResponseFailure
        {
            get { return "ApiResponseFailure"; }
        }
        protected string UnAuthorizedForeigner
        {
            get { return "Security/UnAuthorizedForeigner"; }
        }
        /// <summary>
        /// Lowercases the request path, drops the first segment containing "_read" and trims a
        /// trailing slash. Example: /Employee/Grid_Read/ gives segments "/", "employee/",
        /// "grid_read/". Removing the third and joining gives "/employee/", and trimming gives
        /// "/employee", the same as for /Employee.
        /// </summary>
        protected string RequestAbsolutePath
        {
            get
            {
                List<string> segments = HttpContext.Request.Url.Segments.Select(p => p.ToLower()).ToList();
                // If no segment contains "_read", FirstOrDefault yields null and Remove removes
                // nothing.
                segments.Remove(segments.FirstOrDefault(p => p.Contains("_read")));
                string requestPath = string.Join("", segments);
                // Segments always start with "/", so the path is never empty at this point. The
                // root URL trims to an empty string.
                if (requestPath.LastIndexOf('/') == requestPath.Length - 1) requestPath = requestPath.Remove(requestPath.LastIndexOf('/'));
                return requestPath;
            }
        }

        public ActionResult UnAuthorizedAccess()
        {
            return View(UnAuthorized);
        }

        /// <summary>
        /// Convert.ToString turns a missing session entry into an empty string rather than null.
        /// </summary>
        protected string ConnectionString
        {
            get { return Convert.ToString(HttpContext.Session["BranchAppConnection"]); }
        }

        protected string PayrollAppConnection
        {
            get { return Convert.ToString(HttpContext.Session["PayrollAppConnection"]); }
        }

        protected string AppConnectionString
        {
            get { return Convert.ToString(HttpContext.Application["AppConnection"]); }
        }

        protected string ClientCode
        {
            get { return Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["ClientCode"]); }
        }


        /// <summary>
        /// Falls back to "ar" when the LoginLang setting is absent.
        /// </summary>
        protected string LoginLang
        {
            get { return System.Configuration.ConfigurationManager.AppSettings["LoginLang"] == null ? "ar" : Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["LoginLang"]); }
        }
        protected string LoggingConnectionString
        {
            get { return Convert.ToString(HttpContext.Session["BranchLogConnection"]); }
        }

        /// <summary>
        /// Shared by every session in the application. It is null until GetAppSettings has stored
        /// it.
        /// </summary>
        protected AppSettings AppSettings
        {
            get { return HttpContext.Application["AppSettings"] as AppSettings; }
        }

        /// <summary>
        /// Only a culture named exactly "ar" counts as Arabic, so a regional name such as "ar-EG"
        /// gives English here and in IsArabic.
        /// </summary>
        protected Languages CurrentLanguage
        {
            get { return System.Threading.Thread.CurrentThread.CurrentCulture.Name == "ar" ? Languages.Arabic : Languages.English; }
        }

        protected bool IsArabic
        {
            get { return System.Threading.Thread.CurrentThread.CurrentCulture.Name == "ar"; }
        }

        /// <summary>
        /// Converts to the zone held in AppSettings. Throws if AppSettings has not been stored yet
        /// or if its zone is null.
        /// </summary>
        protected DateTime GetClientDateTime(DateTime dateTime)
        {
            TimeZoneInfo timeZoneInfo=AppSettings.TimeZoneInfo;
            return TimeZoneInfo.ConvertTime(dateTime, timeZoneInfo);
        }

        /// <summary>
        /// Reads module licenses, the ACMode parameter and the main location from the branch
        /// database and resolves the branch time zone. It then publishes the result to application
        /// state, replacing whatever settings an earlier branch stored.
        /// </summary>
        protected void GetAppSettings(BranchModel branch)
        {
            AppSettings model = new AppSettings();

            try
            {

                AppModuleRepository applicationModuleRepository = new AppModuleRepository(branch.BranchAppConnection, Languages.English);
                List<AppModuleModel> appModules = applicationModuleRepository.GetAppModules();

                foreach (var module in appModules)
                {
                    bool isLicensed = module.IsLicensed;

                    // Each module's numeric code is cast to SystemModules and paired with its
                    // licensed flag.
                    model.ModulesLicenses.Add((SystemModules)module.AppModuleCode, isLicensed);
                }
                ConfigParameterRepository configParameterRepository = new ConfigParameterRepository(branch.BranchAppConnection, Languages.English);
                // Throws if the ACMode value is not an integer, and in that case nothing is stored
                // in application state.
                model.ACMode = Convert.ToInt32(configParameterRepository.GetById("ACMode").ConfigValue);
                LocationRepository locationRepository = new LocationRepository(branch.BranchAppConnection, Languages.English);
                model.MainLocationCode = locationRepository.GetMainLocation();
                model.TimeZoneInfo = GetTimeZoneInfo(branch);
                model.AuditingDataEnabled = true;
                HttpContext.Application["AppSettings"] = model;
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Compares this client's license data with the license source in the basic database and
        /// copies any changes into the local records. In client-wide mode it copies the client
        /// counts and module licenses. In per-branch mode it copies the given branch's counts and
        /// module licenses.
        /// </summary>
        public void UpdateClientLicenses(string branchAppConnection, int branchId)
        {
            ErpClientRepository erpClientRepository = new ErpClientRepository(AppConnectionString);
            ClientModel ourClient = erpClientRepository.GetClientByCode(ClientCode, false);
            // Returns without changes when the configured client code is not found.
            if (ourClient.ClientCode == null) return;

            string basicConnection = CommonHelper.BasicDbConnection;
            CustomerLicenseRepository customerLicenseRepository = new CustomerLicenseRepository(basicConnection, Languages.Arabic);
            ClientModel updatedClient = customerLicenseRepository.GetCustomerLicenses(ourClient.ClientCode.GetValueOrDefault());
            if (updatedClient == null) return;
            // Skips the update when the licensing mode is unchanged and the last check was today
            // or later. A change of mode, or a missing or older check date, lets the update run.
            if ((ourClient.LicenseByClient == updatedClient.LicenseByClient) && ourClient.LicenseLastCheckDate != null && ourClient.LicenseLastCheckDate.GetValueOrDefault().Date >= DateTime.Now.Date) return;
            AppModuleRepository appModuleRepository = new AppModuleRepository(branchAppConnection, Languages.English);

            ourClient.LicenseByClient = updatedClient.LicenseByClient;
            if (updatedClient.LicenseByClient)
            {
                ourClient.EmployeesCountLicense = updatedClient.EmployeesCountLicense;
                ourClient.UsersCountLicense = updatedClient.UsersCountLicense;
                ourClient.ConcurrentUsersCountLicense = updatedClient.ConcurrentUsersCountLicense;
                // The check date is stamped only on the client-wide path. On the per-branch path
                // the stored date stays as it was.
                ourClient.LicenseLastCheckDate = DateTime.Now.Date;
                // Module licenses are written both to the central client record and to the branch
                // application database.
                erpClientRepository.UpdateAppModulesLicenses(updatedClient.ClientModuleLicenses,ClientCode);
                appModuleRepository.UpdateAppModulesLicenses(updatedClient.ClientModuleLicenses);
            }
            else
            {
                BranchModel branchClient = erpClientRepository.GetBranchByCode(branchId);
                BranchModel updatedBranch = customerLicenseRepository.GetBranchLicenses(branchClient.BranchCode.GetValueOrDefault());
                if (updatedBranch == null) return;
                branchClient.EmployeesCountLicense = updatedBranch.EmployeesCountLicense;
                branchClient.UsersCountLicense = updatedBranch.UsersCountLicense;
                branchClient.ConcurrentUsersCountLicense = updatedBranch.ConcurrentUsersCountLicense;
                erpClientRepository.EditBranch(branchClient);
                erpClientRepository.UpdateBranchAppModulesLicenses(updatedBranch.BranchModuleLicenses,branchClient.BranchId.GetValueOrDefault());
                appModuleRepository.UpdateAppModuleBranchLLicenses(updatedBranch.BranchModuleLicenses);
            }
            // Saved on both paths, so a change of licensing mode is kept even when the branch path
            // ran.
            erpClientRepository.Edit(ourClient);
        }

        /// <summary>
        /// Accepts a module only if it is licensed and its decrypted license number splits on '-'
        /// into exactly four parts. Part 0 must equal the module code, part 1 is read as DateTime
        /// ticks and must lie in the future, and part 2 must equal the client code. Part 3 is not
        /// checked.
        /// </summary>
        private static bool ValidateLicenseNumber(AppModuleClientModel appModule)
        {
            bool result = false;

            if (!appModule.IsLicensed) return false;

            if (string.IsNullOrWhiteSpace(appModule.LicenseNumber)) return false;

            string decryptedKey = EncryptionManager.Decrypt(appModule.LicenseNumber);

            string[] keyComponents = decryptedKey.Split('-');

            if (keyComponents.Length != 4) return false;
            // Throws if part 1 is not a number or lies outside the tick range. The exception is
            // not caught here.
            DateTime expireDate = new DateTime(Convert.ToInt64(keyComponents[1]));

            if (keyComponents[0] == appModule.AppModuleCode.ToString()
                && expireDate > DateTime.Now
                && appModule.ClientCode.ToString() == keyComponents[2])
                result = true;

            return result;
        }


        /// <summary>
        /// Maps the branch's country code to a Windows zone id through NodaTime's Windows mapping,
        /// then looks that id up among the system zones. The lookup is also tried with spaces
        /// replaced by underscores. Without a country code, the server's local zone is used.
        /// </summary>
        private TimeZoneInfo GetTimeZoneInfo(BranchModel branch)
        {
            TimeZoneInfo timeZoneInfo = null;
            try
            {
                string zoneId = string.Empty;
                string countryCode = branch.GetAppSettingByKey(ClientKeySetting.CountryCode);
                if (!string.IsNullOrEmpty(countryCode))
                {
                    // First throws when no mapping entry has this territory, and the catch below
                    // then returns null.
                    zoneId = NodaTime.TimeZones.TzdbDateTimeZoneSource.Default.WindowsMapping.MapZones.First(x => x.Territory == countryCode).WindowsId;
                }

                // When the id matches no system zone, the result is null. The
                // SupportsDaylightSavingTime check below then throws, which also ends in a null
                // return.
                timeZoneInfo = !string.IsNullOrEmpty(zoneId) ? TimeZoneInfo.GetSystemTimeZones().FirstOrDefault(z => z.Id.ToLower() == zoneId.ToLower())  ?? TimeZoneInfo.GetSystemTimeZones().FirstOrDefault(z => z.Id.ToLower() == zoneId.ToLower().Replace(' ', '_')) : TimeZoneInfo.Local;
                System.TimeZone localZone = System.TimeZone.CurrentTimeZone;
                // The daylight-saving data come from the server's own local zone, not from the
                // branch zone.
                DaylightTime dstChanges = localZone.GetDaylightChanges(DateTime.Today.Year);
                DateTime dstStart = dstChanges.Start;
                DateTime dstEnd = dstChanges.End;
                TimeSpan dstDelta = dstChanges.Delta;
                bool IsDST = localZone.IsDaylightSavingTime(DateTime.Now);
                // For Egypt during the server's daylight-saving period, the zone is replaced by a
                // fixed-offset custom zone. Example: a one-hour delta gives an offset of 2 + 1 =
                // 03:00:00 and the display name "(UTC+03:00:00) Cairo".
                if (timeZoneInfo.SupportsDaylightSavingTime&&countryCode=="EG" && IsDST)
                {
                    TimeSpan offset = new TimeSpan(2 + dstDelta.Hours, 0, 0);
                    string fullName = $"(UTC+{offset}) Cairo";
                    timeZoneInfo = TimeZoneInfo.CreateCustomTimeZone(zoneId, offset, fullName, timeZoneInfo.StandardName);
                }
            }
            catch (Exception){}
            return timeZoneInfo;
        }
        /// <summary>
        /// Collects messages only for model state keys without a dot, so errors on nested
        /// properties such as Address.City are left out.
        /// </summary>
        protected List<string> GetModelErrors()
        {
            List<string> errors = new List<string>();

            foreach (KeyValuePair<string, ModelState> keyValuePair in ModelState)
            {
                if (!keyValuePair.Key.Contains("."))
                {
                    errors.AddRange(keyValuePair.Value.Errors.Select(error => error.ErrorMessage));
                }
            }
            return errors;
        }
        protected string GetModelError()
        {
            var modelErrors = GetModelErrors();
            // Returns an empty string when there are no top-level errors.
            return modelErrors.Count > 0 ? modelErrors[0] : string.Empty;
        }

        /// <summary>
        /// Sends mail unless the recipient list is null or empty or the current user has mail
        /// sending switched off. Progress is kept in the HTTP cache under cacheKey_sessionId: "-99"
        /// while pending, "1" or "0" after the send, and "-98" when nothing was sent. Send errors
        /// and the no-recipient case are saved to the email notification log. With isThread the
        /// send runs on a background thread and the method returns true at once; otherwise it
        /// returns the send result.
        /// </summary>
        protected bool SendMailWithEmbeddedImagesAsync(string connectionString,List<MailAddress> to, List<MailAddress> cc, List<Attachment> attachments, string subject, string mailBody, string imagePhysicalPath,string cacheKey, long transactionCode, int appModuleCode,List<MailAddress> bcc=null,bool isOnline=false,bool isThread=true)
        {
            string errorMessage;
            var sessionId = HttpContext.Session.SessionID;
            int actionBy = 0;
            bool doSendMail = true;
            bool isGeneralPassword = false;
            EmailSettings emailSettings = CommonHelper.GetEmailSettings(connectionString, isOnline);
            // Online callers have no signed-in user, so the log gets user code 0, sending stays on
            // and the general-password redirect stays off.
            if (!isOnline)
            {
                actionBy = CurrentUser.UserCode;
                doSendMail = CurrentUser.IsSendMail;
                isGeneralPassword = CurrentUser.IsGeneralPassword;
            }
            bool sendSuccess = true;
            CommonRepository commonRepo = new CommonRepository(connectionString, Languages.English);

            if (to != null && to.Any() && doSendMail)
            {
                if (isGeneralPassword)
                {
                    // For users signed in with the general password, every to and cc recipient is
                    // replaced by the configured alternate address.
                    OverrideCCTOMailAdress(ref to, ref cc);
                }
                // Marked pending before the send, so a poll made during the send sees the pending
                // code rather than the result of an earlier send with the same key.
                HttpContext.Cache[cacheKey + "_" + sessionId] = "-99";
                // Throws if the WorkByPort465 value is text other than a boolean.
                bool canWorkBy465 = Convert.ToBoolean(CommonHelper.GetConfigParameter("WorkByPort465").ConfigValue);
                if (isThread)
                {
                    System.Threading.Thread sendMailWithEmbeddedImagesThread = new System.Threading.Thread(p =>
                    {
                        // errorMessage is captured by the lambda. A log entry is written whenever
                        // the sender reports a message, even if the send succeeded.
                        var emailSent = emailSettings.SendMailWithEmbeddedImages(to,bcc, cc, attachments, subject, mailBody, imagePhysicalPath, canWorkBy465, out errorMessage);
                        HttpContext.Cache[cacheKey + "_" + sessionId] = emailSent ? "1" : "0";

                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            EmailNotificationLogDto emailNotificationLog = EmailNotificationLog(transactionCode, actionBy, appModuleCode, to, cc, errorMessage, emailSent);
                            commonRepo.SaveEmailNotificationLog(emailNotificationLog);
                        }
                    });
                    // As a background thread it does not keep the process alive, so a send still
                    // running at shutdown is ended with it.
                    sendMailWithEmbeddedImagesThread.IsBackground = true;
                    sendMailWithEmbeddedImagesThread.Start();
                }
                else
                {
                    sendSuccess = emailSettings.SendMailWithEmbeddedImages(to,bcc, cc, attachments, subject, mailBody, imagePhysicalPath,canWorkBy465, out errorMessage);
                    HttpContext.Cache[cacheKey + "_" + sessionId] = sendSuccess ? "1" : "0";
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        EmailNotificationLogDto emailNotificationLog = EmailNotificationLog(transactionCode, actionBy, appModuleCode, to, cc, errorMessage, sendSuccess);
                        commonRepo.SaveEmailNotificationLog(emailNotificationLog);
                    }
                }
            }
            else
            {
                sendSuccess = false;
                HttpContext.Cache[cacheKey + "_" + sessionId] = "-98";
                // The log records empty recipient lists with a fixed error text.
                EmailNotificationLogDto emailNotificationLog = EmailNotificationLog(transactionCode, actionBy, appModuleCode, new List<MailAddress>(), new List<MailAddress>(), "Users To Send Not Valid Or Empty", false);
                commonRepo.SaveEmailNotificationLog(emailNotificationLog);
            }
            return sendSuccess;
        }
        
		/// <summary>
		/// Follows the same flow as SendMailWithEmbeddedImagesAsync, except that the
		/// general-password redirect is never applied, so mail always goes to the listed
		/// recipients.
		/// </summary>
		protected bool SendMailRandomPasswordAsync(string connectionString,List<MailAddress> to, List<MailAddress> cc, List<Attachment> attachments, string subject, string mailBody, string imagePhysicalPath,string cacheKey, long transactionCode, int appModuleCode,List<MailAddress> bcc=null,bool isOnline=false,bool isThread=true)
        {
            string errorMessage;
            var sessionId = HttpContext.Session.SessionID;
            int actionBy = 0;
            bool doSendMail = true;
            EmailSettings emailSettings = CommonHelper.GetEmailSettings(connectionString, isOnline);
            if (!isOnline)
            {
                actionBy = CurrentUser.UserCode;
                doSendMail = CurrentUser.IsSendMail;
            }
            bool sendSuccess = true;
            CommonRepository commonRepo = new CommonRepository(connectionString, Languages.English);

            if (to != null && to.Any() && doSendMail)
            {

                HttpContext.Cache[cacheKey + "_" + sessionId] = "-99";
                bool canWorkBy465 = Convert.ToBoolean(CommonHelper.GetConfigParameter("WorkByPort465").ConfigValue);
                if (isThread)
                {
                    System.Threading.Thread sendMailWithEmbeddedImagesThread = new System.Threading.Thread(p =>
                    {
                        var emailSent = emailSettings.SendMailWithEmbeddedImages(to,bcc, cc, attachments, subject, mailBody, imagePhysicalPath,canWorkBy465, out errorMessage);
                        HttpContext.Cache[cacheKey + "_" + sessionId] = emailSent ? "1" : "0";

                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            EmailNotificationLogDto emailNotificationLog = EmailNotificationLog(transactionCode, actionBy, appModuleCode, to, cc, errorMessage, emailSent);
                            commonRepo.SaveEmailNotificationLog(emailNotificationLog);
                        }
                    });
                    sendMailWithEmbeddedImagesThread.IsBackground = true;
                    sendMailWithEmbeddedImagesThread.Start();
                }
                else
                {
                    sendSuccess = emailSettings.SendMailWithEmbeddedImages(to,bcc, cc, attachments, subject, mailBody, imagePhysicalPath,canWorkBy465, out errorMessage);
                    HttpContext.Cache[cacheKey + "_" + sessionId] = sendSuccess ? "1" : "0";
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        EmailNotificationLogDto emailNotificationLog = EmailNotificationLog(transactionCode, actionBy, appModuleCode, to, cc, errorMessage, sendSuccess);
                        commonRepo.SaveEmailNotificationLog(emailNotificationLog);
                    }
                }
            }
            else
            {
                sendSuccess = false;
                HttpContext.Cache[cacheKey + "_" + sessionId] = "-98";
                EmailNotificationLogDto emailNotificationLog = EmailNotificationLog(transactionCode, actionBy, appModuleCode, new List<MailAddress>(), new List<MailAddress>(), "Users To Send Not Valid Or Empty", false);
                commonRepo.SaveEmailNotificationLog(emailNotificationLog);
            }
            return sendSuccess;
        }

        /// <summary>
        /// toUsers must not be null, while a null ccUsers becomes an empty string. Addresses are
        /// joined with commas. RequestTypeId is always 0.
        /// </summary>
        private static EmailNotificationLogDto EmailNotificationLog(long transactionCode, int actionBy, int appModuleCode, List<MailAddress> toUsers, List<MailAddress> ccUsers, string errorMessage, bool sendSuccess)
        {
            return new EmailNotificationLogDto()
            {
                TransactionCode = transactionCode,
                RequestTypeId = 0,
                ToUsers = string.Join(",", toUsers.Select(x => x.Address).ToList()),
                CCUsers = ccUsers != null ? string.Join(",", ccUsers.Select(x => x.Address).ToList()) : string.Empty,
                Status = sendSuccess,
                ErrorMessage = errorMessage,
                AppModuleCode = appModuleCode,
                CreatedBy = actionBy
            };
        }

        /// <summary>
        /// Replaces each list with a new one of the same length in which every entry uses the
        /// alternate address but keeps its original display name. A null list is left null.
        /// </summary>
        private void OverrideCCTOMailAdress(ref List<MailAddress> to, ref List<MailAddress> cc)
        {
            List<MailAddress> toTemp=new List<MailAddress>();
            List<MailAddress> ccTemp=new List<MailAddress>();
            string alternativeEmail = CommonHelper.GetConfigParameter("AlternateReceiveEmail").ConfigValue;
            if (to!=null)
            {
                foreach (var item in to)
                    toTemp.Add(new MailAddress(alternativeEmail,item.DisplayName));
                to=toTemp;

            }
            if (cc != null)
            {
				foreach (var item in cc)
					ccTemp.Add(new MailAddress(alternativeEmail,item.DisplayName));
				cc=ccTemp;

			}
        }
        /// <summary>
        /// A blank address is rejected before matching. The pattern comes from the CommonPatternRes
        /// resource.
        /// </summary>
        protected bool IsValidEmailAddress(string emailAddress)
        {
            if (string.IsNullOrWhiteSpace(emailAddress))
                return false;

            Regex emailValidationPatternRegex = new Regex(global::Models.Base.Resources.CommonPatternRes.Email);

            return emailValidationPatternRegex.IsMatch(emailAddress);
        }
        
        /// <summary>
        /// Only checks for a leading "+". Digits and length are not checked.
        /// </summary>
        protected bool IsValidMobileNumber(string mobileNumber)
        {
            if (string.IsNullOrWhiteSpace(mobileNumber))
                return false;

            return mobileNumber.StartsWith("+");
        }

        /// <summary>
        /// Keeps users whose code the repository returns for this email template and whose email is
        /// valid, in input order. Users with a null code are compared as 0.
        /// </summary>
        protected List<MailAddress> GetToMailingList(List<SecurityUserModel> users, int emailTemplateCode)
        {
            SecurityUserRepository userRepo = new SecurityUserRepository(ConnectionString, CurrentLanguage);

            List<int?> lstUsersCode = users.Select(p => p.SecurityUserCode).ToList();
            List<int> lstSecurityUserReceiveNotification = userRepo.GetSecurityUseByEmailTemplateType(lstUsersCode, emailTemplateCode);

            return users.Where(p => lstSecurityUserReceiveNotification.Contains(p.SecurityUserCode.GetValueOrDefault()) && IsValidEmailAddress(p.Email)).Select(user => new MailAddress(user.Email, user.Name)).ToList();
        }

        protected List<MailAddress> GetToMailingList(List<SecurityUserModel> users)
        {

            return users.Where(p => IsValidEmailAddress(p.Email)).Select(user => new MailAddress(user.Email, user.Name)).ToList();
        }



        /// <summary>
        /// Returns a one-item list when the repository returns this user's own code for the
        /// template and the email is valid; otherwise it returns an empty list.
        /// </summary>
        protected List<MailAddress> GetToMailing(SecurityUserModel user, int emailTemplateCode)
        {
            SecurityUserRepository userRepo = new SecurityUserRepository(ConnectionString, CurrentLanguage);
            int securityUserCode = userRepo.GetSecurityUseByEmailTemplateType(user.SecurityUserCode.GetValueOrDefault(), emailTemplateCode);
            if (securityUserCode == user.SecurityUserCode.GetValueOrDefault() && IsValidEmailAddress(user.Email))
            {
                return new List<MailAddress>
                {
                    new MailAddress(user.Email, user.Name)
                };
            }
                
            else
                return new List<MailAddress>();

        }

        /// <summary>
        /// Unlike the other mailing helpers, this returns null rather than an empty list for an
        /// invalid address. The mail methods treat null and empty alike.
        /// </summary>
        protected List<MailAddress> GetToMailingByEmail(string email, string userName)
        {
            if (IsValidEmailAddress(email))
                return new List<MailAddress>
                {
                    new MailAddress(email, userName)
                };
            else
                return null;
        }
            protected string CurrentCountry
        {
            get { return AppBranchProperties.BranchCountryCode; }
        }

        /// <summary>
        /// Folder of the signed-in user under the temp folders
        /// </summary>
        protected string CurrentUserFolderName
        {
            // Zero-padded to eight digits, so user code 42 gives "00000042". Throws when there is
            // no signed-in user.
            get { return CurrentUser.UserCode.ToString("00000000"); }
        }

        protected bool CheckAuthorization(int privilegeCode)
        {
            return AppBranchProperties.CheckAuthorization(privilegeCode);
        }

        protected bool IsAjaxRequest()
        {
            return Request.IsAjaxRequest();
        }

        /// <summary>
        /// Kendo page numbers below 1 become 1. A null sort list gives a null Sort, and every
        /// direction other than descending maps to ascending.
        /// </summary>
        protected PagingRequest ConvertDataSourceRequestToPagingRequest(DataSourceRequest request)
        {
            return new PagingRequest
            {
                Page = request.Page < 1 ? 1 : request.Page,
                PageSize = request.PageSize,
                Sort = request.Sorts?.Select(p => new SortObject
                {
                    ColumnName = p.Member,
                    SortDirection = p.SortDirection == ListSortDirection.Descending ? SortDirection.Descending : SortDirection.Ascending
                }).ToArray()
            };
        }

        /// <summary>
        /// A null result gives an empty list and a total of 0, so the grid still receives a
        /// well-formed response.
        /// </summary>
        protected DataSourceResult ConvertPagingResultToDataSourceResult<T>(PagingResult<T> result)
        {
            return new DataSourceResult
            {
                Data = result?.Items ?? new List<T>(),
                Total = result?.Count ?? 0
            };
        }

        protected object BuildJsonResult(bool success, string message)
        {
            return new { Success = success, Message = message };
        }

        protected object BuildFailedJsonResult(string message)
        {
            return BuildJsonResult(false, message);
        }

        /// <summary>
        /// The API answers a failure with a resource key: the text is looked up in TRes, else the key is shown as it came
        /// </summary>
        protected JsonResult ResponseFailedMessage<TRes>(string message, System.Net.HttpStatusCode statusCode)
        {
            // A null or empty message yields the general error text.
            string text = global::Models.Base.Resources.ValidationMessageRes.GeneralError;
            if (!string.IsNullOrEmpty(message))
            {
                // Reads the static ResourceManager property that resource classes expose, public
                // or not. If TRes has no such property, the key itself is returned.
                var resourceManager = typeof(TRes).GetProperty("ResourceManager", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null) as ResourceManager;
                // The lookup uses the current UI culture, and an unknown key also falls back to
                // the key.
                text = resourceManager?.GetString(message, Thread.CurrentThread.CurrentUICulture) ?? message;
            }
            return Json(BuildFailedJsonResult(text), JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The employee's picture (BranchFolder/EmployeesImage/code/0.Png), else the anonymous one
        /// </summary>
        protected Task<string> GetEmployeeImage(int? employeeCode)
        {
            // A null employee code uses folder 0.
            string userImageUrl = CurrentUser.SelectedBranch.BranchFolder + "/EmployeesImage/" + employeeCode.GetValueOrDefault() + "/0.Png";
            string image = System.IO.File.Exists(Server.MapPath(userImageUrl)) ? userImageUrl : "~/Content/anymnousImage.png";
            // The file check runs synchronously, and the result is only wrapped in an
            // already-completed task.
            return Task.FromResult(Url.Content(image));
        }

        /// <summary>
        /// Log a list of logging models of a screen in the logging database
        /// </summary>
        protected void LogAsync(HttpRequestBase request, int userCode, SystemMenus systemMenuCode, List<LoggingModel> loggingList, string connectionString,
                 string loggingConnectionString)
        {
            // Runs synchronously within the request despite its name. Any failure is written to
            // the error log and not rethrown, so the calling action continues.
            try
            {
                var userRepository = new SecurityUserRepository(connectionString, CurrentLanguage);
                var user = userRepository.GetById(userCode);

                string ipAddress = "";
                string hostname = "";
                try
                {
                    // If reading the address or host name fails, they stay empty and logging goes
                    // on.
                    ipAddress = request.ServerVariables["remote_addr"] ?? request.UserHostAddress;
                    // Dns.GetHostName returns the server's own machine name. Mobile requests are
                    // recorded as "Mobile" instead.
                    hostname = request.Browser.IsMobileDevice ? "Mobile" : Dns.GetHostName();
                }
                catch (Exception)
                {
                }

                foreach (LoggingModel log in loggingList)
                {
                    // The log date is converted to the branch time zone held in AppSettings. The
                    // menu enum name fills both menu description fields.
                    var auditModel = new AuditDataModel
                    {
                        AuditType = log.AuditType,
                        Remarks = log.Remarks,
                        RemarksAr = log.RemarksAr,
                        OldEntity = log.OldEntity,
                        NewEntity = log.NewEntity,
                        UserCode = userCode,
                        MenuCode = (int)systemMenuCode,
                        LogDate = GetClientDateTime(DateTime.UtcNow),
                        UserDescription = user?.Name,
                        UserDescriptionAr = user?.Arabic_Name,
                        MenuDescription = systemMenuCode.ToString(),
                        MenuDescriptionAr = systemMenuCode.ToString(),
                        IPAddress = ipAddress,
                        UserNameWin = hostname,
                    };

                    // A new repository is created for each entry, and each entry writes one audit
                    // row to the logging database.
                    var auditingDataRepository = new AuditingDataRepository(loggingConnectionString, Languages.English);
                    auditingDataRepository.Log(auditModel, (int)systemMenuCode);
                }
            }
            catch (Exception ex)
            {
                LogInterface.WriteLog(ex.ToString(), LogInterface.LogCategory.Error, "Log Async", false);
            }
        }
    }
}
