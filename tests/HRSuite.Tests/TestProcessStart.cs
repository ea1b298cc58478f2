using System;
using System.Runtime.CompilerServices;
using System.Transactions;

namespace System.Runtime.CompilerServices
{
    /// <summary>The compiler's module initializer attribute, which .NET Framework 4.8 does not define.</summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace HRSuite.Tests
{
    internal static class TestProcessStart
    {
        /// <summary>
        /// Reads System.Transactions' settings before any test starts System.Web: under Mono, once System.Web has
        /// started, the process reads its configuration through the web host's, which fails outside a site.
        /// </summary>
        [ModuleInitializer]
        internal static void ReadTransactionSettings() => _ = TransactionManager.DefaultTimeout;

        /// <summary>
        /// Creates one application domain before the tests run side by side: under Mono, the first domains made at once
        /// from the runner's domain race to marshal the process's first domain, and one may get a reference without its
        /// type (NullReferenceException in AppDomain.CreateDomain).
        /// </summary>
        [ModuleInitializer]
        internal static void ReachTheFirstDomain() => AppDomain.Unload(AppDomain.CreateDomain("first-domain"));
    }
}
