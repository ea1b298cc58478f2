using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Penalty Request With Discount Cust, as the workflow web API takes and returns it.</summary>
    public partial class PenaltyRequestWithDiscountCust
    {
    }
}
