using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace HRSuite.Tests
{
    /// <summary>An HTTP listener on 127.0.0.1 standing in for a web API the code under test calls.</summary>
    internal static class LocalApi
    {
        public static string FreePrefix()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        /// <summary>Answers one request with the status and body given, and hands back what was asked.</summary>
        public static async Task<(string Method, string Path, string Url, NameValueCollection Headers)> ServeOnce(HttpListener listener, int status, string body)
        {
            var context = await listener.GetContextAsync().ConfigureAwait(false);
            var asked = (context.Request.HttpMethod, context.Request.Url.AbsolutePath, context.Request.RawUrl, context.Request.Headers);
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
            return asked;
        }
    }
}
