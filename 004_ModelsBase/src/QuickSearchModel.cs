using System;
using SSTArchitectureBase.Paging;

namespace Models.Base
{
    /// <summary>A list screen's search: the quick-search text, the common filters and the page asked for.</summary>
    public class QuickSearchModel
    {
        public bool IsQuickSearch { get; set; }
        public string SrchQuickSearch { get; set; }
        public DateTime? SrchFromDate { get; set; }
        public DateTime? SrchToDate { get; set; }
        public int? SrchYear { get; set; }
        public int? SrchNationalityCode { get; set; }
        public int? SrchReligionCode { get; set; }
        public PagingRequest PagingRequest { get; set; }
    }
}
