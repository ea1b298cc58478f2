using System;
using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>The consolidated purchases part of a master request: its shipment date and item lines.</summary>
    public partial class ConslidatedPurchasesRequestModel
    {
        public DateTime? ShipmentDate { get; set; }
        public List<ConslidatedPurchasesRequestDetailModel> ConslidatedPurchasesRequestDetailNavigations { get; set; } = new List<ConslidatedPurchasesRequestDetailModel>();
    }

    /// <summary>An item line (item, unit, quantity) of a consolidated purchases request.</summary>
    public partial class ConslidatedPurchasesRequestDetailModel
    {
        public long ConslidatedPurchasesRequestCode { get; set; }
        public int ItemCardCode { get; set; }
        public int? ItemUnitCode { get; set; }
        public decimal Quantity { get; set; }
    }
}

namespace Models.WorkFlow.ApiDto
{
    public partial class ApiMasterRequestsModel
    {
        public ConslidatedPurchasesRequestModel ConslidatedPurchasesRequest { get; set; }
    }
}
