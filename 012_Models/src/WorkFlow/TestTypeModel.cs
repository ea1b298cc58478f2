using System;
using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    /// <summary>TestTypeModel, as the workflow screens and reports use it.</summary>
    public partial class TestTypeModel
    {
        public int? TestTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
