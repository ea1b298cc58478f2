using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Loan Type Model, as the workflow web API takes and returns it.</summary>
    public partial class LoanTypeModel
    {
        public int? LoanTypeCode { get; set; }
    }
}
