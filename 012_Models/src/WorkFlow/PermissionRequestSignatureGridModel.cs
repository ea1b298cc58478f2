using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>Permission Request Signature Grid Model, as the workflow web API takes and returns it.</summary>
    public partial class PermissionRequestSignatureGridModel
    {
        public long? PermissionRequestSignatureId { get; set; }
        public long? PermissionRequestId { get; set; }
        public int? EmployeeId { get; set; }
        public int? Approved { get; set; }
    }
}
