using Models.Base;

namespace Models.WorkFlow
{
    /// <summary>A request search is a list screen's search (quick-search text, dates, page) plus the request filters.</summary>
    public partial class RequestSearch : QuickSearchModel
    {
    }
}
