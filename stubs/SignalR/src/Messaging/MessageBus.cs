// Stand-in for ASP.NET SignalR's message bus (Microsoft.AspNet.SignalR.Messaging): the hubs' client calls
// (Clients.All.<method>(args)) kept in order in the process, numbered, for the pages that poll ~/signalr/poll.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Microsoft.AspNet.SignalR.Messaging
{
    public static class MessageBus
    {
        // The newest messages kept for the pages that poll late; a page further behind gets these only.
        private const int Kept = 1000;
        private static readonly object gate = new object();
        private static readonly List<KeyValuePair<long, string>> messages = new List<KeyValuePair<long, string>>();
        private static long lastId;
        private static TaskCompletionSource<bool> next = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>The number of the last message sent.</summary>
        public static long LastId { get { lock (gate) return lastId; } }

        /// <summary>Sends a client call to every connected page: the hub's name, the method and its arguments, as JSON.</summary>
        public static long Publish(string hub, string method, object[] args)
        {
            TaskCompletionSource<bool> waiting;
            long id;
            lock (gate)
            {
                id = ++lastId;
                string json = JsonConvert.SerializeObject(new { Id = id, Hub = hub, Method = method, Args = args ?? new object[0] });
                messages.Add(new KeyValuePair<long, string>(id, json));
                if (messages.Count > Kept)
                    messages.RemoveRange(0, messages.Count - Kept);
                waiting = next;
                next = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            }
            waiting.TrySetResult(true);
            return id;
        }

        /// <summary>
        /// The messages sent after <paramref name="since"/> (each a JSON object) and the number of the last of them, waiting up
        /// to <paramref name="wait"/> for one when there is none yet. A number beyond the last one sent (the site started
        /// again) counts as 0.
        /// </summary>
        public static async Task<Received> ReceiveAsync(long since, TimeSpan wait)
        {
            Task signal;
            lock (gate)
            {
                if (since > lastId)
                    since = 0;
                if (since < lastId || wait <= TimeSpan.Zero)
                    return After(since);
                signal = next.Task;
            }
            await Task.WhenAny(signal, Task.Delay(wait)).ConfigureAwait(false);
            lock (gate)
                return After(since);
        }

        private static Received After(long since)
        {
            var found = messages.Where(m => m.Key > since).ToList();
            return new Received { Since = found.Count > 0 ? found[found.Count - 1].Key : since, Messages = found.Select(m => m.Value).ToList() };
        }

        /// <summary>What a poll answers: the messages and the number of the last of them (the next poll's since).</summary>
        public class Received
        {
            public long Since { get; set; }
            public IList<string> Messages { get; set; }
        }
    }
}
