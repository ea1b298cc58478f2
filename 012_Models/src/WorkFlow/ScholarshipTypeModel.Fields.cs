using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>The members the workflow screens read and set.</summary>
    public partial class ScholarshipTypeModel
    {
        public int? ScholarshipTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
