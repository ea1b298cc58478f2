using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Text.RegularExpressions;

namespace ERPWeb.Helper
{
    /// <summary>The branch's mail server settings (config parameters Mail*), and the sending of a notification mail.</summary>
    public class EmailSettings
    {
        public string HostName { get; set; }
        public string FromAddress { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public int PortNumber { get; set; }
        public string DisplayName { get; set; }
        public bool EnableSsl { get; set; }

        /// <summary>
        /// Sends one HTML mail over SMTP; images the body names as "cid:file.png" are embedded from imagePhysicalPath.
        /// canWorkBy465 sends over port 465 with SSL instead of the configured port. Returns false, with the reason in
        /// errorMessage, when the mail could not be sent.
        /// </summary>
        public bool SendMailWithEmbeddedImages(List<MailAddress> to, List<MailAddress> bcc, List<MailAddress> cc, List<Attachment> attachments,
            string subject, string mailBody, string imagePhysicalPath, bool canWorkBy465, out string errorMessage)
        {
            errorMessage = null;
            try
            {
                using (var message = new MailMessage())
                {
                    message.From = new MailAddress(FromAddress, DisplayName);
                    to.ForEach(message.To.Add);
                    bcc?.ForEach(message.Bcc.Add);
                    cc?.ForEach(message.CC.Add);
                    message.Subject = subject;
                    message.IsBodyHtml = true;

                    var htmlView = AlternateView.CreateAlternateViewFromString(mailBody ?? string.Empty, null, MediaTypeNames.Text.Html);
                    foreach (var contentId in Regex.Matches(mailBody ?? string.Empty, "cid:([^\"'\\s>]+)").Cast<Match>().Select(m => m.Groups[1].Value).Distinct())
                    {
                        var file = Path.Combine(imagePhysicalPath ?? string.Empty, contentId);
                        if (File.Exists(file))
                            htmlView.LinkedResources.Add(new LinkedResource(file) { ContentId = contentId });
                    }
                    message.AlternateViews.Add(htmlView);
                    foreach (var attachment in attachments ?? new List<Attachment>())
                        if (attachment != null)
                            message.Attachments.Add(attachment);

                    using (var client = new SmtpClient(HostName, canWorkBy465 ? 465 : PortNumber))
                    {
                        client.EnableSsl = canWorkBy465 || EnableSsl;
                        if (!string.IsNullOrEmpty(UserName))
                            client.Credentials = new NetworkCredential(UserName, Password);
                        client.Send(message);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }
    }
}
