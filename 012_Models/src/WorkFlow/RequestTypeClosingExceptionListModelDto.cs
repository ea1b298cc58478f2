using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Request Type Closing Exception List Model Dto, as the workflow web API takes and returns it.</summary>
    public partial class RequestTypeClosingExceptionListModelDto
    {
    }
}
