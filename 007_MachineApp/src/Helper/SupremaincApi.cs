/*
 * Reads attendance events for one access-control device from a web API and turns them into
 * MachineInfo records for the attendance system. Every public operation first logs in with the
 * configured user name and password, then passes the returned session id in a request header on
 * the next call. The event-reading methods post a search query limited to one device and a UTC
 * time window. They hand the returned rows to MapToMachineInfoList, which keeps only rows whose
 * event code is listed in VerificationResult. It converts each kept row's time to the configured
 * country's time zone. Failures are logged through DeviceHelper and reported as flags on the
 * result rather than thrown.
 */
using BLL.Machine;
using BLL.Machine.MachineApp;
using MachineApp.Models;
using Models.Attendance;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using static MachineApp.Helper.SupremaincApi;

namespace MachineApp.Helper
{
    /// <summary>
    /// Holds no per-instance state; the shared HttpClient and both configuration values are static,
    /// so instances can be created freely and used concurrently.
    /// </summary>
    public class SupremaincApi
    {
        /// <summary>
        /// Read once when the type is first used and kept as text; it is parsed with int.Parse on
        /// each call to GetDataAttendanceSupremainc, so a missing or non-numeric value fails that
        /// call inside its try block.
        /// </summary>
        private static readonly string MonthsCountTransactionBefore = ConfigurationManager.AppSettings["MonthsCountTransactionBefore"];
        /// <summary>
        /// Also read once; MapToMachineInfoList appends " Standard Time" to it to form the time
        /// zone id, so it must hold the id without that suffix.
        /// </summary>
        private static readonly string TimeZoneCountry = ConfigurationManager.AppSettings["TimeZoneCountry"];
        /// <summary>
        /// One HttpClient is shared by every instance and call. The session header is set on each
        /// request rather than on the default headers, so concurrent calls keep their own session.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Builds a new request message per call so the session header belongs only to that
        /// request; when acceptJson is true it also asks for a JSON reply. The send task is
        /// returned without awaiting, and callers await it themselves.
        /// </summary>
        private static Task<HttpResponseMessage> PostWithSession(string url, HttpContent content, string sessionId, bool acceptJson)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
            request.Headers.Add("bs-session-id", sessionId);
            if (acceptJson)
                request.Headers.Add("accept", "application/json");
            return client.SendAsync(request);
        }
        /// <summary>
        /// Returns Status true only when the login call succeeds and the reply carries a
        /// bs-session-id header; every other outcome, including an exception, returns Status false
        /// with BsSessionId left unset.
        /// </summary>
        private async Task<LoginResponse> SupremaincApiLogin(MachineDataModel machineDataModel)
        {
            LoginResponse loginResponse = new LoginResponse();

            try
            {
                // The base address is trimmed, so stray spaces around the configured URL do not
                // break the request.
                string resourceAddress = machineDataModel.PathUrlSolutionMachine.Trim() + $"/api/login";

                // The credentials are nested under a "User" key, so the serialized body has the
                // form {"User":{"login_id":...,"password":...}}.
                var dicLoginUser = new Dictionary<string, string>
                {
                    { "login_id", machineDataModel.UserNameSolution.Trim() },
                    { "password", machineDataModel.PasswordSolution.Trim() }
                };

                var dicLogin = new Dictionary<string, object>
                {
                    { "User", dicLoginUser }
                };

                string jsonLoginUser = JsonConvert.SerializeObject(dicLogin);
                var content = new StringContent(jsonLoginUser, Encoding.UTF8, "application/json");

                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; // تفعيل TLS 1.2 فقط

                // The login request goes out without a session header, because the session id is
                // what this call obtains.
                var response = await client.PostAsync(resourceAddress, content);

                if (response.IsSuccessStatusCode)
                {
                    // The body is read but not used; only the status code and the session header
                    // decide the result.
                    var responseBody = await response.Content.ReadAsStringAsync();
                    loginResponse.Status = true;

                    if (response.Headers.Contains("bs-session-id"))
                    {
                        // Takes the first value when the header occurs more than once.
                        loginResponse.BsSessionId = response.Headers.GetValues("bs-session-id").FirstOrDefault();
                    }
                    else
                    {
                        loginResponse.Status = false;
                    }
                }
                else
                {
                    loginResponse.Status = false;
                }
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex, "Exception in SupremaincApiLogin: ");
                loginResponse.Status = false;
            }

            return loginResponse;
        }

        /// <summary>
        /// Logs in, then asks the server to connect the device named by SerialDevice, returning
        /// true only when that connect call succeeds. A failed login is logged with its own message
        /// and returns false without sending the connect request.
        /// </summary>
        public async Task<bool> ConnectToDevice(MachineDataModel machineDataModel)
        {
            try
            {
                var loginResponse = await SupremaincApiLogin(machineDataModel);

                if (!loginResponse.Status)
                {
                    DeviceHelper.CreateErrorFileAndWritError(
                        new Exception("Login failed"), "Login response was unsuccessful.");
                    return false;
                }



                string connectUrl = machineDataModel.PathUrlSolutionMachine.Trim()
                                           + $"/api/devices/{machineDataModel.SerialDevice.Trim()}" + $"/connect";

                // The serial number is sent both in the URL path and as extension_module in the
                // body.
                var requestBody = new
                {
                    extension_module = machineDataModel.SerialDevice.Trim()
                };
                string jsonRequestBody = JsonConvert.SerializeObject(requestBody);

                var content = new StringContent(jsonRequestBody, Encoding.UTF8, "application/json");

                var response = await PostWithSession(connectUrl, content, loginResponse.BsSessionId, true);

                // On failure the server's reply text is logged as the exception message, together
                // with the status code.
                if (!response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();
                    DeviceHelper.CreateErrorFileAndWritError(
                        new Exception(responseContent),
                        $"Error connecting to device. Status code: {response.StatusCode}");
                }

                return response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex, "Error during device connection: ");
                return false;
            }
        }

        /// <summary>
        /// Fetches the events of the current UTC day for one device and fills MachineInfos, IsDone,
        /// IsCanceled and TotalTransactionCount. IsDone true with IsCanceled false means the search
        /// succeeded, even when it found no rows. IsDone false with IsCanceled true covers a failed
        /// login, a failed search or an exception.
        /// </summary>
        public async Task<MachineDataResult> GetDataAttendanceTodaySupremainc(MachineDataModel machineDataModel)
        {
            var machineDataResult = new MachineDataResult();
            try
            {

                LoginResponse loginResponse = await SupremaincApiLogin(machineDataModel);

                if (!loginResponse.Status)
                {
                    machineDataResult.IsDone = false;
                    machineDataResult.IsCanceled = true;
                    machineDataResult.TotalTransactionCount = 0;
                    return machineDataResult;
                }

                string resourceAddress = machineDataModel.PathUrlSolutionMachine.Trim() + $"/api/events/search";

                // Calculate time range for today
                string startTime = DateTime.UtcNow.ToString("yyyy-MM-ddT00:00:00Z", CultureInfo.InvariantCulture);
                // The time parts are literal text in the format, so the window always runs from
                // 00:00:00 to 23:59:59 of the UTC date at call time. For example, a call at 22:30
                // UTC searches that whole UTC day, whatever the local date is in the configured
                // country.
                string endTime = DateTime.UtcNow.ToString("yyyy-MM-ddT23:59:59Z", CultureInfo.InvariantCulture);


                // The query asks for up to 100000000 rows in one reply, matches the window with
                // operator 3 and the trimmed serial with operator 0, and sorts newest first. This
                // is the order the rows keep in MachineInfos.
                var payload = new
                {
                    Query = new
                    {
                        limit = 100000000,
                        conditions = new[]
                        {
                            new { column = "datetime", @operator = 3 /* Between */, values = new[] { startTime, endTime } },
                            new { column = "device_id", @operator = 0 /* Equal*/, values = new[] { machineDataModel.SerialDevice.Trim()} }
                        },
                        order_by = new[]
                        {
                            new { column = "datetime", desc = true }
                        }
                    }
                };

                var sc = new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json");
                // Sent without the JSON accept header, unlike the connect call; the reply is still
                // parsed as JSON below.
                var httpResponse = await PostWithSession(resourceAddress, sc, loginResponse.BsSessionId, false);

                if (httpResponse.IsSuccessStatusCode)
                {
                    var httpResponseBody = await httpResponse.Content.ReadAsStringAsync();
                    // The reply is parsed into dynamic JSON tokens, so EventCollection and rows
                    // are looked up by name at run time; the null-conditional turns a missing
                    // EventCollection into the empty-result branch.
                    dynamic result = JsonConvert.DeserializeObject(httpResponseBody);
                    if (result.EventCollection?.rows != null)
                    {
                        machineDataResult.MachineInfos = MapToMachineInfoList(result.EventCollection.rows,
                            machineDataModel);
                        machineDataResult.IsDone = true;
                        machineDataResult.IsCanceled = false;
                        // The count is taken after mapping, so it counts only rows
                        // MapToMachineInfoList kept, not every row the server returned.
                        machineDataResult.TotalTransactionCount = machineDataResult.MachineInfos.Count();
                    }
                    else
                    {
                        machineDataResult.IsDone = true;
                        machineDataResult.IsCanceled = false;
                        machineDataResult.TotalTransactionCount = 0;
                    }
                }
                else
                {
                    // On a failed status TotalTransactionCount is not set here, so it keeps
                    // whatever value a new MachineDataResult starts with.
                    DeviceHelper.CreateErrorFileAndWritError(null,
                        $"Log Retrieval Failed from {startTime} to {endTime}");
                    machineDataResult.IsDone = false;
                    machineDataResult.IsCanceled = true;
                }
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex,
                    "Exception in GetDataAttendanceTodaySupremainc: ");
                machineDataResult.IsDone = false;
                machineDataResult.IsCanceled = true;
            }

            return machineDataResult;
        }


        /// <summary>
        /// Works exactly like GetDataAttendanceTodaySupremainc, with the same result flags, except
        /// that the window starts MonthsCountTransactionBefore months before today instead of at
        /// today's start.
        /// </summary>
        public async Task<MachineDataResult> GetDataAttendanceSupremainc(MachineDataModel machineDataModel)
        {
            var machineDataResult = new MachineDataResult();
            try
            {

                LoginResponse loginResponse = await SupremaincApiLogin(machineDataModel);

                if (!loginResponse.Status)
                {
                    machineDataResult.IsDone = false;
                    machineDataResult.IsCanceled = true;
                    machineDataResult.TotalTransactionCount = 0;
                    return machineDataResult;
                }

                string resourceAddress = machineDataModel.PathUrlSolutionMachine.Trim() + $"/api/events/search";

                // For example, with the setting "3" the start is midnight UTC on the same day of
                // the month three months earlier, and the end is 23:59:59 UTC today.
                string startTime = DateTime.UtcNow.AddMonths(-int.Parse(MonthsCountTransactionBefore))
                    .ToString("yyyy-MM-ddT00:00:00Z", CultureInfo.InvariantCulture);
                string endTime = DateTime.UtcNow.ToString("yyyy-MM-ddT23:59:59Z", CultureInfo.InvariantCulture);

                var payload = new
                {
                    Query = new
                    {
                        limit = 100000000,
                        conditions = new[]
                        {
                            new { column = "datetime", @operator = 3 /* Between */, values = new[] { startTime, endTime } },
                            new { column = "device_id", @operator = 0 /* Equal */, values = new[] { machineDataModel.SerialDevice.Trim() } }
                        },
                        order_by = new[]
                        {
                            new { column = "datetime", desc = true }
                        }
                    }
                };

                var sc = new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json");
                var httpResponse = await PostWithSession(resourceAddress, sc, loginResponse.BsSessionId, false);

                if (httpResponse.IsSuccessStatusCode)
                {
                    var httpResponseBody = await httpResponse.Content.ReadAsStringAsync();
                    dynamic result = JsonConvert.DeserializeObject(httpResponseBody);

                    if (result.EventCollection?.rows != null)
                    {
                        machineDataResult.MachineInfos = MapToMachineInfoList(result.EventCollection.rows,
                            machineDataModel);
                        machineDataResult.IsDone = true;
                        machineDataResult.IsCanceled = false;
                        machineDataResult.TotalTransactionCount = machineDataResult.MachineInfos.Count();
                    }
                    else
                    {
                        machineDataResult.IsDone = true;
                        machineDataResult.IsCanceled = false;
                        machineDataResult.TotalTransactionCount = 0;
                    }
                }
                else
                {
                    DeviceHelper.CreateErrorFileAndWritError(null,
                        $"Log Retrieval Failed from {startTime} to {endTime}");
                    machineDataResult.IsDone = false;
                    machineDataResult.IsCanceled = true;
                }
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex,
                    "Exception in GetDataAttendanceTodaySupremainc: ");
                machineDataResult.IsDone = false;
                machineDataResult.IsCanceled = true;
            }

            return machineDataResult;
        }

        /// <summary>
        /// Counts the device's accepted events over the last hundred years by running the full
        /// search and mapping, then returning the size of the mapped list. A failed login returns 0
        /// before any search is sent.
        /// </summary>
        public async Task<int> GetTotalTransactionCountSupremainc(MachineDataModel machineDataModel)
        {
            var machineDataResult = new MachineDataResult();
            int TotalTransactionCount = 0;
            try
            {

                LoginResponse loginResponse = await SupremaincApiLogin(machineDataModel);


                if (!loginResponse.Status)
                    return 0;

                string resourceAddress = machineDataModel.PathUrlSolutionMachine.Trim() + $"/api/events/search";

                // Going back 100 years makes the window cover all stored events in practice; the
                // end is still today's 23:59:59 UTC.
                string startTime = DateTime.UtcNow.AddYears(-100).ToString("yyyy-MM-ddT00:00:00Z", CultureInfo.InvariantCulture);
                string endTime = DateTime.UtcNow.ToString("yyyy-MM-ddT23:59:59Z", CultureInfo.InvariantCulture);


                // The limit here is ten times the one used by the other searches, and SerialDevice
                // is sent as stored, without Trim.
                var payload = new
                {
                    Query = new
                    {
                        limit = 1000000000,
                        conditions = new[]
                        {
                            new { column = "datetime", @operator = 3 /* Between */, values = new[] { startTime, endTime } },
                            new { column = "device_id", @operator = 0/* Equal */, values = new[] { machineDataModel.SerialDevice } }
                        },
                        order_by = new[]
                        {
                            new { column = "datetime", desc = true }
                        }
                    }
                };

                var sc = new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json");
                var httpResponse = await PostWithSession(resourceAddress, sc, loginResponse.BsSessionId, false);

                if (httpResponse.IsSuccessStatusCode)
                {
                    var httpResponseBody = await httpResponse.Content.ReadAsStringAsync();
                    dynamic result = JsonConvert.DeserializeObject(httpResponseBody);
                    if (result.EventCollection?.rows != null)
                    {
                        // Rows are mapped only to be counted; the resulting list is not returned
                        // to the caller.
                        machineDataResult.MachineInfos = MapToMachineInfoList(result.EventCollection.rows, machineDataModel);
                    }
                }
            }
            catch (Exception ex)
            {
                DeviceHelper.CreateErrorFileAndWritError(ex,
                       "Exception in GetDataAttendanceTodaySupremainc: ");
            }

            // The returned number is the count of rows MapToMachineInfoList kept, not the raw row
            // count from the server.
            return machineDataResult.MachineInfos.Count();
        }

        /// <summary>
        /// Converts the dynamic rows array from a search reply into MachineInfo records and returns
        /// an empty list when rows is null, not an array or empty. Rows without an event code, with
        /// a code that is not an integer, or with a datetime that cannot be parsed are logged and
        /// skipped. Integer codes absent from VerificationResult are skipped without a log entry.
        /// </summary>
        public static List<MachineInfo> MapToMachineInfoList(dynamic rows, MachineDataModel machineDataModel)
        {
            var machineInfos = new List<MachineInfo>();

            if (rows != null && rows.Type == JTokenType.Array && rows.HasValues)
            {
                // The zone is looked up once per call, before the loop; an id the system does not
                // know throws, and the exception reaches the caller's catch block.
                TimeZoneInfo timeZoneCountry = TimeZoneInfo.FindSystemTimeZoneById(TimeZoneCountry + " Standard Time");
                foreach (var item in rows)
                {
                    if (item.event_type_id != null
                      && item.event_type_id.code != null)
                    {
                        // Braces around the code are stripped before parsing, so "{4096}" and
                        // "4096" both parse to 4096.
                        string result = item.event_type_id.code.ToString().Trim(new[] { '{', '}' });

                        if (int.TryParse(result, out int verificationResult))
                        {
                            // This is the filter that keeps only verification-success events; for
                            // example 4096 is 0x1000 (SucceedToVerifyUser) and is kept, while a
                            // code in a gap between members, such as 0x100C, is dropped.
                            if (Enum.IsDefined(typeof(VerificationResult), verificationResult))
                            {
                                string dateTimeString = item.datetime.ToString();
                                DateTime dateTime;
                                // DateTime.TryParse with the current culture decides how the
                                // server's datetime text is read. The value is assumed and adjusted
                                // to UTC, so a string carrying a "Z" or an offset yields UTC Kind
                                // for ConvertTimeFromUtc on the next line.
                                if (DateTime.TryParse(dateTimeString, CultureInfo.CurrentCulture,
                                        DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out dateTime))
                                {
                                    // The UTC time is shifted to the configured zone; the stored
                                    // string carries no offset, so consumers must read it as local
                                    // time in that zone.
                                    DateTime dateTimeTimeZoneCountry =
                                        TimeZoneInfo.ConvertTimeFromUtc(dateTime, timeZoneCountry);
                                    // MachineNumber and InOut come from the device settings rather
                                    // than the row, so every record from one call gets the same
                                    // direction; IndRegID is read dynamically from the nested
                                    // user_id object.
                                    var machineInfo = new MachineInfo
                                    {
                                        MachineNumber = machineDataModel.MachineNo,
                                        IndRegID = item.user_id.user_id,
                                        DateTimeRecord = dateTimeTimeZoneCountry.ToString("yyyy-MM-ddTHH:mm:ss.fff"),
                                        InOut = machineDataModel.MachinDirection.ToString().Trim()
                                    };
                                    machineInfos.Add(machineInfo);
                                }
                                else
                                {
                                    DeviceHelper.CreateErrorFileAndWritError(null,
                                        $"Could not parse row.datetime to DateTime: {dateTimeString}");
                                }
                            }
                        }
                        else
                        {
                            DeviceHelper.CreateErrorFileAndWritError(null,
                                $"Could not parse event_type_id.code to int: {result}");
                        }
                    }
                    else
                    {
                        DeviceHelper.CreateErrorFileAndWritError(null,
                            "\"event_type_id or its code property is null");
                    }
                }
            }
            return machineInfos;
        }

        /// <summary>
        /// Lists the event codes MapToMachineInfoList accepts as successful user verifications;
        /// adding or removing a member directly changes which events are imported and counted. The
        /// values are not contiguous, and codes between members are rejected by Enum.IsDefined.
        /// </summary>
        public enum VerificationResult
        {
            /// <summary>
            /// Because Enum.IsDefined checks exact values, this member lets the plain 0x1000 code
            /// through alongside the specific method combinations below.
            /// </summary>
            SucceedToVerifyUser = 0x1000,
            VerifySuccessIdPin = 0x1001,
            VerifySuccessIdFingerprint = 0x1002,
            VerifySuccessIdFingerprintPin = 0x1003,
            VerifySuccessIdFace = 0x1004,
            VerifySuccessIdFacePin = 0x1005,
            VerifySuccessCard = 0x1006,
            VerifySuccessCardPin = 0x1007,
            VerifySuccessCardFingerprint = 0x1008,
            VerifySuccessCardFingerprintPin = 0x1009,
            VerifySuccessCardFace = 0x100A,
            VerifySuccessCardFacePin = 0x100B,
            /// <summary>
            /// The numbering jumps from 0x100B to 0x1010 here; codes in that gap do not match any
            /// member.
            /// </summary>
            VerifySuccessCardFaceFinger = 0x1010,
            VerifySuccessCardFingerprintFace = 0x1011,
            VerifySuccessIdFaceFingerprint = 0x1012,
            VerifySuccessIdFingerprintFace = 0x1013,
            VerifySuccessMobileCard = 0x1016,
            VerifySuccessMobileCardPin = 0x1017,
            VerifySuccessMobileCardFingerprint = 0x1018,
            VerifySuccessMobileCardFingerprintPin = 0x1019,
            VerifySuccessMobileCardFace = 0x101A,
            VerifySuccessMobileCardFacePin = 0x101B,
            /// <summary>
            /// The Face and Fingerprint order in member names follows the server's codes, so each
            /// ordering is a separate value.
            /// </summary>
            VerifySuccessMobileCardFaceFingerprint = 0x1020,
            VerifySuccessMobileCardFingerprintFace = 0x1021,
            /// <summary>
            /// The QR members run in one unbroken block from 0x1025 to 0x102C.
            /// </summary>
            VerifySuccessQr = 0x1025,
            VerifySuccessQrPin = 0x1026,
            VerifySuccessQrFingerprint = 0x1027,
            VerifySuccessQrFingerprintPin = 0x1028,
            VerifySuccessQrFace = 0x1029,
            VerifySuccessQrFacePin = 0x102A,
            VerifySuccessQrFaceFingerprint = 0x102B,
            VerifySuccessQrFingerprintFace = 0x102C
        }
    }
}
