// Stand-in for ASP.NET SignalR's hub dispatcher (Microsoft.AspNet.SignalR.Core), over long polling only:
//   ~/signalr/hubs            the browser's client script (as SignalR serves its hub proxies there)
//   ~/signalr/poll            connect: {"Since":N,"Messages":[]}, N being the last message sent
//   ~/signalr/poll?since=N    the messages sent after N, {"Since":M,"Messages":[{"Id","Hub","Method","Args"}...]},
//                             held open up to 20 seconds while there is none
// Like SignalR's, it reads no session (a poll held open does not hold up the user's other requests).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Web;
using Microsoft.AspNet.SignalR.Messaging;

namespace Microsoft.AspNet.SignalR.SystemWeb
{
    public class HubDispatcher : HttpTaskAsyncHandler
    {
        private static readonly TimeSpan PollWait = TimeSpan.FromSeconds(20);
        private readonly string operation;

        public HubDispatcher(string operation)
        {
            this.operation = operation ?? "";
        }

        public override async Task ProcessRequestAsync(HttpContext context)
        {
            var response = context.Response;
            response.Cache.SetCacheability(HttpCacheability.NoCache);
            switch (operation.ToLowerInvariant())
            {
                case "hubs":
                    response.ContentType = "application/javascript";
                    using (var script = typeof(HubDispatcher).Assembly.GetManifestResourceStream("Microsoft.AspNet.SignalR.hubs.js"))
                    using (var reader = new StreamReader(script))
                        response.Write(reader.ReadToEnd());
                    return;
                case "poll":
                    string sinceText = context.Request.QueryString["since"];
                    long since;
                    if (string.IsNullOrEmpty(sinceText))
                    {
                        WritePoll(response, MessageBus.LastId, new string[0]);
                        return;
                    }
                    if (!long.TryParse(sinceText, out since) || since < 0)
                    {
                        response.StatusCode = 400;
                        response.Write("since must be a message number");
                        return;
                    }
                    var received = await MessageBus.ReceiveAsync(since, PollWait).ConfigureAwait(false);
                    WritePoll(response, received.Since, received.Messages);
                    return;
                default:
                    response.StatusCode = 404;
                    return;
            }
        }

        private static void WritePoll(HttpResponse response, long since, IList<string> messages)
        {
            response.ContentType = "application/json";
            response.Write("{\"Since\":" + since + ",\"Messages\":[" + string.Join(",", messages) + "]}");
        }
    }
}
