using System;
using System.Collections.Generic;

namespace Models.WorkFlow.ApiDto
{
    /// <summary>Api Request Type Model, as the workflow web API takes and returns it.</summary>
    public partial class ApiRequestTypeModel
    {
        public int? RequestTypeId { get; set; }
        public int? DisplayUserName { get; set; }
        public bool FromUsers { get; set; }
        public bool FromEmployees { get; set; }
        public bool IsEditable { get; set; }
        public string RequestTypeName { get; set; }
    }
}
