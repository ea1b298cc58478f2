// Stand-in for the client's web APIs (ClientApi.*: the product's own backend, not in these files) and its Authentication
// sign-in service, and the translator service's translate route (Microsoft Translator v3, /translate?api-version=3.0&from=&to=),
// which cannot translate: it answers each text it was sent, unchanged, in the v3 shape ([{"translations":[{"text","to"}]}]).
// One plain HTTP program on 127.0.0.1 (port 8090, or the first argument): the first segment of a path is
// the API's key name (ERP, Workflow, Personal, ...), as the first data points each client API address at
// http://127.0.0.1:8090/<KeyName>. Each route of routes.tsv is answered in the shape its caller reads, from what the
// screens posted and put (Store), without the nulls its type cannot hold and with its rows' employee names (Store.Answers.cs); the sign-in reads the branch database (SignIn). One access log line per request.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Models.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebApi
{
    public static class Program
    {
        private static RouteTable _routes;
        private static readonly Store Store = new Store();
        private static readonly object LogLock = new object();

        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            _routes = WebApi.Store.Routes = RouteTable.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "routes.tsv"));
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Log("web API stand-in on http://127.0.0.1:" + port + "/ with " + _routes.Count + " routes");
            while (listener.IsListening)
            {
                var context = listener.GetContext();
                Task.Run(() => Serve(context));
            }
            return 0;
        }

        private static void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            int status = 200;
            string answer = string.Empty, note = string.Empty;
            try
            {
                // the raw path, so that an escaped "/" inside a key stays in its segment
                var path = request.RawUrl.Split('?')[0];
                var segments = path.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                var query = request.QueryString;
                string body;
                using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
                    body = reader.ReadToEnd();
                var headers = request.Headers;
                var language = headers["Culture"] == "ar" ? Languages.Arabic : Languages.English;

                if (segments.Length == 3 && Is(segments, "Authentication", "Login", "Login"))
                {
                    var user = SignIn.Login(headers["dbserver"], headers["dbname"], headers["ClientCode"], query["userName"], query["password"], language, Log);
                    if (user == null)
                        (status, answer, note) = (401, "\"Invalid user name or password\"", "refused");
                    else
                        (answer, note) = (JsonConvert.SerializeObject(user), "user " + user.UserCode + ", " + user.UserPrivileges.Count + " privileges");
                }
                else if (segments.Length == 4 && Is(segments, "Authentication", "Authentication"))
                {
                    answer = SignIn.NewToken(segments[2], segments[3]);
                    if (answer == null)
                        (status, answer, note) = (401, "\"Not signed in\"", "refused");
                    else
                        note = "token";
                }
                else if (segments.Length == 1 && Is(segments, "translate"))
                {
                    // the translator service's v3 translate route: it cannot translate, so each text comes back as it was sent, once per language asked
                    var to = (query["to"] ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    answer = new JArray(JArray.Parse(string.IsNullOrWhiteSpace(body) ? "[]" : body).Select(p => new JObject
                    {
                        ["translations"] = new JArray(to.Select(t => new JObject { ["text"] = p["text"] ?? p["Text"], ["to"] = t }))
                    })).ToString(Formatting.None);
                    note = "translate (texts sent back untranslated)";
                }
                else if (headers["Authorization"] != null && !SignIn.IsToken(headers["Authorization"]))
                    (status, answer, note) = (401, "\"Unknown token\"", "unknown token");
                else
                {
                    var route = _routes.Match(request.HttpMethod, segments, out var keys);
                    if (route == null)
                        (status, answer, note) = (404, "\"No such route in routes.tsv\"", "no route");
                    else
                    {
                        JToken json = null;
                        if (!string.IsNullOrWhiteSpace(body))
                            using (var reader = new JsonTextReader(new StringReader(body)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal })
                                json = JToken.ReadFrom(reader);
                        string scope = (headers["ClientCode"] ?? "-") + "/" + (headers["BranchId"] ?? "-");
                        string connectionString = string.IsNullOrEmpty(headers["dbserver"]) || string.IsNullOrEmpty(headers["dbname"]) ? null
                            : SharedKernel.ConnectionStringData.GetConnectionString(null, headers["dbserver"], headers["dbname"]);
                        answer = WebApi.Store.Shaped(route, Store.Answer(route, _routes.IdPropertiesOf(route.Family), scope, headers["actionBy"], keys, query, json, connectionString, language), connectionString, language);
                        note = route.Family + " " + route.Kind + " " + route.Shape + " " + Describe(answer);
                    }
                }
            }
            catch (ChainRefusal ex)
            {
                // a refusal is the plain text the caller shows
                (status, answer, note) = (ex is NotFound ? 404 : 409, ex.Message, (ex is NotFound ? "not found: " : "refused: ") + ex.Message);
            }
            catch (Exception ex)
            {
                (status, answer, note) = (500, JsonConvert.SerializeObject(ex.Message), "error: " + ex.Message);
            }
            try
            {
                var bytes = Encoding.UTF8.GetBytes(answer ?? string.Empty);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception ex)
            {
                note += " (answer not sent: " + ex.Message + ")";
            }
            Log(request.HttpMethod + " " + SafeUrl(request) + " -> " + status + " " + note);
        }

        private static bool Is(string[] segments, params string[] start) =>
            start.Select((s, i) => string.Equals(segments[i], s, StringComparison.OrdinalIgnoreCase)).All(p => p);

        /// <summary>The address as logged: a password in the query is not written.</summary>
        private static string SafeUrl(HttpListenerRequest request) =>
            System.Text.RegularExpressions.Regex.Replace(request.RawUrl, "(?i)(password=)[^&]*", "$1***");

        private static string Describe(string answer)
        {
            if (string.IsNullOrEmpty(answer))
                return "(none)";
            if (answer.StartsWith("["))
                return "(" + JArray.Parse(answer).Count + " items)";
            if (answer.StartsWith("{\"Items\""))
                return "(page of " + JObject.Parse(answer)["Count"] + ")";
            return answer.Length > 60 ? answer.Substring(0, 60) + "..." : answer;
        }

        private static void Log(string line)
        {
            lock (LogLock)
                Console.Out.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + line);
            Console.Out.Flush();
        }
    }
}
