using System;
using System.Collections.Generic;

namespace Models.ERP.PUR
{
    public partial class PurchaseOrderSignatureModel
    {
        public int? StatusBy { get; set; }
        public DateTime? StatusDate { get; set; }
    }
}
