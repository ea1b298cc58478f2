using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Follow Request Salary Advance Out Put Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class FollowRequestSalaryAdvanceOutPutGridModel
    {
        public int? FollowRequestCode { get; set; }
        public int? EmployeeCode { get; set; }
        public string SalaryAdvanceAttachment { get; set; }
    }
}
