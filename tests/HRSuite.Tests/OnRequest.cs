using System;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace HRSuite.Tests
{
    /// <summary>Continuations posted back to the request, as the site runs them (HttpContext.Current kept after each await).</summary>
    internal sealed class OnRequest : SynchronizationContext
    {
        private readonly HttpContext _context;

        private OnRequest(HttpContext context) => _context = context;

        /// <summary>An async action's result, its continuations run on the current request.</summary>
        public static T OnSite<T>(Func<Task<T>> call)
        {
            var previous = Current;
            SetSynchronizationContext(new OnRequest(HttpContext.Current));
            var flow = ExecutionContext.SuppressFlow();
            try
            {
                return call().Result;
            }
            finally
            {
                flow.Undo();
                SetSynchronizationContext(previous);
            }
        }

        public override void Post(SendOrPostCallback d, object state) =>
            ThreadPool.QueueUserWorkItem(_ => { SetSynchronizationContext(this); HttpContext.Current = _context; using (ExecutionContext.SuppressFlow()) d(state); });
    }
}
