namespace SSTArchitectureBase.Paging
{
    /// <summary>One page of a list: the 1-based page, its size, and the columns to sort by.</summary>
    public class PagingRequest
    {
        public int Page { get; set; } = 1;
        public int PageSize { get; set; }
        public SortObject[] Sort { get; set; }
    }
}
