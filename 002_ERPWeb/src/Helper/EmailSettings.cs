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
    /// <summary>The sending of a notification mail with the mail server settings (Models.Base.EmailSettings).</summary>
    public static partial class ExtentionMethods
    {
        /// <summary>
        /// Sends one HTML mail over SMTP; images the body names as "cid:file.png" are embedded from imagePhysicalPath.
        /// canWorkBy465 sends over port 465 with SSL instead of the configured port. Returns false, with the reason in
        /// errorMessage, when the mail could not be sent.
        /// </summary>
        public static bool SendMailWithEmbeddedImages(this global::Models.Base.EmailSettings settings, List<MailAddress> to, List<MailAddress> bcc, List<MailAddress> cc, List<Attachment> attachments,
            string subject, string mailBody, string imagePhysicalPath, bool canWorkBy465, out string errorMessage)
        {
            errorMessage = null;
            try
            {
                using (var message = new MailMessage())
                {
                    message.From = new MailAddress(settings.FromAddress, settings.DisplayName);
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

                    using (var client = new SmtpClient(settings.HostName, canWorkBy465 ? 465 : settings.PortNumber))
                    {
                        client.EnableSsl = canWorkBy465 || settings.EnableSsl;
                        if (!string.IsNullOrEmpty(settings.UserName))
                            client.Credentials = new NetworkCredential(settings.UserName, settings.Password);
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
