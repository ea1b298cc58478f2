using Newtonsoft.Json;
using SST.Firebase.Models;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace SST.Firebase
{
    /// <summary>
    /// Sends push notifications to the users' mobile devices through Firebase Cloud Messaging (HTTP send endpoint).
    /// Settings: FirebaseSendUrl (the send endpoint) and FirebaseServerKey (the server key sent as "key=...").
    /// </summary>
    public static class FirebaseNotification
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>Posts one message per device token; returns the responses (none when no token or no key is set).</summary>
        public static async Task<List<HttpResponseMessage>> SendNotification(List<FirebaseNotificationModel> notifications)
        {
            var responses = new List<HttpResponseMessage>();
            string url = ConfigurationManager.AppSettings["FirebaseSendUrl"];
            string serverKey = ConfigurationManager.AppSettings["FirebaseServerKey"];
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(serverKey) || notifications == null)
                return responses;

            foreach (var notification in notifications)
            {
                foreach (var token in notification.UserFcmTokenLst ?? new List<string>())
                {
                    var payload = new
                    {
                        to = token,
                        notification = new { title = notification.Title, body = notification.Message },
                        data = new { status = notification.Status, moreData = notification.MoreDataJson }
                    };
                    var request = new HttpRequestMessage(HttpMethod.Post, url)
                    {
                        Content = new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json")
                    };
                    request.Headers.TryAddWithoutValidation("Authorization", "key=" + serverKey);
                    try
                    {
                        responses.Add(await Client.SendAsync(request).ConfigureAwait(false));
                    }
                    catch (HttpRequestException)
                    {
                        // an unreachable endpoint fails this token only; the others are still sent
                    }
                }
            }
            return responses;
        }
    }
}
