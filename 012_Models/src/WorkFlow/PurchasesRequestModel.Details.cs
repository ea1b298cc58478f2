using System.Collections.Generic;

namespace Models.WorkFlow
{
    public partial class PurchasesRequestModel
    {
        public string CostCenterCode { get; set; }
        public List<PurchasesRequestDetailsModel> PurchasesRequestDetailNavigations { get; set; } = new List<PurchasesRequestDetailsModel>();
    }
}
