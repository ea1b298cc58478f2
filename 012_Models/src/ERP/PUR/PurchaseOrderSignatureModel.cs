using System;
using System.Collections.Generic;

namespace Models.ERP.PUR
{
    public partial class PurchaseOrderSignatureModel
    {
        /// <summary>The purchase order signed.</summary>
        public int? PurchasesOrderCode { get; set; }
        public int? StatusBy { get; set; }
        public DateTime? StatusDate { get; set; }
    }
}
