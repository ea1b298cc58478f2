using System;
using System.Collections.Generic;

namespace Models.ERP.PUR
{
    public partial class PaymentTermModel
    {
        public int? PaymentTermCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
