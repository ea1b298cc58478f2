using System;

namespace Models.WorkFlow
{
    /// <summary>The request-date filters of the signature grids (copied into FromRequestDate/ToRequestDate before the search).</summary>
    public partial class RequestSearch
    {
        public DateTime? SrchRequestFromDate { get; set; }
        public DateTime? SrchRequestToDate { get; set; }
    }
}
