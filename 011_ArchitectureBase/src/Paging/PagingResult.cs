using System.Collections.Generic;

namespace SSTArchitectureBase.Paging
{
    /// <summary>One page of items and Count, the number of items in the whole list.</summary>
    public class PagingResult<T>
    {
        public List<T> Items { get; set; } = new List<T>();
        public int Count { get; set; }
    }
}
