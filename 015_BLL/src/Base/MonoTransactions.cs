using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Transactions;
using HarmonyLib;

namespace BLL.Base
{
    /// <summary>
    /// Mends Mono's System.Transactions for the repositories' writes in a TransactionScope (Mono 6.8; Mono's issue 16440).
    /// There a clone of a transaction shares the original's state, and disposing the clone rolls the whole transaction back
    /// while it is active. SqlClient keeps such a clone for each connection it enlists and disposes it while the scope
    /// commits or rolls back, so its delegated transaction is asked to roll back once more and TransactionScope.Dispose
    /// throws (TransactionAbortedException, ObjectDisposedException) after the database has committed. As on .NET, disposing
    /// a clone now leaves the transaction alone. Set up when this assembly is first used; nothing is changed on .NET. Mono
    /// lets other threads into the assembly while its module initializer runs (their clones would go untracked), so every
    /// repository waits for the set-up too (BaseRepository's static constructor).
    /// </summary>
    internal static class MonoTransactions
    {
        private static readonly ConditionalWeakTable<Transaction, object> Clones = new ConditionalWeakTable<Transaction, object>();
        private static readonly object Gate = new object();
        private static bool mended;

        [ModuleInitializer]
        internal static void Mend()
        {
            if (Type.GetType("Mono.Runtime") == null)
                return;
            lock (Gate)
            {
                if (mended)
                    return;
                mended = true;
                try
                {
                    var harmony = new Harmony(typeof(MonoTransactions).FullName);
                    harmony.Patch(AccessTools.Constructor(typeof(Transaction), new[] { typeof(Transaction) }), postfix: new HarmonyMethod(typeof(MonoTransactions), nameof(Cloned)));
                    harmony.Patch(AccessTools.Method(typeof(Transaction), nameof(Transaction.Dispose)), prefix: new HarmonyMethod(typeof(MonoTransactions), nameof(Disposing)));
                    foreach (var plain in new[] { new[] { typeof(TransactionScopeOption), typeof(TransactionOptions) }, new[] { typeof(Transaction) }, new[] { typeof(Transaction), typeof(TimeSpan) } })
                        harmony.Patch(AccessTools.Constructor(typeof(TransactionScope), plain.Concat(new[] { typeof(TransactionScopeAsyncFlowOption) }).ToArray()),
                            prefix: new HarmonyMethod(typeof(MonoTransactions), nameof(WithoutAsyncFlow)));
                }
                catch (Exception e)
                {
                    Trace.TraceError("TransactionScope is not mended for Mono: " + e);
                }
            }
        }

        /// <summary>Transaction's copy constructor serves only Clone().</summary>
        private static void Cloned(Transaction __instance) => Clones.Add(__instance, null);

        private static bool Disposing(Transaction __instance) => !Clones.TryGetValue(__instance, out _);

        /// <summary>
        /// Mono's TransactionScope constructors that take a transaction or options with an async-flow option throw
        /// NotImplementedException: they run the same constructor without the option (the scope's transaction stays on its thread).
        /// </summary>
        private static bool WithoutAsyncFlow(TransactionScope __instance, MethodBase __originalMethod, object[] __args)
        {
            var types = __originalMethod.GetParameters().Select(p => p.ParameterType).ToArray();
            AccessTools.Constructor(typeof(TransactionScope), types.Take(types.Length - 1).ToArray()).Invoke(__instance, __args.Take(__args.Length - 1).ToArray());
            return false;
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>C# 9's module initializer, which .NET Framework 4.8 does not declare (the compiler looks for it by name).</summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}
