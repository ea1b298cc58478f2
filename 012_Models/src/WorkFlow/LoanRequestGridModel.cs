using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Loan Request Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class LoanRequestGridModel
    {
    }
}
