using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Threading.Tasks;

namespace ERPWeb.Helper
{
    /// <summary>
    /// Sends a WhatsApp text message through the messaging gateway set in Web.config: WhatsAppApiUrl&lt;setting&gt;
    /// (or WhatsAppApiUrl) and WhatsAppApiToken&lt;setting&gt; (or WhatsAppApiToken), where setting is the
    /// SendWhatsAppMessageSetting config parameter. The gateway's response text comes back as it is; callers take
    /// a body containing message":"ok as sent.
    /// </summary>
    public static class WhatsAppNotificationHandler
    {
        private static readonly HttpClient Client = new HttpClient();

        public static async Task<string> SendWhatsAppMessage(int sendWhatsAppMessageSetting, string mobile, string message, int? clientCode)
        {
            string url = ConfigurationManager.AppSettings["WhatsAppApiUrl" + sendWhatsAppMessageSetting] ?? ConfigurationManager.AppSettings["WhatsAppApiUrl"];
            string token = ConfigurationManager.AppSettings["WhatsAppApiToken" + sendWhatsAppMessageSetting] ?? ConfigurationManager.AppSettings["WhatsAppApiToken"];
            if (string.IsNullOrEmpty(url))
                return "WhatsApp gateway is not configured";
            try
            {
                var content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "token", token ?? string.Empty },
                    { "to", mobile },
                    { "body", message ?? string.Empty },
                    { "clientCode", clientCode?.ToString() ?? string.Empty }
                });
                var response = await Client.PostAsync(url, content).ConfigureAwait(false);
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
