using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Text.RegularExpressions;
using Spire.Pdf;

namespace NotificationServiceBLL
{
    /// <summary>Sending a notification mail, and protecting an attached PDF with a password.</summary>
    public static class MailExtensions
    {
        /// <summary>
        /// Sends one HTML mail over SMTP. Images the body names as "cid:file.png" are embedded from
        /// imagePath (which must end with a separator). Returns false, with the reason in
        /// errorMessage, when the mail could not be sent.
        /// </summary>
        public static bool SendMailWithEmbeddedImages(this List<MailAddress> to, List<MailAddress> bcc, List<MailAddress> cc,
            List<Attachment> attachments, string subject, string mailBody, string imagePath, string userName, string from,
            string password, string displyName, string portNo, string serverName, ref string errorMessage, bool enableSsl)
        {
            try
            {
                using (var message = new MailMessage())
                {
                    message.From = new MailAddress(from, displyName);
                    to.ForEach(message.To.Add);
                    bcc?.ForEach(message.Bcc.Add);
                    cc?.ForEach(message.CC.Add);
                    message.Subject = subject;
                    message.IsBodyHtml = true;
                    // The body as well as the view: Mono's SmtpClient writes a lone alternate view without its
                    // boundary (lost behind attachments) and without its linked resources.
                    message.Body = mailBody ?? string.Empty;

                    var htmlView = AlternateView.CreateAlternateViewFromString(mailBody ?? string.Empty, null, MediaTypeNames.Text.Html);
                    foreach (var contentId in Regex.Matches(mailBody ?? string.Empty, "cid:([^\"'\\s>]+)").Cast<Match>().Select(m => m.Groups[1].Value).Distinct())
                    {
                        var file = (imagePath ?? string.Empty) + contentId;
                        if (File.Exists(file))
                        {
                            htmlView.LinkedResources.Add(new LinkedResource(file) { ContentId = contentId });
                        }
                    }
                    if (htmlView.LinkedResources.Count > 0)
                    {
                        message.AlternateViews.Add(htmlView);
                    }

                    foreach (var attachment in attachments ?? new List<Attachment>())
                    {
                        if (attachment != null)
                        {
                            message.Attachments.Add(attachment);
                        }
                    }

                    using (var client = new SmtpClient(serverName, Convert.ToInt32(portNo)))
                    {
                        client.EnableSsl = enableSsl;
                        if (!string.IsNullOrEmpty(userName))
                        {
                            client.Credentials = new NetworkCredential(userName, password);
                        }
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

        /// <summary>Returns the PDF in the stream, encrypted so that it opens only with the password.</summary>
        public static byte[] ProtectPDF(this Stream stream, string password)
        {
            var document = new PdfDocument();
            document.LoadFromStream(stream);
            document.Security.Encrypt(password);
            using (var output = new MemoryStream())
            {
                document.SaveToStream(output);
                return output.ToArray();
            }
        }
    }
}
