using System;
using System.Collections.Generic;

namespace Models.Appraisal
{
    public partial class AppraisalElementModel
    {
        public bool IsElementForManager { get; set; }
        public int? AppraisalElementCode { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }
        [System.ComponentModel.DataAnnotations.Required]
        public string Arabic_Name { get; set; }
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public string DisplayName { get; set; }
        public int? ElementTypeCode { get; set; }
        public int? AppraisalElementGroupCode { get; set; }
        public decimal? TargetValue { get; set; }
        public bool ForAllCompany { get; set; }
    }
}
