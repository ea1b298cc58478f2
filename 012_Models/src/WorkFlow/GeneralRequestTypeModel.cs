using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>General Request Type Model, as the workflow web API takes and returns it.</summary>
    public partial class GeneralRequestTypeModel
    {
        public int? GeneralRequestTypeCode { get; set; }
    }
}
