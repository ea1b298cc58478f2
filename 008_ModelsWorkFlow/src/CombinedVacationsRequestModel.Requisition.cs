using System.Collections.Generic;

namespace Models.WorkFlow
{
    public partial class CombinedVacationsRequestModel
    {
        /// <summary>The days of the whole request: the sum of its detail rows' DaysCount.</summary>
        public byte DaysCount { get; set; }

        /// <summary>The rows of the request, one a vacation type and period.</summary>
        public List<CombinedVacationsRequestDetailModel> CombinedVacationsRequestDetails { get; set; } = new List<CombinedVacationsRequestDetailModel>();
    }

    /// <summary>One row of a combined vacation request (one vacation type and period).</summary>
    public partial class CombinedVacationsRequestDetailModel
    {
        public byte DaysCount { get; set; }
    }
}
