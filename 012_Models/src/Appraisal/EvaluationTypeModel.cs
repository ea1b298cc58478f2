using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class EvaluationTypeModel
    {
        public int? EvaluationTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string DisplayName { get; set; }
        public bool IsRepeated { get; set; }
        public int? RepeatedEachMonth { get; set; }
    }
}
