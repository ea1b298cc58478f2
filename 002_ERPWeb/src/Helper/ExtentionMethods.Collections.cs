using System.Collections.Generic;

namespace ERPWeb.Helper
{
    public static partial class ExtentionMethods
    {
        /// <summary>Adds the items to the end of the list (List's AddRange, for a list held as IList).</summary>
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            foreach (var item in items)
                list.Add(item);
        }
    }
}
