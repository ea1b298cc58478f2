// Stand-in for Unity.Interception's Unity.Interception.Utilities.EnumerableExtensions.ForEach: runs an action on each item.
using System;
using System.Collections.Generic;

namespace Unity.Interception.Utilities
{
    public static partial class EnumerableExtensions
    {
        /// <summary>Runs the action on each item of the sequence, in order.</summary>
        public static void ForEach<TItem>(this IEnumerable<TItem> sequence, Action<TItem> action)
        {
            foreach (var item in sequence)
                action(item);
        }
    }
}
