using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using ERPWeb.Helper;
using Models.Common;

namespace ERPWeb.Controllers
{
    public partial class BaseController
    {
        /// <summary>
        /// Sends the mail as SendMailWithEmbeddedImagesAsync does; with <paramref name="blindCopy"/> each recipient of
        /// <paramref name="to"/> gets a mail of their own, so no one sees the others' addresses. (bool?, so that a call
        /// that passes isOnline by position still binds to the overload without blindCopy.)
        /// </summary>
        protected bool SendMailWithEmbeddedImagesAsync(string connectionString, List<MailAddress> to, List<MailAddress> cc, List<Attachment> attachments, string subject, string mailBody, string imagePhysicalPath, string cacheKey, long transactionCode, int appModuleCode, List<MailAddress> bcc, bool? blindCopy, bool isOnline = false, bool isThread = true)
        {
            if (blindCopy != true || to == null || to.Count < 2)
                return SendMailWithEmbeddedImagesAsync(connectionString, to, cc, attachments, subject, mailBody, imagePhysicalPath, cacheKey, transactionCode, appModuleCode, bcc: bcc, isOnline: isOnline, isThread: isThread);
            return to.Select(address => SendMailWithEmbeddedImagesAsync(connectionString, new List<MailAddress> { address }, cc, attachments, subject, mailBody, imagePhysicalPath, cacheKey, transactionCode, appModuleCode, bcc: bcc, isOnline: isOnline, isThread: isThread))
                .ToList().All(sent => sent);
        }

        /// <summary>Sends the mail as SendMailWithEmbeddedImagesAsync does, logged under the AdminComm module (the decisions' mail names no module).</summary>
        protected bool SendMailWithEmbeddedImagesAsync(string connectionString, List<MailAddress> to, List<MailAddress> cc, List<Attachment> attachments, string subject, string mailBody, string imagePhysicalPath, string cacheKey, long transactionCode)
        {
            return SendMailWithEmbeddedImagesAsync(connectionString, to, cc, attachments, subject, mailBody, imagePhysicalPath, cacheKey, transactionCode, (int)global::Models.Base.AppModule.AdminComm);
        }

        /// <summary>
        /// Sends a random password as SendMailRandomPasswordAsync does; with <paramref name="blindCopy"/> each recipient
        /// gets a mail of their own.
        /// </summary>
        protected bool SendMailRandomPasswordAsync(string connectionString, List<MailAddress> to, List<MailAddress> cc, List<Attachment> attachments, string subject, string mailBody, string imagePhysicalPath, string cacheKey, long transactionCode, int appModuleCode, List<MailAddress> bcc, bool? blindCopy, bool isOnline = false, bool isThread = true)
        {
            if (blindCopy != true || to == null || to.Count < 2)
                return SendMailRandomPasswordAsync(connectionString, to, cc, attachments, subject, mailBody, imagePhysicalPath, cacheKey, transactionCode, appModuleCode, bcc: bcc, isOnline: isOnline, isThread: isThread);
            return to.Select(address => SendMailRandomPasswordAsync(connectionString, new List<MailAddress> { address }, cc, attachments, subject, mailBody, imagePhysicalPath, cacheKey, transactionCode, appModuleCode, bcc: bcc, isOnline: isOnline, isThread: isThread))
                .ToList().All(sent => sent);
        }

        /// <summary>
        /// Takes a snapshot of the request-bound values that mail sent off the request thread needs. Call it on the request thread.
        /// </summary>
        public SendEmailDataThread GetSendEmailDataThread()
        {
            return new SendEmailDataThread
            {
                UserCode = CurrentUser.UserCode,
                CurrEmployeeCode = CurrentUser.EmployeeCode.GetValueOrDefault(),
                ConnectionString = ConnectionString,
                LoggingConnectionString = LoggingConnectionString,
                AppConnectionString = AppConnectionString,
                BranchId = CurrentUser.SelectedBranchId,
                CurrentLanguage = CurrentLanguage,
                LocationCode = CurrentUser.LocationCode,
                IsGeneralPassword = CurrentUser.IsGeneralPassword,
                IsSendMail = CurrentUser.IsSendMail,
                EmailFilesFolder = CommonHelper.SelectedBranch.EmailFilesFolder
            };
        }
    }
}
