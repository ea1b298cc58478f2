using System;
using System.Collections.Generic;

namespace Models.ERP.PUR
{
    public partial class ComparePurchasesQuotationDetailModel
    {

    }
}
