using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Follow Request Model, as the workflow web API takes and returns it.</summary>
    public partial class FollowRequestModel
    {
        public int? FollowRequestCode { get; set; }
    }
}
