using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Financial Payment Type Model, as the workflow web API takes and returns it.</summary>
    public partial class FinancialPaymentTypeModel
    {
        public int? FinancialPaymentTypeCode { get; set; }
    }
}
