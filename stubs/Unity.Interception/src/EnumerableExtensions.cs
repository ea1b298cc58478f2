// Stand-in for Unity.Interception's Unity.Interception.Utilities.EnumerableExtensions: the one member the files call.
using System.Collections.Generic;
using System.Linq;

namespace Unity.Interception.Utilities
{
    public static partial class EnumerableExtensions
    {
        /// <summary>The items' strings joined with the separator.</summary>
        public static string JoinStrings<TItem>(this IEnumerable<TItem> sequence, string separator)
        {
            return string.Join(separator, sequence.Select(item => item?.ToString()));
        }
    }
}
