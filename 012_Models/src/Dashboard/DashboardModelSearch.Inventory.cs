using System;

namespace Models.Dashboard
{
    /// <summary>The inventory dashboard's filter: the transactions' date range (RequestTypeId is the transaction type listed).</summary>
    public partial class DashboardModelSearch
    {
        public DateTime? FromDate { get; set; }

        public DateTime? ToDate { get; set; }
    }
}
