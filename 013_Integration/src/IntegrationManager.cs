using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Models.Common;
using Newtonsoft.Json;
using SST.Integration.Dto;

namespace SST.Integration
{
    /// <summary>
    /// The web APIs' client over HttpClient and JSON. Each call carries the headers of the signed-in user's
    /// branch (the session's "LoggedUser"), as the APIs expect them: dbserver, dbname, payrolldbname,
    /// payrolldbserver, ClientCode, BranchId, actionBy and Culture, the session's "Token" when asked for, and
    /// the headers of <see cref="HeaderData"/>. A failure never throws: it comes back in the WebApiResponse.
    /// </summary>
    public class IntegrationManager : IIntegrationManager
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private static readonly TimeSpan DefaultTimeOut = TimeSpan.FromSeconds(100);

        public HeaderData HeaderData { get; set; }

        public Task<WebApiResponse<T>> Get<T>(string client, string endpoint, object key = null, bool addTokenToHeaders = false, bool pIsNetworkCall = false, bool checksUser = false, int? customTimeOut = null)
        {
            return Send<T>(HttpMethod.Get, BuildUrl(client, endpoint, key), null, addTokenToHeaders, pIsNetworkCall, checksUser, customTimeOut);
        }

        public Task<WebApiResponse<T>> Get<T>(string client, string endpoint, bool addTokenToHeaders, bool pIsNetworkCall = false, bool checksUser = false, int? customTimeOut = null)
        {
            return Send<T>(HttpMethod.Get, BuildUrl(client, endpoint, null), null, addTokenToHeaders, pIsNetworkCall, checksUser, customTimeOut);
        }

        public Task<WebApiResponse<T>> Get<T>(string client, string endpoint, bool addTokenToHeaders)
        {
            return Get<T>(client, endpoint, addTokenToHeaders, false);
        }

        public Task<WebApiResponse<TResult>> Post<TBody, TResult>(string client, string endpoint, TBody body, bool addTokenToHeaders = false, bool pIsNetworkCall = false, bool checksUser = false, int? customTimeOut = null)
        {
            return Send<TResult>(HttpMethod.Post, BuildUrl(client, endpoint, null), body, addTokenToHeaders, pIsNetworkCall, checksUser, customTimeOut);
        }

        public Task<WebApiResponse<TResult>> Post<TBody, TResult>(string client, string endpoint, TBody body, object key, bool addTokenToHeaders = false, bool pIsNetworkCall = false, bool checksUser = false, int? customTimeOut = null)
        {
            return Send<TResult>(HttpMethod.Post, BuildUrl(client, endpoint, key), body, addTokenToHeaders, pIsNetworkCall, checksUser, customTimeOut);
        }

        public Task<WebApiResponse<TResult>> Put<TBody, TResult>(string client, string endpoint, TBody body, object key = null, bool addTokenToHeaders = false, bool pIsNetworkCall = false, bool checksUser = false, int? customTimeOut = null)
        {
            return Send<TResult>(HttpMethod.Put, BuildUrl(client, endpoint, key), body, addTokenToHeaders, pIsNetworkCall, checksUser, customTimeOut);
        }

        public Task<WebApiResponse<T>> Delete<T>(string client, string endpoint, object key, bool addTokenToHeaders = false, bool pIsNetworkCall = false, bool checksUser = false, int? customTimeOut = null)
        {
            return Send<T>(HttpMethod.Delete, BuildUrl(client, endpoint, key), null, addTokenToHeaders, pIsNetworkCall, checksUser, customTimeOut);
        }

        /// <summary>client/endpoint, then /key, or ?name=value&amp;... when the key is a dictionary.</summary>
        private static string BuildUrl(string client, string endpoint, object key)
        {
            var url = (client ?? string.Empty).TrimEnd('/') + "/" + (endpoint ?? string.Empty).TrimStart('/');
            if (key == null)
                return url;
            if (key is IDictionary dictionary)
            {
                var pairs = dictionary.Keys.Cast<object>()
                    .Where(k => dictionary[k] != null)
                    .Select(k => Uri.EscapeDataString(k.ToString()) + "=" + Uri.EscapeDataString(FormatValue(dictionary[k])));
                return url + (url.Contains("?") ? "&" : "?") + string.Join("&", pairs);
            }
            return url.TrimEnd('/') + "/" + Uri.EscapeDataString(FormatValue(key));
        }

        private static string FormatValue(object value)
        {
            return value is IFormattable formattable ? formattable.ToString(null, System.Globalization.CultureInfo.InvariantCulture) : value.ToString();
        }

        private async Task<WebApiResponse<T>> Send<T>(HttpMethod method, string url, object body, bool addTokenToHeaders, bool pIsNetworkCall, bool checksUser, int? customTimeOut)
        {
            var webApiResponse = new WebApiResponse<T>();
            try
            {
                using (var request = new HttpRequestMessage(method, url))
                using (var cancellation = new CancellationTokenSource(customTimeOut.HasValue ? TimeSpan.FromSeconds(customTimeOut.Value) : DefaultTimeOut))
                {
                    AddHeaders(request, addTokenToHeaders, pIsNetworkCall, checksUser);
                    if (body != null)
                        request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

                    using (var response = await Client.SendAsync(request, cancellation.Token).ConfigureAwait(false))
                    {
                        var data = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        webApiResponse.IsSucceded = response.IsSuccessStatusCode;
                        webApiResponse.StatusCode = response.StatusCode;
                        if (response.IsSuccessStatusCode)
                        {
                            if (!string.IsNullOrWhiteSpace(data))
                                webApiResponse.Response = JsonConvert.DeserializeObject<T>(data);
                        }
                        else
                            webApiResponse.Message = data;
                    }
                }
            }
            catch (Exception ex)
            {
                webApiResponse.IsSucceded = false;
                webApiResponse.Message = ex.Message;
            }
            return webApiResponse;
        }

        private void AddHeaders(HttpRequestMessage request, bool addTokenToHeaders, bool pIsNetworkCall, bool checksUser)
        {
            var session = HttpContext.Current?.Session;
            var user = session?["LoggedUser"] as LoggedUser;
            var branch = user?.SelectedBranch;
            if (branch != null)
            {
                request.Headers.TryAddWithoutValidation("dbserver", branch.ServerName);
                request.Headers.TryAddWithoutValidation("dbname", branch.DatabaseName);
                request.Headers.TryAddWithoutValidation("payrolldbname", branch.PayrollDataBaseName);
                request.Headers.TryAddWithoutValidation("payrolldbserver", branch.PayrollServerName);
                request.Headers.TryAddWithoutValidation("ClientCode", branch.ClientCode.ToString());
                request.Headers.TryAddWithoutValidation("BranchId", branch.BranchId.ToString());
            }
            request.Headers.TryAddWithoutValidation("actionBy", (user?.UserCode ?? 0).ToString());
            request.Headers.TryAddWithoutValidation("Culture", Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName == "ar" ? "ar" : "en");
            if (addTokenToHeaders && session?["Token"] != null)
                request.Headers.TryAddWithoutValidation("Authorization", session["Token"].ToString());
            if (pIsNetworkCall)
                request.Headers.TryAddWithoutValidation("IsNetworkCall", "true");
            if (checksUser)
                request.Headers.TryAddWithoutValidation("ChecksUser", "true");
            if (HeaderData != null)
                foreach (var header in HeaderData.Headers)
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
        }
    }
}
