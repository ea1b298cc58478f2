using System;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    public partial class PurchasesRequestModel
    {
        public DateTime? ShipmentDate { get; set; }
        /// <summary>The master request the purchases request belongs to.</summary>
        public ApiMasterRequestsModel MasterRequestCodeNavigation { get; set; }
        /// <summary>The text shown for the request in a drop-down list (its request number); not stored.</summary>
        public string DisplayForList { get; set; }
    }

    public partial class PurchasesRequestDetailsModel
    {
        public int? PurchasesRequestCode { get; set; }
        public PurchasesRequestModel PurchasesRequestCodeNavigation { get; set; }
    }
}
