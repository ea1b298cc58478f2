using System;
using System.Collections.Generic;
using System.Net.Mail;
using Models.Base;
using Models.Common;

namespace ERPWeb.Helper
{
    public static partial class ExtentionMethods
    {
        /// <summary>
        /// Sends a pay slip mail through the pay slip mail server (config parameters PaySlipMail*), embedding the body's
        /// "cid:" images from imagePhysicalPath. Returns false, with the reason in errorMessage, when it was not sent.
        /// </summary>
        public static bool SendPaySlipMailWithEmbeddedImages(List<MailAddress> to, List<MailAddress> bcc, List<MailAddress> cc, List<Attachment> attachments,
            string subject, string mailBody, string imagePhysicalPath, SendPaySlipMailConfig config, ref string errorMessage)
        {
            int port;
            var settings = new EmailSettings
            {
                HostName = config.HostName,
                FromAddress = config.UserName,
                UserName = config.UserName,
                Password = config.Password,
                PortNumber = int.TryParse(config.Port, out port) ? port : 25,
                DisplayName = config.DisplayName,
                EnableSsl = string.Equals(config.IsEnableSSL, "true", StringComparison.OrdinalIgnoreCase) || config.IsEnableSSL == "1"
            };
            string error;
            bool sent = settings.SendMailWithEmbeddedImages(to, bcc, cc, attachments, subject, mailBody, imagePhysicalPath, config.CanWorkBy465, out error);
            if (!sent)
                errorMessage = error;
            return sent;
        }
    }
}
