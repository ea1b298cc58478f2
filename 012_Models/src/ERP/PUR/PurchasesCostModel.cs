using System;
using System.Collections.Generic;

namespace Models.ERP.PUR
{
    public partial class PurchasesCostModel
    {
        public int? PurchasesCostCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
