/*
 * Sends GET requests to a web API and wraps each reply in a WebApiResponse that carries the
 * success flag and the status code. GetUserApiToken puts the user and client codes in the path.
 * Login sends the credentials in the query string and the selected branch's database details in
 * headers. GetOkFromApi sends the same headers plus the shared token. Login and GetOkFromApi
 * return null when any exception occurs, while GetUserApiToken lets request exceptions propagate.
 */
using Models.Common;
using Newtonsoft.Json;
using ERPWeb.Helper;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace ERPWeb.IntegrationService
{
    /// <summary>
    /// Relative route strings; the methods below take a full url from the caller instead.
    /// </summary>
    public static class ApiEndPoints
    {
        public static string ApiAuthentication { get => "Authentication"; }
        public static string ApiLogin { get => "Login/Login"; }
        public static string GetOkFromApi { get => "WeatherForecast/GetTrue"; }
    }
    public class ApiService
    {
        public async Task<SST.Integration.Dto.WebApiResponse<string>> GetUserApiToken(int userCode, int clientCode, string url)
        {
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Accept.Clear();

            // For url X, user code 5 and client code 12, the request goes to X/5/12.
            var urlWithUserCode = url + "/" + userCode + "/" + clientCode;
            HttpResponseMessage response = await client.GetAsync(urlWithUserCode);
            var data = await response.Content.ReadAsStringAsync();
            // Success reflects only the HTTP status; the body is still read on an error status.
            SST.Integration.Dto.WebApiResponse<string> webApiResponse = new SST.Integration.Dto.WebApiResponse<string>() { IsSucceded = response.IsSuccessStatusCode, StatusCode = response.StatusCode };
            try
            {
                // Response holds the raw body text, whatever the status was.
                webApiResponse.Response = data;
            }
            catch (Exception ex)
            {

            }
            return webApiResponse;
        }
        public async Task<SST.Integration.Dto.WebApiResponse<LoggedUser>> Login(LoggedUser loginUser, string url)
        {

            try
            {
                HttpClient client = new HttpClient();
                using (var request = new HttpRequestMessage())
                {
                    request.Method = HttpMethod.Get;
                    // Null user name or password becomes an empty value, and escaping turns a
                    // space in "a b" into "a%20b".
                    request.RequestUri = new Uri(url + "?userName=" + Uri.EscapeDataString(loginUser.UserName ?? "") + "&password=" + Uri.EscapeDataString(loginUser.Password ?? ""));
                    // SelectedBranch must be set; otherwise the outer catch turns the exception
                    // into a null result.
                    request.Headers.Add("dbserver", loginUser.SelectedBranch.ServerName);
                    request.Headers.Add("dbname", loginUser.SelectedBranch.DatabaseName);
                    request.Headers.Add("payrolldbname", loginUser.SelectedBranch.PayrollDataBaseName);
                    request.Headers.Add("payrolldbserver", loginUser.SelectedBranch.PayrollServerName);
                    request.Headers.Add("ClientCode", loginUser.SelectedBranch.ClientCode.ToString());
                    // Login sends a fixed actionBy of 0, whereas GetOkFromApi sends the user's
                    // code.
                    request.Headers.Add("actionBy", "0");
                    request.Headers.Add("BranchId", loginUser.SelectedBranch.BranchId.ToString());
                    request.Headers.Add("Culture", "en");
                    // These ServicePointManager settings are process-wide, so each call resets
                    // them for every later request in the application domain.
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    // Accepts a server certificate only when there are no SSL policy errors.
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };

                    try
                    {
                        // The continuation does not resume on the captured request context.
                        HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(continueOnCapturedContext: false);
                        var data = await response.Content.ReadAsStringAsync();
                        // The body is parsed as LoggedUser even on an error status; text that is
                        // not valid JSON throws and yields null.
                        var loggedUser = JsonConvert.DeserializeObject<LoggedUser>(data);
                        SST.Integration.Dto.WebApiResponse<LoggedUser> webApiResponse = new SST.Integration.Dto.WebApiResponse<LoggedUser>() { IsSucceded = response.IsSuccessStatusCode, StatusCode = response.StatusCode };
                        webApiResponse.Response = loggedUser;
                        return webApiResponse;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            // Reached only after an exception, so callers must check for null.
            return null;
        }


        public async Task<SST.Integration.Dto.WebApiResponse<bool>> GetOkFromApi(LoggedUser loginUser, string url)
        {
            try
            {
                HttpClient client = new HttpClient();
                using (var request = new HttpRequestMessage())
                {
                    request.Method = HttpMethod.Get;
                    // A null url becomes an empty string, which Uri rejects; the catch then
                    // returns null.
                    request.RequestUri = new Uri(url ?? "");
                    // Reads the shared AppBranchProperties.Token at call time and sends it
                    // unchanged.
                    request.Headers.Add("Authorization", AppBranchProperties.Token);
                    request.Headers.Add("dbserver", loginUser.SelectedBranch.ServerName);
                    request.Headers.Add("dbname", loginUser.SelectedBranch.DatabaseName);
                    request.Headers.Add("payrolldbname", loginUser.SelectedBranch.PayrollDataBaseName);
                    request.Headers.Add("payrolldbserver", loginUser.SelectedBranch.PayrollServerName);
                    request.Headers.Add("ClientCode", loginUser.SelectedBranch.ClientCode.ToString());
                    request.Headers.Add("actionBy", loginUser.UserCode.ToString());
                    request.Headers.Add("BranchId", loginUser.SelectedBranch.BranchId.ToString());
                    request.Headers.Add("Culture", "en");
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };

                    try
                    {
                        HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(continueOnCapturedContext: false);
                        var data = await response.Content.ReadAsStringAsync();
                        // The body must be a JSON boolean such as true; anything else throws and
                        // yields null.
                        var isOk = JsonConvert.DeserializeObject<bool>(data);
                        SST.Integration.Dto.WebApiResponse<bool> webApiResponse = new SST.Integration.Dto.WebApiResponse<bool>() { IsSucceded = response.IsSuccessStatusCode, StatusCode = response.StatusCode };
                        webApiResponse.Response = isOk;
                        return webApiResponse;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
