using System.Globalization;
using System.Threading;
using System.Web;

namespace ERPWeb
{
    /// <summary>
    /// The request's synchronization context, for Mono, whose System.Web has none (ASP.NET's AspNetSynchronizationContext):
    /// there the code after an await in an async action, and MVC's end of the action, would run without HttpContext.Current
    /// (no session, no view found, no sign-in cookie). Mono keeps HttpContext.Current in the call context, which an await's
    /// execution context does not carry; so the request's handler runs without the execution context's flow, and the
    /// continuations of its awaits run here, with the request's context and culture, as under ASP.NET.
    /// </summary>
    internal sealed class RequestSynchronizationContext : SynchronizationContext
    {
        private readonly HttpContext _context;
        private readonly CultureInfo _culture, _uiCulture;

        private RequestSynchronizationContext(HttpContext context, CultureInfo culture, CultureInfo uiCulture)
        {
            (_context, _culture, _uiCulture) = (context, culture, uiCulture);
        }

        /// <summary>Runs the rest of the request (its handler) under this context, in the thread's present culture.</summary>
        public static void Enter(HttpContext context)
        {
            SetSynchronizationContext(new RequestSynchronizationContext(context, Thread.CurrentThread.CurrentCulture, Thread.CurrentThread.CurrentUICulture));
            if (!ExecutionContext.IsFlowSuppressed())
                ExecutionContext.SuppressFlow();
        }

        public override SynchronizationContext CreateCopy() => new RequestSynchronizationContext(_context, _culture, _uiCulture);

        public override void Post(SendOrPostCallback d, object state) => base.Post(s => Send(d, s), state);

        public override void Send(SendOrPostCallback d, object state)
        {
            var (previousContext, previousSync) = (HttpContext.Current, Current);
            var flow = ExecutionContext.IsFlowSuppressed() ? (AsyncFlowControl?)null : ExecutionContext.SuppressFlow();
            SetSynchronizationContext(this);
            HttpContext.Current = _context;
            Thread.CurrentThread.CurrentCulture = _culture;
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
            try
            {
                d(state);
            }
            finally
            {
                HttpContext.Current = previousContext;
                SetSynchronizationContext(previousSync);
                flow?.Undo();
            }
        }
    }
}
