using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Permission Request Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class PermissionRequestGridModel
    {
        public long? PermissionRequestId { get; set; }
        public int? EmployeeId { get; set; }
        public DateTime? PermissionsDate { get; set; }
        public int? TotalMinutes { get; set; }
        public int? MainType { get; set; }
    }
}
